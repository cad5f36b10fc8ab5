// Stand-in for Unity's Resources and TextAsset: text assets read from <app folder>/Resources/<path>.<extension>.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Only types a TextAsset can be assigned to are loaded, whereas Unity loads assets of
            // any type.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var fileName = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir, fileName + ".*");
            Array.Sort(files, StringComparer.Ordinal);
            var file = Array.Find(files, f => Path.GetFileNameWithoutExtension(f) == fileName);
            return file == null ? null : (T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = fileName };
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text => Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }
}
