// Stand-in for the Addressables package: Addressables and AssetReference, served from a registry of assets by key.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.AddressableAssets.ResourceLocators;

    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(object key) : base("No Location found for Key=" + key)
        {
        }
    }

    public static class Addressables
    {
        private class Locator : IResourceLocator
        {
        }

        private const int InitializeFrames = 3;

        private static readonly Dictionary<object, Object> s_Assets = new Dictionary<object, Object>();
        private static readonly HashSet<GameObject> s_Instances = new HashSet<GameObject>();

        /// <summary>
        /// Assets can be loaded only after they are registered here by key, whereas Addressables
        /// finds them through its content catalogs.
        /// </summary>
        public static void Add(object key, Object asset)
        {
            s_Assets[key] = asset;
            asset.m_asset = true;
        }

        public static void ResetStandIn()
        {
            s_Assets.Clear();
            s_Instances.Clear();
        }

        private static object Key(object key) => key is AssetReference reference ? reference.RuntimeKey : key;

        private static Operation Start(Func<Operation, bool> step)
        {
            var op = new Operation();
            FrameLoop.EveryFrame(() => !step(op));
            return op;
        }

        private static Operation StartLoad<TObject>(object key, Func<TObject, object> finish)
        {
            key = Key(key);
            return Start(op =>
            {
                if (key != null && s_Assets.TryGetValue(key, out Object asset) && asset is TObject typed && asset != null)
                {
                    op.Finish(finish(typed), true);
                }
                else
                {
                    Debug.LogException(new InvalidKeyException(key));
                    op.Finish(null, false);
                }
                return true;
            });
        }

        public static AsyncOperationHandle<IResourceLocator> InitializeAsync()
        {
            int frames = 0;
            // Finishes on the third frame with an empty locator, with percent rising 1/3, 2/3, 1;
            // no catalog is read, unlike Addressables.
            return new AsyncOperationHandle<IResourceLocator>(Start(op =>
            {
                frames++;
                op.percent = (float)frames / InitializeFrames;
                if (frames < InitializeFrames)
                {
                    return false;
                }
                op.Finish(new Locator(), true);
                return true;
            }));
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return new AsyncOperationHandle<TObject>(StartLoad<TObject>(key, asset => asset));
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            return new AsyncOperationHandle<GameObject>(StartLoad<GameObject>(key, prefab => Track(Object.Instantiate(prefab, parent, instantiateInWorldSpace))));
        }

        private static GameObject Track(GameObject instance)
        {
            s_Instances.Add(instance);
            return instance;
        }

        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null || !s_Instances.Remove(instance))
            {
                return false;
            }
            Object.Destroy(instance);
            return true;
        }
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID = "";

        public AssetReference(string guid)
        {
            m_AssetGUID = guid;
        }

        public virtual object RuntimeKey => m_AssetGUID;

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() => Addressables.LoadAssetAsync<TObject>(RuntimeKey);

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
        {
            return Addressables.InstantiateAsync(RuntimeKey, parent, instantiateInWorldSpace);
        }

        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid)
        {
        }

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid)
        {
        }
    }
}
