// Stand-in for Unity's rendering assets and calls (Material, Shader, textures, Graphics, Gizmos): state only, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        // One shader object per name.
        public static Shader Find(string name)
        {
            // Any name gets a shader here, made on first use, whereas Unity's Shader.Find returns
            // null for a name it does not know.
            if (!s_Found.TryGetValue(name, out var s) || !s) s_Found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_TextureScales = new Dictionary<string, Vector2>(source.m_TextureScales);
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out var v) ? v : default;
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public void SetTextureScale(string name, Vector2 value) => m_TextureScales[name] = value;

        /// <summary>
        /// Only names that have been set count here, whereas Unity asks whether the material's
        /// shader declares the property.
        /// </summary>
        public bool HasProperty(string name) =>
            m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Textures.ContainsKey(name) || m_TextureScales.ContainsKey(name);
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
    }

    public class Graphics
    {
        // Nothing is drawn: the destination keeps its (absent) pixels.
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        // Gizmos are editor drawings; nothing is drawn.
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
