/*
 * Checks HPMgr's hearts against the real clock. Spending a heart starts the refill timer, which
 * gives hearts back only up to full. Bought hearts may pass full and stop the timer, and the price
 * of moves rises with each purchase.
 */
using System;
using System.IO;
using System.Threading;
using RalbeVex.Public;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // Lives (HPMgr): spent on a level, given back by the refill timer up to full, bought with coins.
    public class LivesTests : IDisposable
    {
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "ralbevex-lives-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The interval as loaded, put back in Dispose because the first test lowers it to 1.
        /// </summary>
        private readonly string interval;

        public LivesTests()
        {
            PlayerLoop.Reset();
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", dataDir);
            AY_Data.AddResourceCategory("gameparams", "Data/gameparams");
            GameApp.gtaService = new SelbeRix.Analytics.GTA.GTAService();
            interval = AY_Data.GetString("gameparams", "hp_receive_interval");
            HPMgr.isTestMode = false;
            // Each test starts from FullCount hearts, which is 5: spending one leaves 4.
            AY_ItemMgr.SetItemCount(GameConst.ITEM_PROP_HEART, HPMgr.FullCount);
            HPMgr.AddHPCount();
        }

        public void Dispose()
        {
            AY_Data.SetString("gameparams", "hp_receive_interval", interval);
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", null);
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
        }

        [Fact]
        public void LivesSpentOnLevelsComeBackWithTheTimerUpToFull()
        {
            // An interval of 1 lets the timer run within the test's sleep, unlike the roughly 1800
            // seconds the second test measures.
            AY_Data.SetString("gameparams", "hp_receive_interval", "1");
            int changes = 0;
            HPMgr.OnHPChange.AddListener(() => changes++);
            try
            {
                HPMgr.ConsumeHP(1);

                Assert.Equal(4, HPMgr.GetItemHeartCount());
                Assert.Equal(HPMgr.LifeType.Recovering, HPMgr.GetLifeType());
                Assert.True(changes >= 1);

                // Three intervals pass, but only the one missing heart comes back.
                Thread.Sleep(3200);

                Assert.Equal("00:00", HPMgr.GetCountDownTime());
                Assert.Equal(5, HPMgr.GetItemHeartCount());
                Assert.Equal(HPMgr.LifeType.Full, HPMgr.GetLifeType());
            }
            finally
            {
                // OnHPChange is reached through the type, so the counting listener is removed even
                // when an assert fails.
                HPMgr.OnHPChange.RemoveAllListeners();
            }
        }

        [Fact]
        public void TheTimerRunsOnlyBelowFullAndBoughtLivesMayPassIt()
        {
            int before = AY_Utils.GetUtcDtSec();
            HPMgr.ConsumeHP(1);
            // The receive time is set about 1800 seconds after the heart is spent, with one second
            // either side for the clock's tick.
            int wait = AY_Utils.GetUtcDtSec(HPMgr.HpReceiveTime) - before;
            Assert.InRange(wait, 1799, 1801);

            // Five bought hearts on top of 4 make 9, past FullCount, so the timer stops and the
            // receive time is reset to now.
            HPMgr.IncreaseItem(GameConst.ITEM_PROP_HEART, 5, AY_ItemMgr.GET_ITEM_SOURCE_USE_COIN);

            Assert.Equal(9, HPMgr.GetItemHeartCount());
            Assert.Equal(HPMgr.LifeType.Full, HPMgr.GetLifeType());
            Assert.Equal("00:00", HPMgr.GetCountDownTime());
            Assert.InRange(AY_Utils.GetUtcDtSec(HPMgr.HpReceiveTime) - AY_Utils.GetUtcDtSec(), -1, 1);
        }

        [Fact]
        public void MorePurchasesOfMovesCostMoreAndThePriceStaysAtTheLast()
        {
            // Purchases 0 and 1 cost 900 and purchase 2 costs 1500. A later count such as 9 pays
            // the last price, 2000.
            Assert.Equal(900, HPMgr.Instance.GetItemConvert(GameConst.ITEM_PROP_ADD_MOVE, 0).coinCount);
            Assert.Equal(900, HPMgr.Instance.GetItemConvert(GameConst.ITEM_PROP_ADD_MOVE, 1).coinCount);
            Assert.Equal(1500, HPMgr.Instance.GetItemConvert(GameConst.ITEM_PROP_ADD_MOVE, 2).coinCount);
            Assert.Equal(2000, HPMgr.Instance.GetItemConvert(GameConst.ITEM_PROP_ADD_MOVE, 9).coinCount);

            ItemConvert refill = HPMgr.Instance.GetItemConvert(GameConst.ITEM_PROP_HEART);
            Assert.Equal(GameConst.ITEM_PROP_HEART, refill.item.itemType);
            Assert.Equal(HPMgr.FullCount, refill.item.itemCount);
            Assert.Null(HPMgr.Instance.GetItemConvert("item_unknown"));
        }
    }
}
