// Stand-in for the Heyzap ad network SDK. No ad server is reached: an ad that is fetched becomes
// available on the next frame of the engine; showing one reports "show" and then, on the next frame,
// "hide"; a rewarded (incentivized) video reports "incentivized_result_complete" before its "hide".
// Availability is kept per ad type; the tag is carried through to every report.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    /// <summary>Receives an ad's state ("available", "show", "click", "hide", "failed", ...) and its tag.</summary>
    public delegate void AdDisplayListener(string adState, string adTag);

    public static class HeyzapAds
    {
        public static void ShowMediationTestSuite()
        {
            Debug.Log("Heyzap: mediation test suite has no networks to show");
        }

        private static HeyzapFrames frames;
        private static List<Action> pending = new List<Action>();

        /// <summary>Runs the action on the next frame of the engine.</summary>
        internal static void NextFrame(Action action)
        {
            if (frames == null)
            {
                frames = new GameObject("HeyzapAds").AddComponent<HeyzapFrames>();
            }
            pending.Add(action);
        }

        internal static void RunPending()
        {
            List<Action> due = pending;
            pending = new List<Action>();
            foreach (Action action in due)
            {
                action();
            }
        }
    }

    internal class HeyzapFrames : MonoBehaviour
    {
        private void Update()
        {
            HeyzapAds.RunPending();
        }
    }

    /// <summary>One ad type: fetch, availability, show and the display listener.</summary>
    internal class HeyzapAdUnit
    {
        private readonly bool incentivized;
        private bool available;
        private AdDisplayListener listener;

        public HeyzapAdUnit(bool incentivized)
        {
            this.incentivized = incentivized;
        }

        public void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public void Fetch(string tag)
        {
            HeyzapAds.NextFrame(() =>
            {
                available = true;
                Report("available", tag);
            });
        }

        public bool IsAvailable(string tag)
        {
            return available;
        }

        public void Show(string tag)
        {
            if (!available)
            {
                HeyzapAds.NextFrame(() => Report("failed", tag));
                return;
            }
            available = false;
            HeyzapAds.NextFrame(() =>
            {
                Report("show", tag);
                HeyzapAds.NextFrame(() =>
                {
                    if (incentivized)
                    {
                        Report("incentivized_result_complete", tag);
                    }
                    Report("hide", tag);
                });
            });
        }

        private void Report(string state, string tag)
        {
            if (listener != null)
            {
                listener(state, tag);
            }
        }
    }

    public static class HZInterstitialAd
    {
        private static readonly HeyzapAdUnit unit = new HeyzapAdUnit(false);

        public static void Fetch(string tag) { unit.Fetch(tag); }

        public static bool IsAvailable(string tag) { return unit.IsAvailable(tag); }

        public static void Show(string tag) { unit.Show(tag); }

        public static void SetDisplayListener(AdDisplayListener listener) { unit.SetDisplayListener(listener); }
    }

    public static class HZIncentivizedAd
    {
        private static readonly HeyzapAdUnit unit = new HeyzapAdUnit(true);

        public static void Fetch(string tag) { unit.Fetch(tag); }

        public static bool IsAvailable(string tag) { return unit.IsAvailable(tag); }

        public static void Show(string tag) { unit.Show(tag); }

        public static void SetDisplayListener(AdDisplayListener listener) { unit.SetDisplayListener(listener); }
    }

    /// <summary>A banner at "top" or "bottom"; it reports "show" and "hide" on the next frame.</summary>
    public static class HZBannerAd
    {
        private const float BannerHeightPixel = 150f;
        private static AdDisplayListener listener;
        private static bool shown;

        public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }

        public static void Show(string position, string tag)
        {
            shown = true;
            HeyzapAds.NextFrame(() => { if (listener != null) listener("show", tag); });
        }

        public static void Hide(string tag)
        {
            shown = false;
            HeyzapAds.NextFrame(() => { if (listener != null) listener("hide", tag); });
        }

        public static float GetHeightPixel()
        {
            return shown ? BannerHeightPixel : 0f;
        }
    }
}
