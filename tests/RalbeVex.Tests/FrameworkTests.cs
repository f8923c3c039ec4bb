using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using OnePF;
using RalbeVex.Host;
using RalbeVex.Public;
using SelbeRix.Analytics;
using SelbeRix.Analytics.GTA;
using SelbeRix.Mail;
using SelbeRix.Utils;
using SimpleJSON;
using SYVORIX.UIFrame;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // The framework's jobs as AY_RalbeVex.Init starts them, with the billing stand-in and a
    // store key that each test makes and sets itself.
    public class FrameworkTests : GameTest
    {
        /// <summary>
        /// This is a new 2048-bit key for each test. Its public key is written to appcfg/google_key
        /// in the constructor, so only receipts signed with this key count as paid.
        /// </summary>
        private readonly RSA storeKey = RSA.Create(2048);
        private readonly List<int> results = new List<int>();
        /// <summary>
        /// Signed increments this value before use, so the first receipt has purchaseTime 1001.
        /// Every receipt gets its own time and token.
        /// </summary>
        private int purchaseTime = 1000;

        public FrameworkTests()
            : base("fw", restart: false)
        {
            PlayerLoop.Reset();
            // These events and the dispatcher instance below are static. Nulling them drops
            // subscribers added by an earlier test's Init, so this test's events reach only this
            // test's handlers.
            foreach (string e in new[] { "billingSupportedEvent", "queryInventorySucceededEvent", "purchaseSucceededEvent", "purchaseFailedEvent", "consumePurchaseSucceededEvent", "consumePurchaseFailedEvent", "restoreSucceededEvent", "billingNotSupportedEvent", "queryInventoryFailedEvent", "transactionRestoredEvent", "restoreFailedEvent", "openIABDestroyedEvent" })
            {
                typeof(OpenIABEventManager).GetField(e, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            }
            typeof(AY_EventDispatcher).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // Only these stores are rebuilt, and they are read from this test's still empty
            // folder.
            Restart(typeof(AY_Data), typeof(AY_IAPMgr), typeof(AY_ItemMgr), typeof(AY_Mail), typeof(AY_MonthCard));
            GameApp.gtaService = new GTAService();
            GameAnalytics.Init(GameApp.gtaService, null);
            Scene.BuildViewRoot("");
            // The key is stored as the base64 of its SubjectPublicKeyInfo, the same form the
            // signature check takes in the data store test.
            AY_Data.SetString("appcfg", "google_key", Convert.ToBase64String(storeKey.ExportSubjectPublicKeyInfo()));
        }

        public override void Dispose()
        {
            storeKey.Dispose();
            base.Dispose();
        }

        // A new start of the app for these stores: their statics are read again from the files.
        private static void Restart(params Type[] types)
        {
            foreach (Type t in types)
            {
                RerunTypeInitializer(t);
            }
        }

        /// <summary>
        /// The condition is tested before each frame, so no frame runs if it already holds. After
        /// max frames the loop gives up without failing, and the caller's asserts report it. The 1
        /// ms sleep per frame gives background work, such as the HTTP replies, wall time to finish.
        /// </summary>
        private static void Frames(Func<bool> until, int max = 300)
        {
            for (int i = 0; i < max && !until(); i++)
            {
                PlayerLoop.Frames(1);
                Thread.Sleep(until == null ? 0 : 1);
            }
        }

        private static AY_AlertDialog Alert()
        {
            return AY_ViewManager.main.GetDialog(AY_Utils.ALERT_DIALOG) as AY_AlertDialog;
        }

        private static void PressAlert(string button)
        {
            // This waits for the alert, presses its button by the same message its buttons send,
            // then waits until it has closed.
            Frames(() => Alert() != null);
            Assert.NotNull(Alert());
            Alert().SendMessage("OnBtn" + button + "Click");
            Frames(() => Alert() == null);
        }

        private Purchase Signed(string sku, RSA key)
        {
            purchaseTime++;
            // For example, the second call in a test produces
            // {"productId":"sku","purchaseTime":1002,"purchaseToken":"t1002"}.
            string json = "{\"productId\":\"" + sku + "\",\"purchaseTime\":" + purchaseTime + ",\"purchaseToken\":\"t" + purchaseTime + "\"}";
            // The signature covers the exact UTF-8 bytes of that JSON, which are also passed as
            // OriginalJson.
            byte[] sign = key.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            return new Purchase { ItemType = "inapp", Sku = sku, OriginalJson = json, Signature = Convert.ToBase64String(sign), PurchaseTime = purchaseTime };
        }

        private void Buy(string goodsId)
        {
            // The count is taken first, so Buy waits for one new result even when earlier results
            // are already in the list.
            int before = results.Count;
            AY_ItemMgr.BuyItem(goodsId, r => results.Add(r));
            Frames(() => results.Count > before);
        }

        [Fact]
        public void PurchaseIsDeliveredOnlyWhenPaidAndSignedWithTheStoreKey()
        {
            AY_RalbeVex.Init();
            PlayerLoop.Frames(5);

            Buy("pkg_welcome_1");
            Assert.Equal(AY_IAPMgr.PURCHASE_RESULT_FAILED, results[0]);
            Assert.Equal(0, AY_ItemMgr.GetItemCount("pkg_welcome_1"));

            using (RSA otherKey = RSA.Create(2048))
            {
                // This one is paid, but signed by a key other than the store key, so it also ends
                // as FAILED.
                OpenIAB.SucceedNextPurchase(Signed("pkg_welcome_1", otherKey));
                Buy("pkg_welcome_1");
            }
            Assert.Equal(AY_IAPMgr.PURCHASE_RESULT_FAILED, results[1]);
            Assert.Equal(0, AY_ItemMgr.GetItemCount("pkg_welcome_1"));

            Purchase paid = Signed("pkg_welcome_1", storeKey);
            OpenIAB.SucceedNextPurchase(paid);
            Buy("pkg_welcome_1");
            Assert.Equal(AY_IAPMgr.PURCHASE_RESULT_SUCCESSED, results[2]);
            Assert.Equal(1, AY_ItemMgr.GetItemCount("pkg_welcome_1"));
            // A delivered purchase is counted under the IAP coin source, sets sys/is_removeads to
            // 1, and writes its purchaseTime as a quoted string into hi_iap_purchased_data.
            Assert.Equal(1, AY_ItemMgr.GetSourceCount("pkg_welcome_1", AY_ItemMgr.GET_ITEM_SOURCE_IAP_COIN));
            Assert.Equal(1, AY_Data.GetInt("sys", "is_removeads"));
            Assert.Contains("\"" + paid.PurchaseTime + "\"", File.ReadAllText(Path.Combine(dataDir, "hi_iap_purchased_data")));

            // The same purchase still owned at the next start is not delivered again.
            OpenIAB.AddOwnedPurchase(paid);
            // Only the purchase and item stores are rebuilt; AY_Data keeps the record written
            // above. The receipt's time is already in that record, so the count stays 1 and no
            // alert opens.
            Restart(typeof(AY_IAPMgr), typeof(AY_ItemMgr));
            AY_IAPMgr.Init();
            PlayerLoop.Frames(10);
            Assert.Equal(1, AY_ItemMgr.GetItemCount("pkg_welcome_1"));
            Assert.Null(Alert());
        }

        [Fact]
        public void ItemsReceivedAndConsumedSurviveARestart()
        {
            // A count the older version kept in its data store moves to the item file.
            AY_Data.SetInt("ay_item_recorder", "hint", 7, true);
            // Init picks up the count of 7 set in the old store just above.
            AY_RalbeVex.Init();
            Assert.Equal(7, AY_ItemMgr.GetItemCount("hint"));
            AY_ItemMgr.ReceiveItem("booster_bomb", 3, AY_ItemMgr.GET_ITEM_SOURCE_SEND);
            bool consumed = true;
            // Asking for 5 with only 3 held reports false and takes nothing. The next call takes
            // 1, leaving 2, while the SEND source still shows the 3 received.
            AY_ItemMgr.ConsumeItem("booster_bomb", 5, ok => consumed = ok);
            AY_ItemMgr.ConsumeItem("booster_bomb", 1);

            // Both stores are rebuilt, so the counts below are read back from the files.
            Restart(typeof(AY_Data), typeof(AY_ItemMgr));

            Assert.False(consumed);
            Assert.Equal(2, AY_ItemMgr.GetItemCount("booster_bomb"));
            Assert.Equal(3, AY_ItemMgr.GetSourceCount("booster_bomb", AY_ItemMgr.GET_ITEM_SOURCE_SEND));
        }

        [Fact]
        public void LocalMailInItsWindowIsListedReadAndGranted()
        {
            List<string> updates = new List<string>();
            AY_RalbeVex.Init();
            MailService.Init(null);

            List<AY_MailData> unread = MailService.GetAllUnreadMail();
            // The only unread mail at start is the local "welcome" mail.
            Assert.Single(unread);
            Assert.Equal("welcome", unread[0].mailId);
            Assert.Equal(MailStatus.Unread, unread[0].mailStatus);

            AY_Mail.ReadMail(unread[0]);
            // Reading the same mail a second time grants nothing more, so the bomb count stays at
            // 2.
            AY_Mail.ReadMail(unread[0]);
            Assert.Equal(2, AY_ItemMgr.GetItemCount("booster_bomb"));
            Assert.Equal(2, AY_ItemMgr.GetSourceCount("booster_bomb", AY_ItemMgr.GET_ITEM_SOURCE_MAIL_LOCAL));
            Assert.Empty(MailService.GetAllUnreadMail());

            // With only the mail store rebuilt, the read status comes back from its file.
            Restart(typeof(AY_Mail));
            AY_Mail.Init();
            Assert.Empty(MailService.GetAllUnreadMail());
            Assert.Equal(MailStatus.Readed, AY_Mail.GetMailData(MailSource.Local, "welcome").mailStatus);
        }

        [Fact]
        public void MonthCardPurchaseMailsItsDailyReward()
        {
            AY_RalbeVex.Init();
            PlayerLoop.Frames(5);
            List<int> codes = new List<int>();

            OpenIAB.SucceedNextPurchase(Signed("pkg_monthcard", storeKey));
            int days = 0;
            // days is read inside the callback, when the card still has 30 days. The 29 checked
            // below, and the MonthCard mail holding 100 item_coin, show that one day's reward is
            // mailed after that point.
            AY_MonthCard.PurchaseMonthCard("pkg_monthcard", r => { codes.Add(r); days = AY_MonthCard.GetRewardRemainDays("pkg_monthcard"); });
            Frames(() => codes.Count > 0);
            Assert.Equal(30, days);
            // No success is queued for this second purchase. While the card is active, the result
            // is ALREADY_HAD_ONE, and it is already in codes with no frames run.
            AY_MonthCard.PurchaseMonthCard("pkg_monthcard", r => codes.Add(r));

            Assert.Equal(new[] { AY_IAPMgr.PURCHASE_RESULT_SUCCESSED, AY_IAPMgr.PURCHASE_RESULT_ALREADY_HAD_ONE }, codes);
            Assert.Equal(29, AY_MonthCard.GetRewardRemainDays("pkg_monthcard"));
            AY_MailData mail = Assert.Single(MailService.GetAllUnreadMail(), m => m.mailSource == MailSource.MonthCard);
            // actions is a JSON array held as a string; its first element is the grant.
            JSONNode action = JSONNode.Parse(mail.actions)[0];
            Assert.Equal("get_item", action["action"].Value);
            Assert.Equal("item_coin", action["item_name"].Value);
            Assert.Equal(100, action["value"].AsInt);
        }

        [Fact]
        public void RedeemGrantsOnSuccessAndReportsEmptyIdAndServerErrors()
        {
            AY_RalbeVex.Init();
            List<int> codes = new List<int>();
            int port;
            using (HttpListener listener = StartServer(out port))
            {
                string oldMap = Environment.GetEnvironmentVariable("RALBEVEX_URL_MAP");
                // The map takes the form from=to. It sends redeem requests to the local listener,
                // and the old value is put back in the finally block.
                Environment.SetEnvironmentVariable("RALBEVEX_URL_MAP", "https://redeem.example/r/=http://127.0.0.1:" + port + "/");
                try
                {
                    string form = null;
                    Serve(listener, 200, "{\"result\":1,\"redeem_data\":{\"complete_msg\":\"Enjoy\",\"actions\":\"[{\\\"action\\\":\\\"get_item\\\",\\\"item_name\\\":\\\"booster_shuffle\\\",\\\"value\\\":2}]\"}}", f => form = f);
                    AY_Redeem.FetchRedeem("GIFT2024", r => codes.Add(r));
                    // The reply arrives on another thread, so the wait allows up to 3000 frames.
                    Frames(() => Alert() != null, 3000);
                    Assert.Equal("Enjoy", Alert().messageText.text);
                    PressAlert("OK");
                    Assert.Contains("GIFT2024", WebUtility.UrlDecode(form));

                    // An empty id shows an alert with no request made, since no reply is queued
                    // for it.
                    AY_Redeem.FetchRedeem("", r => codes.Add(r));
                    PressAlert("OK");

                    Serve(listener, 500, "oops", null);
                    AY_Redeem.FetchRedeem("GIFT2024", r => codes.Add(r));
                    Frames(() => Alert() != null, 3000);
                    PressAlert("OK");

                    Serve(listener, 200, "{\"result\":0,\"error_msg\":\"Code used\"}", null);
                    AY_Redeem.FetchRedeem("GIFT2024", r => codes.Add(r));
                    Frames(() => Alert() != null, 3000);
                    Assert.Equal("Code used", Alert().messageText.text);
                    PressAlert("OK");
                }
                finally
                {
                    Environment.SetEnvironmentVariable("RALBEVEX_URL_MAP", oldMap);
                }
            }

            // The result codes are 0 for success, 1 for the empty id, 3 for the 500 reply and 4
            // for result 0 with error_msg. Only the first call granted booster_shuffle ×2.
            Assert.Equal(new[] { 0, 1, 3, 4 }, codes);
            Assert.Equal(2, AY_ItemMgr.GetItemCount("booster_shuffle"));
            Assert.Equal(2, AY_ItemMgr.GetSourceCount("booster_shuffle", AY_ItemMgr.GET_ITEM_SOURCE_REDEEM));
        }

        private static HttpListener StartServer(out int port)
        {
            // Binding port 0 makes the system choose a free port. The probe then releases it so
            // the HttpListener can take it.
            using (System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0))
            {
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            return listener;
        }

        // Answers the next request with status and body.
        private static void Serve(HttpListener listener, int status, string body, Action<string> onForm)
        {
            // Each call handles exactly one request, so Serve must be queued before the request
            // that it answers. The request body is read in full before the reply is written.
            listener.BeginGetContext(ar =>
            {
                HttpListenerContext ctx = listener.EndGetContext(ar);
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream))
                {
                    string form = reader.ReadToEnd();
                    if (onForm != null)
                    {
                        onForm(form);
                    }
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }, null);
        }
    }
}
