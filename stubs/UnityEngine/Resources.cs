// Stand-in for the Unity engine: Resources (a registry of assets by path that the host or a test fills).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        public static void Add(string path, Object asset) { s_assets[path] = asset; asset.m_asset = true; }

        public static Object Load(string path) => s_assets.TryGetValue(path, out Object o) && o ? o : null;
        public static Object Load(string path, Type type) { Object o = Load(path); return o != null && type.IsInstanceOfType(o) ? o : null; }
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation(op => true);
        }


        public static void ResetStandIn() { s_assets.Clear(); }
    }
}
