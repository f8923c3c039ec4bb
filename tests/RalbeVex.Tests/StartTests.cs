using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using RalbeVex.Host;
using RalbeVex.Public;
using SelbeRix.Ads;
using SelbeRix.Mail;
using SYVORIX.UIFrame;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // J1: the scene the host builds starts GameApp's chain and opens the home screen.
    public class StartTests : IDisposable
    {
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "ralbevex-start-" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", dataDir);
            Restart();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", null);
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
        }

        // A new run of the program: no objects, and every static of the game as the runtime first
        // made it.
        internal static void Restart()
        {
            PlayerLoop.Reset();
            List<Type> types = new List<Type>();
            foreach (Type t in typeof(GameApp).Assembly.GetTypes())
            {
                if (t.ContainsGenericParameters)
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                    }
                }
                if (t.TypeInitializer != null)
                {
                    types.Add(t);
                }
            }
            foreach (Type t in types)
            {
                DynamicMethod rerun = new DynamicMethod("Restart" + t.Name, null, Type.EmptyTypes, t.Module, true);
                ILGenerator il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, t.TypeInitializer);
                il.Emit(OpCodes.Ret);
                rerun.Invoke(null, null);
            }
        }

        private static HomeScreen Start()
        {
            Scene.Build();
            PlayerLoop.Seconds(1f);
            return Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        [Fact]
        public void StartRunsTheWholeChainAndHomeShowsLevelCoinsAndLives()
        {
            HomeScreen home = Start();

            Assert.Equal("1", home.levelText.text);
            Assert.Equal("0", home.CoinCountText.text);
            Assert.Equal("5", home.HpCount.text);
            // The chain's last steps ran: the mail service and the ads are up.
            Assert.Contains(MailService.GetAllUnreadMail(), m => m.mailId == "welcome");
            Assert.True(AdsService.IsInterstitialAvailable(AdsTag.levelComplete.ToString()));
        }

        [Fact]
        public void ASecondStartReadsBackWhatTheFirstSaved()
        {
            Start();
            PlayerArchiveDataMngr.Instance.TopLevel = 3;
            GoodsManager.IncreaseCoin(120, AY_ItemMgr.GET_ITEM_SOURCE_SEND);
            PlayerLoop.ApplicationPause(true);

            Restart();
            HomeScreen home = Start();

            Assert.Equal("3", home.levelText.text);
            Assert.Equal("120", home.CoinCountText.text);
        }
    }
}
