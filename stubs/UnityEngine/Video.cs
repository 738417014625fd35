// Stand-in for the Unity engine's video playback: VideoClip (frame rate, frame count) and VideoPlayer,
// whose frame advances at the clip's frame rate once a frame while live and playing, looping at the end.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        /// <summary>Host: the clip's frame rate (frames a second) and frame count are settable.</summary>
        public double frameRate { get; set; } = 30;
        public ulong frameCount { get; set; }
        public double length => frameRate > 0 ? frameCount / frameRate : 0;

        public VideoClip() { objName = ""; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        internal static readonly List<VideoPlayer> live = new List<VideoPlayer>();
        VideoClip clipV;
        double t;
        bool playing;

        public bool playOnAwake = true;
        public VideoClip clip { get { return clipV; } set { clipV = value; t = 0; } }
        public bool isPlaying => playing && isActiveAndEnabled;
        public ulong frameCount => clipV != null ? clipV.frameCount : 0;

        public long frame
        {
            get { return clipV == null || clipV.frameCount == 0 ? 0 : (long)System.Math.Floor(t * clipV.frameRate + 1e-9); }
            set { t = clipV == null || clipV.frameRate <= 0 ? 0 : System.Math.Max(0, value) / clipV.frameRate; }
        }

        public void Play() { playing = true; }
        public void Stop() { playing = false; t = 0; }

        // Playback starts when the player goes live (playOnAwake) and stops when it stops being live.
        internal override void OnStateChanged(bool on)
        {
            if (on) { live.Add(this); if (playOnAwake) Play(); }
            else { live.Remove(this); Stop(); }
        }

        internal static void AdvanceAll()
        {
            foreach (var p in live.ToArray())
            {
                if (!p.isPlaying || p.clipV == null || p.clipV.length <= 0) continue;
                p.t += Time.unscaledDeltaTime;
                if (p.t >= p.clipV.length) p.t %= p.clipV.length;
            }
        }
    }
}
