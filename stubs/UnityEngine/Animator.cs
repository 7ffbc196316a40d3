// Stand-in for UnityEngine.Animator (Unity engine): the parameters set and the state last played.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The controller (states, transitions, clips) is engine content: the host plays states with Play
    /// and consumes triggers with ResetTrigger.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>Bool and trigger parameters; a trigger reads true with GetBool until reset, as in Unity.</summary>
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        string m_StateName = "";
        float m_StateTime;

        /// <summary>The current state's tag hash: 0 (untagged) after Play; the host may set it with Engine.SetField.</summary>
        int m_StateTagHash;

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }

        public void ResetTrigger(string name)
        {
            parameters[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out bool value) && value;
        }

        /// <summary>Makes the named state current, at the given normalized time (default: its start).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_StateName = stateName;
            m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
            m_StateTagHash = 0;
        }

        /// <summary>Leaves recorder playback mode; only StartPlayback enters it, which the game never calls, so nothing changes.</summary>
        public void StopPlayback()
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_StateName, m_StateTagHash, m_StateTime);
        }
    }

    /// <summary>The current state of an Animator layer.</summary>
    public struct AnimatorStateInfo
    {
        readonly string m_Name;

        internal AnimatorStateInfo(string name, int tagHash, float normalizedTime)
        {
            m_Name = name;
            this.tagHash = tagHash;
            this.normalizedTime = normalizedTime;
        }

        public int tagHash { get; }
        public float normalizedTime { get; }

        public bool IsName(string name)
        {
            return name == m_Name;
        }
    }

    /// <summary>A script attached to an animator state; the host calls its methods when it enters states.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
