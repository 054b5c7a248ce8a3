// Stand-in for the Unity engine: scenes and SceneManager; scene contents come from a registry of build actions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        internal int handle => m_Handle;
        private SceneManager.SceneData data => SceneManager.Data(m_Handle);

        public string name => data?.name;
        public bool isLoaded => data != null && data.isLoaded;

        public bool IsValid()
        {
            return data != null;
        }

        /// <summary>
        /// Works on any scene handle, even an unloaded one, whereas Unity throws an
        /// ArgumentException for a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return Object.FindObjectsOfType<Transform>(true)
                .Where(t => t.parent == null && t.gameObject.scene.m_Handle == h)
                .Select(t => t.gameObject).ToArray();
        }
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public string name;
            public bool isLoaded;
        }

        internal const int dontDestroyOnLoadHandle = -1;

        private static readonly Dictionary<string, Action> s_Builds = new Dictionary<string, Action>();
        private static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        private static readonly List<int> s_Loaded = new List<int>();
        private static int s_NextHandle;
        private static int s_Active;
        private static int s_Building;

        static SceneManager()
        {
            ResetStandIn();
        }

        public static void Add(string sceneName, Action build)
        {
            s_Builds[sceneName] = build;
        }

        public static void ResetStandIn()
        {
            s_Builds.Clear();
            s_Scenes.Clear();
            s_Loaded.Clear();
            s_NextHandle = 1;
            s_Building = 0;
            s_Scenes[dontDestroyOnLoadHandle] = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
            s_Active = NewScene("");
        }

        private static int NewScene(string name)
        {
            int handle = s_NextHandle++;
            s_Scenes[handle] = new SceneData { name = name, isLoaded = true };
            s_Loaded.Add(handle);
            return handle;
        }

        internal static SceneData Data(int handle)
        {
            return handle != 0 && s_Scenes.TryGetValue(handle, out SceneData data) ? data : null;
        }

        internal static int handleForNewObjects => s_Building != 0 ? s_Building : s_Active;

        public static Scene GetActiveScene() => new Scene(s_Active);

        public static Scene GetSceneByName(string name)
        {
            // Compares only the stored name exactly, while Unity's GetSceneByName also accepts the
            // scene's path.
            return new Scene(s_Loaded.FirstOrDefault(h => s_Scenes[h].name == name));
        }

        private static string Resolve(string sceneName)
        {
            if (s_Builds.ContainsKey(sceneName))
            {
                return sceneName;
            }
            string shortName = Path.GetFileNameWithoutExtension(sceneName ?? "");
            if (s_Builds.ContainsKey(shortName))
            {
                return shortName;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return null;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            string name = Resolve(sceneName);
            if (name == null)
            {
                return null;
            }
            return new AsyncOperation(op =>
            {
                Load(name, mode);
                return true;
            });
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int old in s_Loaded.ToArray())
                {
                    Unload(old);
                }
            }
            int handle = NewScene(name);
            if (mode == LoadSceneMode.Single)
            {
                s_Active = handle;
            }
            int previous = s_Building;
            s_Building = handle;
            try
            {
                s_Builds[name]?.Invoke();
            }
            finally
            {
                s_Building = previous;
            }
        }

        private static void Unload(int handle)
        {
            Scene scene = new Scene(handle);
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                Object.DestroyImmediate(root);
            }
            s_Scenes.Remove(handle);
            s_Loaded.Remove(handle);
            if (s_Active == handle && s_Loaded.Count > 0)
            {
                s_Active = s_Loaded[0];
            }
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!s_Loaded.Contains(scene.handle) || s_Loaded.Count == 1)
            {
                Debug.LogError("Unloading the last loaded scene or an invalid scene is not supported.");
                return null;
            }
            return new AsyncOperation(op =>
            {
                if (s_Loaded.Contains(scene.handle))
                {
                    Unload(scene.handle);
                }
                return true;
            });
        }
    }
}
