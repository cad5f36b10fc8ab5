// Stand-in for Unity's SceneManagement: one scene holding every root GameObject.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (var t in Transform.s_Roots)
                if (t.gameObject) roots.Add(t.gameObject);
            return roots.ToArray();
        }
    }

    public class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
