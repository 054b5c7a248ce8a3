// Stand-in for the Unity engine: Animator with controller parameters, layers and current states (no clips are played).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;

        public int nameHash => Animator.StringToHash(name);
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        internal readonly List<string> layers = new List<string>();
        internal readonly List<bool> ikPasses = new List<bool>();

        public void AddParameter(string name, AnimatorControllerParameterType type)
        {
            parameters.Add(new AnimatorControllerParameter { name = name, type = type });
        }

        public void AddLayer(string name, bool ikPass = false)
        {
            layers.Add(name);
            ikPasses.Add(ikPass);
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal float m_Time;

        public int fullPathHash => m_FullPath;
        public float normalizedTime => m_Time;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController m_Controller;
        private Dictionary<int, object> m_Values = new Dictionary<int, object>();
        private AnimatorStateInfo[] m_States = new AnimatorStateInfo[0];
        private Dictionary<int, AnimatorStateInfo> m_KnownStates = new Dictionary<int, AnimatorStateInfo>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_Values = new Dictionary<int, object>();
                int n = value == null ? 0 : value.layers.Count;
                m_States = new AnimatorStateInfo[n];
                if (value != null)
                {
                    foreach (AnimatorControllerParameter p in value.parameters)
                    {
                        m_Values[p.nameHash] = p.type == AnimatorControllerParameterType.Float ? p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? (object)p.defaultInt : p.defaultBool;
                    }
                }
            }
        }

        public void Rebind()
        {
            runtimeAnimatorController = m_Controller;
        }

        public AnimatorControllerParameter[] parameters => m_Controller == null ? new AnimatorControllerParameter[0] : m_Controller.parameters.ToArray();
        public int parameterCount => m_Controller == null ? 0 : m_Controller.parameters.Count;
        public int layerCount => m_States.Length;

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return (int)~crc;
        }

        private T Get<T>(int id)
        {
            if (m_Values.TryGetValue(id, out object v) && v is T t)
            {
                return t;
            }
            if (!m_Values.ContainsKey(id))
            {
                Debug.LogWarning("Parameter hash " + id + " does not exist.");
            }
            return default(T);
        }

        private void Set<T>(int id, T value)
        {
            if (m_Values.TryGetValue(id, out object v) && v is T)
            {
                m_Values[id] = value;
            }
            else
            {
                Debug.LogWarning("Parameter hash " + id + " does not exist or has another type.");
            }
        }

        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public void SetFloat(string name, float value) => Set(StringToHash(name), value);
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public void SetInteger(string name, int value) => Set(StringToHash(name), value);
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public void SetBool(string name, bool value) => Set(StringToHash(name), value);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_States[layerIndex];

        // The animation update's IK pass: each layer with the IK pass on sends OnAnimatorIK(layer) to the scripts beside the animator.
        internal static void IKPass()
        {
            foreach (Animator a in FindObjectsOfType<Animator>())
            {
                for (int i = 0; a.isActiveAndEnabled && i < a.layerCount; i++)
                {
                    foreach (MonoBehaviour mb in a.m_Controller.ikPasses[i] ? a.GetComponents<MonoBehaviour>() : new MonoBehaviour[0])
                    {
                        System.Reflection.MethodInfo m = PlayerLoop.FindMethod(mb.GetType(), "OnAnimatorIK", 1);
                        try
                        {
                            if (m != null && mb.isActiveAndEnabled) m.Invoke(mb, new object[] { i });
                        }
                        catch (System.Reflection.TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                    }
                }
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // Layer -1 means layer 0 here, while Unity then plays the first state with that name
            // in any layer. Any state name is accepted, whereas Unity warns that a state it cannot
            // find does not exist.
            int l = layer < 0 ? 0 : layer;
            string full = l < m_States.Length ? m_Controller.layers[l] + "." + stateName : stateName;
            AnimatorStateInfo known = new AnimatorStateInfo { m_FullPath = StringToHash(full), m_Name = StringToHash(stateName) };
            m_KnownStates[known.m_FullPath] = known;
            m_KnownStates[known.m_Name] = known;
            PlayState(known.m_FullPath, known.m_Name, l, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_KnownStates.TryGetValue(stateNameHash, out AnimatorStateInfo known);
            PlayState(known.m_FullPath != 0 ? known.m_FullPath : stateNameHash, known.m_FullPath != 0 ? known.m_Name : stateNameHash, layer < 0 ? 0 : layer, normalizedTime);
        }

        private void PlayState(int fullPath, int shortName, int layer, float normalizedTime)
        {
            if (layer >= m_States.Length)
            {
                return;
            }
            AnimatorStateInfo s = m_States[layer];
            bool same = s.m_FullPath == fullPath || s.m_Name == shortName;
            s.m_FullPath = fullPath;
            s.m_Name = shortName;
            // The state is set at once, and its time never advances because no clips run; Unity
            // applies Play at the animator's next update.
            s.m_Time = float.IsNegativeInfinity(normalizedTime) ? (same ? s.m_Time : 0f) : normalizedTime;
            m_States[layer] = s;
        }
    }
}
