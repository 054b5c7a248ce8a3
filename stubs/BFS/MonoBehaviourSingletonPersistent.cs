// Stand-in for the maker's platform layer: the persistent singleton base of its service components.
using UnityEngine;

public class MonoBehaviourSingletonPersistent<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    // The live instance: found in the scene, or made on a new object kept across scene loads.
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<T>();
                }
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }
        instance = this as T;
        DontDestroyOnLoad(transform.root.gameObject);
    }
}
