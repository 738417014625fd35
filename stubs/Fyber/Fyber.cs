// Stand-in for the Fyber ad network SDK (namespace FyberPlugin): an ad request is answered on a later
// frame with an ad or no fill; a shown ad ends on a later frame, finished or aborted. The host chooses
// with Fyber.Fill and Fyber.Finish (default: fill, finished; reset by Engine.Reset). Each request,
// answer, show and end is reported as an "[ads] ..." line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FyberPlugin
{
    public enum AdStatus { OK, Error }

    public enum AdFormat { RewardedVideo, Interstitial }

    public class AdResult
    {
        public AdStatus Status;
        /// <summary>"CLOSE_FINISHED" or "CLOSE_ABORTED".</summary>
        public string Message;
    }

    public class Ad
    {
        internal Ad(AdFormat format) { Format = format; }

        public AdFormat Format { get; private set; }

        /// <summary>Shows the ad; onFinished hears how it ended, on a later frame.</summary>
        public void Start(Action<AdResult> onFinished)
        {
            var result = new AdResult { Status = AdStatus.OK, Message = Fyber.Finish ? "CLOSE_FINISHED" : "CLOSE_ABORTED" };
            Fyber.Report("show " + Fyber.Name(Format));
            Fyber.Later(() =>
            {
                Fyber.Report(Fyber.Name(Format) + " ended: " + result.Message);
                if (onFinished != null) onFinished(result);
            });
        }
    }

    public static class Fyber
    {
        /// <summary>Host setting: requests are answered with an ad (true) or no fill (false).</summary>
        public static bool Fill = true;
        /// <summary>Host setting: a shown ad ends finished (true) or aborted (false).</summary>
        public static bool Finish = true;

        static bool started;
        static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        static Fyber()
        {
            Engine.Advancing += Drain;
            Engine.Resetting += () => { Fill = true; Finish = true; started = false; pending.Clear(); };
        }

        public static void Start(string appId)
        {
            started = true;
            Report("start app=" + appId);
        }

        /// <summary>Asks for an ad; on a later frame either onAvailable gets it or onNotAvailable hears of no fill.</summary>
        public static void Request(AdFormat format, Action<Ad> onAvailable, Action<AdFormat> onNotAvailable)
        {
            Report("request " + Name(format));
            bool fill = Fill;
            Later(() =>
            {
                if (started && fill)
                {
                    Report(Name(format) + " available");
                    if (onAvailable != null) onAvailable(new Ad(format));
                }
                else
                {
                    Report(Name(format) + (started ? " no fill" : " not available: Fyber not started"));
                    if (onNotAvailable != null) onNotAvailable(format);
                }
            });
        }

        internal static void Report(string text)
        {
            Console.WriteLine("[ads] " + text);
        }

        internal static string Name(AdFormat format)
        {
            return format == AdFormat.RewardedVideo ? "rewarded video" : "interstitial";
        }

        internal static void Later(Action action)
        {
            pending.Add(new KeyValuePair<int, Action>(Time.frameCount + 1, action));
        }

        static void Drain()
        {
            var due = pending.FindAll(p => p.Key <= Time.frameCount);
            pending.RemoveAll(p => p.Key <= Time.frameCount);
            foreach (var p in due) p.Value();
        }
    }
}
