// Stand-in for the Unity engine: post-processing volumes (UnityEngine.Rendering) and the HD pipeline's volume components.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;
        private VolumeProfile m_InternalProfile;

        public VolumeProfile profile
        {
            get
            {
                if (m_InternalProfile == null)
                {
                    m_InternalProfile = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null)
                    {
                        foreach (VolumeComponent component in sharedProfile.components)
                        {
                            m_InternalProfile.components.Add(Instantiate(component));
                        }
                    }
                }
                return m_InternalProfile;
            }
            set { m_InternalProfile = value; }
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent
        {
            // Adds a second component of the same type without complaint, unlike Unity, whose Add
            // throws InvalidOperationException when that type is already present.
            T component = ScriptableObject.CreateInstance<T>();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
            {
                // Also matches subclasses of T here; Unity's TryGet only returns a component whose
                // exact type is T.
                if (c is T t)
                {
                    component = t;
                    return true;
                }
            }
            component = null;
            return false;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
    }

    public class VolumeParameter<T>
    {
        public T value;

        public VolumeParameter(T value)
        {
            this.value = value;
        }
    }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public enum AdaptationMode
    {
        Fixed = 0,
        Progressive = 1
    }

    public sealed class AdaptationModeParameter : VolumeParameter<AdaptationMode>
    {
        public AdaptationModeParameter(AdaptationMode value) : base(value) { }
    }

    public sealed class Exposure : VolumeComponent
    {
        public AdaptationModeParameter adaptationMode = new AdaptationModeParameter(AdaptationMode.Progressive);
    }

    public class CustomPassVolume : MonoBehaviour
    {
    }

    public class DecalProjector : MonoBehaviour
    {
        public float drawDistance = 1000f;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }
}
