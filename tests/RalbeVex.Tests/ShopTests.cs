/*
 * Buys packs through the shop, the failed and success dialogs, restore and the starter pack,
 * checking coin, booster and no-ads counts, the texts shown and saved flags. The constructor
 * empties the static state of the OpenIAB assembly and stores the public half of a new RSA key as
 * the app's google_key setting; Signed then builds purchases whose JSON is signed with that key's
 * private half. A test queues such a purchase with SucceedNextPurchase just before the button that
 * buys, or adds an owned one with AddOwnedPurchase before Start for restore and late delivery.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using OnePF;
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace RalbeVex.Tests
{
    // Shop, purchases left undelivered, starter pack: from the home screen the host
    // builds, with the billing stand-in and a store key each test makes and sets itself.
    public class ShopTests : GameTest
    {
        /// <summary>
        /// A fresh 2048-bit key per test instance; Dispose releases it.
        /// </summary>
        private readonly RSA storeKey = RSA.Create(2048);
        /// <summary>
        /// Raised before each signing, so the first purchase gets time 1001 and token t1001, the
        /// next 1002 and t1002.
        /// </summary>
        private long purchaseTime = 1000;

        public ShopTests()
            : base("shop")
        {
            // The billing stand-in's own statics: no answers waiting, no purchases owned, no listeners.
            foreach (Type t in typeof(OpenIAB).Assembly.GetTypes())
            {
                // Every static field, public or not, of every type in that assembly.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    // A list is emptied in place, which also covers lists held in readonly fields.
                    if (f.GetValue(null) is IList list)
                    {
                        list.Clear();
                    }
                    else if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        // Other fields that can be assigned are given null; consts and readonly
                        // fields are skipped.
                        f.SetValue(null, null);
                    }
                }
            }
            // Stores the public half as base64 SubjectPublicKeyInfo under appcfg google_key, so
            // the purchases Signed makes match the configured store key.
            AY_Data.SetString("appcfg", "google_key", Convert.ToBase64String(storeKey.ExportSubjectPublicKeyInfo()), true);
        }

        public override void Dispose()
        {
            storeKey.Dispose();
            base.Dispose();
        }

        private static string Text(Component view, string name)
        {
            // Matches both Unity UI Text and TextMeshPro text by GameObject name and returns the
            // first; First throws if no such text exists, failing the test.
            return view.GetComponentsInChildren<Component>().Where(c => c.name == name && (c is Text || c is TMPro.TMP_Text))
                .Select(c => c is Text ? ((Text)c).text : ((TMPro.TMP_Text)c).text).First();
        }

        private Purchase Signed(string sku)
        {
            purchaseTime++;
            // OriginalJson carries the sku, the time and a token made from it, for example
            // productId noads with purchaseTime 1001 and purchaseToken t1001.
            string json = "{\"productId\":\"" + sku + "\",\"purchaseTime\":" + purchaseTime + ",\"purchaseToken\":\"t" + purchaseTime + "\"}";
            // RSA PKCS#1 v1.5 with SHA-1 over the UTF-8 bytes of that exact JSON; the base64
            // signature travels with it in the Purchase.
            byte[] sign = storeKey.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            return new Purchase { ItemType = "inapp", Sku = sku, OriginalJson = json, Signature = Convert.ToBase64String(sign), PurchaseTime = purchaseTime };
        }

        [Fact]
        public void AnUnpaidPackEndsInTheFailedDialogAndTryAgainDeliversItOnceWhenPaid()
        {
            HomeScreen home = Start();
            AY_DialogView shop = Press(home, "Shop", "ShopDialog");
            Assert.Equal("$3.99", Text(shop, "coin_3"));
            Assert.Equal("2,500", Text(shop, "PriceTitle_2"));

            // No purchase was queued, so this buy fails and only the failed dialog opens; no coins
            // arrive.
            AY_DialogView failed = Press(shop, "Buy3", "ShopFailedDialog");
            Assert.Equal(0, GoodsManager.coinCount);

            // Queued before TryAgain, so the retry is the purchase that succeeds.
            OpenIAB.SucceedNextPurchase(Signed("pkg_coin_3"));
            Press(failed, "TryAgain");
            AY_DialogView done = Assert.IsAssignableFrom<AY_DialogView>(Dialog("ShopSucDialog"));
            Assert.Null(Dialog("ShopFailedDialog"));
            Assert.Equal("+ 2,500", Text(done, "itemCount"));
            Press(done, "CloseDialog");
            // Three seconds after closing lets the coin count reach the home screen's text.
            PlayerLoop.Seconds(3f);

            Assert.Equal(2500, GoodsManager.coinCount);
            Assert.Equal("2,500", home.CoinCountText.text);
        }
        [Fact]
        public void TheGiftPackAndNoAdsDeliverWhatTheDataSaysAndLeaveTheShop()
        {
            HomeScreen home = Start();
            ShopDialog shop = Assert.IsType<ShopDialog>(Press(home, "Shop", "ShopDialog"));

            OpenIAB.SucceedNextPurchase(Signed("pkg_welcome_1"));
            AY_DialogView done = Press(shop, "GiftPack", "ShopSucDialog");
            // levels.json's giftPack: 1000 coins and three of each booster.
            Assert.Equal(new[] { "+ 1,000", "+ 3", "+ 3", "+ 3", "+ 3" }, done.GetComponentsInChildren<ShopItemView>().Select(v => v.itemCount.text));
            Assert.Equal(1000, GoodsManager.coinCount);
            Assert.Equal(3, AY_ItemMgr.GetItemCount("booster_wand"));
            Assert.True(AY_Data.GetBool("eventrecorder", "HaveBuyGiftPack"));
            // Unity's == reports a destroyed object as null, which Assert.Null would not; the
            // pack's shop entry is gone after buying.
            Assert.True(shop.gitfPack == null);
            Press(done, "CloseDialog");

            OpenIAB.SucceedNextPurchase(Signed("noads"));
            done = Press(shop, "NoAds", "ShopSucDialog");
            Assert.Equal("Purchase succeed!\nEnjoy your game with\nNO ADs!", ((ShopSucDialog)done).info.text);
            Assert.Equal(1, AY_ItemMgr.GetItemCount("noads"));
            Assert.True(ShopDialog.IsRemoveAds());
            // The no-ads entry is removed the same way, and the coins stay at 1000.
            Assert.True(shop.noAdsGo == null);
            Assert.Equal(1000, GoodsManager.coinCount);
        }
        [Fact]
        public void RestoreInTheShopGivesBackNoAdsAndSaysSo()
        {
            // Owned before the start, so the store already holds it when the game begins.
            OpenIAB.AddOwnedPurchase(Signed("noads"));
            HomeScreen home = Start();
            ShopDialog shop = Assert.IsType<ShopDialog>(Press(home, "Shop", "ShopDialog"));

            AY_AlertDialog alert = Assert.IsType<AY_AlertDialog>(Press(shop, "Restore", AY_Utils.ALERT_DIALOG));
            Assert.Equal(AY_LocalizationForAY.localizationInfo.RestoreMsgSuccess, alert.messageText.text);
            Assert.Equal(1, AY_ItemMgr.GetItemCount("noads"));
            Assert.True(shop.noAdsGo == null);

            // What was restored once is not restored again.
            Press(alert, "OK");
            alert = Assert.IsType<AY_AlertDialog>(Press(shop, "Restore", AY_Utils.ALERT_DIALOG));
            // Restoring again finds nothing new and the count stays at 1.
            Assert.Equal(AY_LocalizationForAY.localizationInfo.RestoreMsgNothing, alert.messageText.text);
            Assert.Equal(1, AY_ItemMgr.GetItemCount("noads"));
        }

        [Fact]
        public void APurchaseLeftUndeliveredIsDeliveredAtTheNextStart()
        {
            // An owned, signed gift pack that the game has not delivered yet.
            OpenIAB.AddOwnedPurchase(Signed("pkg_welcome_1"));
            HomeScreen home = Start();

            // The arrival alert is open right after Start, and the pack's coins and boosters are
            // already counted.
            AY_AlertDialog alert = Assert.IsType<AY_AlertDialog>(Dialog(AY_Utils.ALERT_DIALOG));
            Assert.Equal(AY_LocalizationForAY.localizationInfo.PurchaseArriveTitle, alert.titleText.text);
            Assert.True(AY_Data.GetBool("eventrecorder", "HaveBuyGiftPack"));
            Assert.Equal("1,000", home.CoinCountText.text);
            Assert.Equal(3, AY_ItemMgr.GetItemCount("booster_bomb"));
        }

        [Fact]
        public void TheStarterPackShowsAfterAFirstAdGivesItsBonusOnceAndSellsThePack()
        {
            HomeScreen home = Start();
            Assert.False(home.GiftPackBtn.activeSelf);
            // The button appears only once an ad has been shown; 1.5 s lets home update.
            AdsManager.FirstAdsPoped = true;
            PlayerLoop.Seconds(1.5f);
            Assert.True(home.GiftPackBtn.activeSelf);

            AY_DialogView pack = Press(home, "GiftPack", "StarterPackDialog");
            // Opening it the first time pays a 500 coin bonus.
            Assert.Equal(500, GoodsManager.coinCount);
            Press(pack, "CloseDialog");
            Assert.False(home.GiftPackBtn.activeSelf);

            // The next day it shows again, without the bonus.
            AY_Data.SetString("apprecorder", "LastFullPopStarterPackDate", DateTime.Now.Date.AddDays(-1).ToString());
            PlayerLoop.Seconds(1.5f);
            Assert.True(home.GiftPackBtn.activeSelf);
            pack = Press(home, "GiftPack", "StarterPackDialog");
            // No second bonus: coins stay at 500.
            Assert.Equal(500, GoodsManager.coinCount);

            OpenIAB.SucceedNextPurchase(Signed("pkg_welcome_1"));
            AY_DialogView done = Press(pack, "GiftPack", "ShopSucDialog");
            // The pack's 1000 coins on top of the bonus: 500 + 1000 = 1500.
            Assert.Equal(1500, GoodsManager.coinCount);
            Press(done, "CloseDialog");
            PlayerLoop.Seconds(3f);
            Assert.Null(Dialog("StarterPackDialog"));
            // Once bought, the starter pack dialog closes and the button stays hidden.
            Assert.False(home.GiftPackBtn.activeSelf);
        }
    }
}
