using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using RalbeVex.Host;
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // What the tests of the game share: each test's own data folder (RALBEVEX_DATA), deleted when it
    // ends, a new run of the program before it, and the starts of the scene the host builds.
    public abstract class GameTest : IDisposable
    {
        // The data folder, for tests that read the files the game wrote there.
        protected readonly string dataDir;

        // The phone's culture, which a test may change and which is set back when it ends.
        private readonly System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;

        // name tells the data folder apart; restart is false for tests that reset only the part of
        // the game they use.
        protected GameTest(string name, bool restart = true)
        {
            dataDir = Path.Combine(Path.GetTempPath(), "ralbevex-" + name + "-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", dataDir);
            if (restart)
            {
                Restart();
            }
        }

        public virtual void Dispose()
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", null);
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
        }

        // The dialog of that name, if one is open.
        protected static AY_DialogView Dialog(string name)
        {
            return AY_ViewManager.main.GetDialog(name);
        }

        // A press of the view's button, as its own buttons route it; opens names the dialog it must open.
        protected static AY_DialogView Press(AY_View view, string button, string opens = null)
        {
            view.SendMessage("OnBtn" + button + "Click");
            PlayerLoop.Seconds(1.5f);
            return opens == null ? null : Assert.IsAssignableFrom<AY_DialogView>(Dialog(opens));
        }

        // A new run of the program: no objects, and every static of the game as the runtime first
        // made it.
        protected static void Restart()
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
                RerunTypeInitializer(t);
            }
        }

        // Runs the type's static constructor again, as a new run of the program would.
        protected static void RerunTypeInitializer(Type t)
        {
            DynamicMethod rerun = new DynamicMethod("Restart" + t.Name, null, Type.EmptyTypes, t.Module, true);
            ILGenerator il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, t.TypeInitializer);
            il.Emit(OpCodes.Ret);
            rerun.Invoke(null, null);
        }

        protected static HomeScreen Start()
        {
            Scene.Build();
            PlayerLoop.Seconds(3.5f);
            return Assert.IsType<HomeScreen>(AY_ViewManager.main.GetCurrScreen());
        }

        // The app is closed (it saves) and started again on the same data.
        protected static HomeScreen StartAgain()
        {
            PlayerLoop.ApplicationPause(true);
            Restart();
            return Start();
        }

        // A second start of a player who saved at topLevel past the welcome tutorial, with today's
        // daily reward claimed unless dailyRewardClaimed is false, and with what save adds (which
        // may undo the claim).
        protected static HomeScreen StartAt(int topLevel, Action save = null, bool dailyRewardClaimed = true)
        {
            Start();
            PlayerArchiveDataMngr.Instance.TopLevel = topLevel;
            AY_Data.SetBool("eventrecorder", TutorialType.WelcomeTutorial.ToString(), true, true);
            if (dailyRewardClaimed)
            {
                AY_Data.SetString("apprecorder", "LastSignDate", DateTime.Now.ToString(), true);
            }
            if (save != null)
            {
                save();
            }
            return StartAgain();
        }
    }
}
