// Stand-in for the Unity engine's Animator: Play restarts the state's normalized time, which
// advances at one clip-length per second (every clip lasts one second) while the animator is live;
// parameters drive no state graph here.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        internal static readonly List<Animator> live = new List<Animator>();
        double normalizedTime;

        /// <summary>Switches to stateName at normalizedTime (from the start when not given).</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            this.normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void SetFloat(string name, float value) { }

        /// <summary>Advances the state by deltaTime seconds at once.</summary>
        public void Update(float deltaTime) { normalizedTime += deltaTime; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo((float)normalizedTime);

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
        public float normalizedTime { get; }
        internal AnimatorStateInfo(float normalizedTime) { this.normalizedTime = normalizedTime; }
    }
}
