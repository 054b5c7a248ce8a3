// Stand-in for the Unity engine: AssetBundle, served from a registry of bundles by file path.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> s_Bundles = new Dictionary<string, AssetBundle>();

        private readonly List<string> m_ScenePaths = new List<string>();

        public static void Add(string path, AssetBundle bundle)
        {
            s_Bundles[Path.GetFullPath(path)] = bundle;
        }

        public static void ResetStandIn()
        {
            s_Bundles.Clear();
        }

        public AssetBundle AddScene(string scenePath)
        {
            m_ScenePaths.Add(scenePath);
            return this;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            // A registered bundle is returned again on every call, whereas Unity refuses to load a
            // bundle that is already loaded.
            if (path != null && s_Bundles.TryGetValue(Path.GetFullPath(path), out AssetBundle bundle))
            {
                return bundle;
            }
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public string[] GetAllScenePaths()
        {
            return m_ScenePaths.ToArray();
        }
    }
}
