// Stand-in for the Unity engine's Animator: Play records the state and its normalized time, which
// advances at one clip-length per second (every clip lasts one second) while the animator is live;
// parameters are held.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        internal static readonly List<Animator> live = new List<Animator>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        string state = "";
        double normalizedTime;

        /// <summary>Switches to stateName at normalizedTime (from the start when not given).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
            this.normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state, (float)normalizedTime);

        internal override void OnStateChanged(bool on)
        {
            if (on) live.Add(this); else live.Remove(this);
        }

        internal static void AdvanceAll()
        {
            foreach (var a in live) a.normalizedTime += Time.deltaTime;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }
        public bool IsName(string name) => state == name;
    }
}
