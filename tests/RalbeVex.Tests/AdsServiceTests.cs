/*
 * Tests AdsService against AdClientHeyzap and RockAdsDelegate outside the game's screens, by
 * reading what ad clients and analytics print to the console. Each test instance resets
 * PlayerLoop, sends Console.Out to its own StringWriter and restores it in Dispose, so every test
 * reads only its own log. Console and PlayerLoop are shared statics, which is why the
 * assembly-level attribute turns off parallel runs for every test class here. InitAsGameApp
 * mirrors GameApp's start: analytics first, then the ad service, then two frames for preloading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelbeRix.Ads;
using SelbeRix.Analytics;
using SelbeRix.Analytics.GTA;
using SelbeRix.IAP;
using SelbeRix.Utils;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalbeVex.Tests
{
    public class AdsServiceTests : IDisposable
    {
        private readonly StringWriter log = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public AdsServiceTests()
        {
            PlayerLoop.Reset();
            // The log gathers only the output of this test; the real Console.Out is kept so
            // Dispose can put it back.
            Console.SetOut(log);
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        // As GameApp sets the ad service up.
        private static void InitAsGameApp(bool autoTrack = true)
        {
            GameAnalytics.Init(new GTAService(), RocksGameTrackData.Instace);
            // Enabling the "gta" log makes analytics events print, which is how the ad_shown and
            // ad_closed checks can see them.
            Debugger.SetLogEnable("gta", true);
            AdsService.Init(new AdClientHeyzap(), new RockAdsDelegate(), autoTrack);
            // Two frames let the preloads started by Init finish and log OnInterstitialLoaded.
            PlayerLoop.Frames(2);
        }

        [Fact]
        public void BeforeInitEveryCallDoesNothing()
        {
            // Without an ad client nothing runs: no callback fires, nothing is available and the
            // banner height is 0.
            AdsService.Init(null, new RockAdsDelegate(), true);
            var outcomes = new List<object>();
            AdsService.ShowInterstitial("levelComplete", s => outcomes.Add(s));
            AdsService.ShowRewardVideo("inLevel", s => outcomes.Add(s));
            PlayerLoop.Frames(5);

            Assert.Empty(outcomes);
            Assert.False(AdsService.IsInterstitialAvailable("levelComplete"));
            Assert.False(AdsService.IsRewardVideoAwailable("inLevel"));
            Assert.Equal(0f, AdsService.GetBannerHeightPixel());
        }

        [Fact]
        public void InitPreloadsAnInterstitialForEachTagTheDelegateLists()
        {
            InitAsGameApp();

            // Every name in AdsTag must have a loaded line, so the delegate lists each tag of the
            // enum.
            foreach (string tag in Enum.GetNames(typeof(AdsTag)))
            {
                Assert.Contains("OnInterstitialLoaded provider:heyzap tag:" + tag, log.ToString());
            }
            Assert.True(AdsService.IsInterstitialAvailable(AdsTag.levelFailed.ToString()));
        }

        [Fact]
        public void ShownInterstitialReachesCallbackAndAnalytics()
        {
            InitAsGameApp();
            var outcomes = new List<InterstitialStatus>();

            AdsService.ShowInterstitial("levelComplete", s => outcomes.Add(s));
            AdsService.ShowInterstitial("levelFailed", s => outcomes.Add(s));
            PlayerLoop.Frames(3);

            // The callbacks fire in this order within three frames; the analytics line records the
            // levelComplete show.
            Assert.Equal(new[] { InterstitialStatus.NotReady, InterstitialStatus.Close }, outcomes);
            Assert.Contains("ad_shown {ad_type=s, provider=hz, tag=levelComplete, last_failed=False}", log.ToString());
        }

        [Fact]
        public void WithTrackingOffNoAdEventReachesAnalytics()
        {
            InitAsGameApp(autoTrack: false);
            InterstitialStatus? outcome = null;

            AdsService.ShowInterstitial("levelQuit", s => outcome = s);
            PlayerLoop.Frames(3);

            Assert.Equal(InterstitialStatus.Close, outcome);
            Assert.DoesNotContain("ad_shown", log.ToString());
        }

        [Fact]
        public void RewardVideoCloseReachesCallerWithItsStatus()
        {
            InitAsGameApp();
            var outcomes = new List<RewardVideoStatus>();

            Assert.True(AdsService.IsRewardVideoAwailable("inLevel"));
            AdsService.ShowRewardVideo("inLevel", s => outcomes.Add(s));
            AdsService.ShowRewardVideo("outOfMove", s => outcomes.Add(s));
            PlayerLoop.Frames(3);

            // After the second video closes, the next one for outOfMove is ready again after one
            // more frame.
            Assert.Equal(new[] { RewardVideoStatus.NotReady, RewardVideoStatus.Successed }, outcomes);
            Assert.Contains("ad_closed {ad_type=rv, provider=hz, tag=inLevel, rewarded=True, last_failed=False}", log.ToString());
            PlayerLoop.Frames(1);
            Assert.True(AdsService.IsRewardVideoAwailable("outOfMove"));
        }
    }
}
