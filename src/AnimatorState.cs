/*
 * Snapshots an Animator's current state on each layer and its Int, Float and Bool parameter
 * values, then replays them onto an Animator later. The constructor reads the layer infos and
 * parameters. ApplyTo plays each saved state hash on its layer at the fractional part of its
 * normalized time, then writes the parameter values back by name. Parameters of other types, such
 * as triggers, are stored with no value and skipped when applied.
 */
using UnityEngine;

public class AnimatorState
{

    private class AnimParam
    {
        public AnimatorControllerParameterType type;
        public string paramName;

        /// <summary>
        /// Boxed value read in the constructor. It stays null for parameter types the switch does
        /// not handle.
        /// </summary>
        private object data;

        public AnimParam(Animator anim, string paramName, AnimatorControllerParameterType type)
        {
            this.type = type;
            this.paramName = paramName;

            switch (type)
            {
                case AnimatorControllerParameterType.Int:
                    data = anim.GetInteger(paramName);
                    break;
                case AnimatorControllerParameterType.Float:
                    data = anim.GetFloat(paramName);
                    break;
                case AnimatorControllerParameterType.Bool:
                    data = anim.GetBool(paramName);
                    break;
            }
        }

        public object getData()
        {
            return data;
        }
    }

    /// <summary>
    /// One entry per layer, indexed by layer number.
    /// </summary>
    private AnimatorStateInfo[] stateInfo;
    private AnimParam[] parameterStates;

    public AnimatorState(Animator anim)
    {
        stateInfo = GetAnimInfos(anim);
        parameterStates = GetAnimParams(anim);
    }

    public void ApplyTo(Animator anim)
    {
        SetAnimInfos(anim, stateInfo);
        SetAnimParams(anim, parameterStates);
    }

    private static AnimParam[] GetAnimParams(Animator anim)
    {
        AnimParam[] parameters = new AnimParam[anim.parameterCount];
        for (int i = 0; i < anim.parameters.Length; i++)
        {
            AnimatorControllerParameter param = anim.parameters[i];
            parameters[i] = new AnimParam(anim, param.name, param.type);
        }
        return parameters;
    }

    private static void SetAnimParams(Animator anim, AnimParam[] parameters)
    {
        foreach (var param in parameters)
        {
            switch (param.type)
            {
                case AnimatorControllerParameterType.Int:
                    // Unboxing needs the exact stored type, which the constructor chose from the
                    // same type field.
                    anim.SetInteger(param.paramName, (int)param.getData());
                    break;
                case AnimatorControllerParameterType.Float:
                    anim.SetFloat(param.paramName, (float)param.getData());
                    break;
                case AnimatorControllerParameterType.Bool:
                    anim.SetBool(param.paramName, (bool)param.getData());
                    break;
            }
        }
    }

    private static AnimatorStateInfo[] GetAnimInfos(Animator anim)
    {
        AnimatorStateInfo[] info = new AnimatorStateInfo[anim.layerCount];
        for (int i = 0; i < anim.layerCount; i++)
        {
            info[i] = anim.GetCurrentAnimatorStateInfo(i);
        }
        return info;
    }

    private static void SetAnimInfos(Animator anim, AnimatorStateInfo[] infos)
    {
        // Stops at the shorter of the live layer count and the saved array, so an Animator with a
        // different layer count gets only the layers both have restored.
        for (int i = 0; i < anim.layerCount && i < infos.Length; i++)
        {
            // The integer part of normalizedTime counts completed loops, so only the fraction is
            // kept. For example, 2.3 becomes 2.3 - 2 = 0.3, so Play resumes 30% into the state.
            float timeOffset = infos[i].normalizedTime - Mathf.Floor(infos[i].normalizedTime);
            anim.Play(infos[i].fullPathHash, i, timeOffset);
        }
    }
}
