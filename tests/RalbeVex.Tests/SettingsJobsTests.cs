/*
 * Drives the settings dialog, the in-level music switch, the hidden debug button, the
 * questionnaire and rating prompts, scheduled reminders and the quit dialog through their own UI
 * events, then checks saved flags, coin counts, audio state and console output. Each test begins
 * with StartAt from the base class and moves on by pressing buttons, sending clicks or messages,
 * or advancing PlayerLoop time. Console output is redirected into log for the life of each test
 * instance, so lines the game writes, such as support, store and analytics calls, can be searched.
 * Dispose puts the previous writer back before the base cleanup runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RalbeVex.Host;
using RalbeVex.Public;
using SelbeRix.Utils;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace RalbeVex.Tests
{
    // Settings and the in-level menu, rating and the questionnaire, notifications
    // and quitting: from the home screen the host builds, for a player at a given level.
    public class SettingsJobsTests : GameTest
    {
        /// <summary>
        /// Collects everything written to Console.Out during one test; xUnit makes a new instance
        /// per test, so each test searches only its own output.
        /// </summary>
        private readonly StringWriter log = new StringWriter();
        /// <summary>
        /// The writer in place before the constructor ran, kept so Dispose can restore it and later
        /// tests do not write into this instance's log.
        /// </summary>
        private readonly TextWriter console = Console.Out;

        public SettingsJobsTests()
            : base("settings")
        {
            // Redirected in the constructor so that output from the whole test, including the
            // start done by StartAt, lands in log.
            Console.SetOut(log);
        }

        public override void Dispose()
        {
            // Restored before base.Dispose, so anything written during the base cleanup goes to
            // the normal console again.
            Console.SetOut(console);
            base.Dispose();
        }

        private static void Click(Component target)
        {
            // Sends a pointer click straight to the target's GameObject only, with no hit-testing;
            // Unity's ExecuteEvents calls the IPointerClickHandler there, so a toggle flips or a
            // button fires as if tapped.
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        private static T Child<T>(AY_View view, string name) where T : Component
        {
            return view.GetComponentsInChildren<T>().First(c => c.name == name);
        }

        private static AY_DialogView Top()
        {
            // The view on top, as a dialog; a screen gives null through the as-cast, which the
            // callers' Assert.IsType then reports as a failure.
            return AY_ViewManager.main.GetCurrScreenOrDialog() as AY_DialogView;
        }

        // Answers every page of the open questionnaire with its first choice.
        private static QuestionnaireDialog AnswerQuestionnaire()
        {
            // Fails the test at once if no questionnaire dialog is open or it is of another type.
            QuestionnaireDialog qu = Assert.IsType<QuestionnaireDialog>(AY_ViewManager.main.GetDialog("QuestionnaireDialog"));
            // Pressing Start before the loop is what must bring up the first question item, which
            // the loop asserts is active.
            Press(qu, "Start");
            for (int i = 0; i < qu.m_QuestionItems.Length; i++)
            {
                // Each page must be showing before it is answered, which checks that Next reveals
                // the items in order.
                Assert.True(qu.m_QuestionItems[i].activeSelf);
                // Always the first toggle of the item's group, so the answers are the same on
                // every run.
                Click(qu.m_QuestionItems[i].GetComponent<AY_ToggleGroup>().m_Toggles[0]);
                Press(qu, "Next");
            }
            // Gives the page after the last question time to appear before the caller reads its
            // texts.
            PlayerLoop.Seconds(2f);
            return qu;
        }

        // The reminders AY_Notification holds, by id: message, days away, hour and minute.
        private static Dictionary<int, string> Reminders()
        {
            // Reads the private static notificationDatas field of AY_Notification by reflection;
            // GetValue takes null because the field is static, and a renamed or removed field
            // makes this line throw.
            IDictionary datas = (IDictionary)typeof(AY_Notification).GetField("notificationDatas", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Dictionary<int, string> reminders = new Dictionary<int, string>();
            foreach (DictionaryEntry e in datas)
            {
                // Each value is read by property name, so the helper does not depend on the
                // value's declared type; a missing property makes GetProperty return null and the
                // call throw.
                Func<string, object> get = p => e.Value.GetType().GetProperty(p).GetValue(e.Value);
                // For example an entry with afterDays 1, hour 19 and minute 30 gives its message
                // followed by " +1d 19:30".
                reminders[(int)e.Key] = get("androidMessage") + " +" + get("afterDays") + "d " + get("hour") + ":" + get("minute");
            }
            return reminders;
        }

        [Fact]
        public void SettingsSwitchOffMusicAndSoundForThisRunAndTheNextAndContactOpensSupport()
        {
            HomeScreen home = StartAt(3, dailyRewardClaimed: false);
            SettingDialog setting = Assert.IsType<SettingDialog>(Press(home, "Setting", "SettingDialog"));
            // Each click flips its switch; music off mutes the first AudioSource on AudioHelper
            // and sound off sets AudioHelper.soundMute, as the asserts below check.
            Click(setting.BGMToggle);
            Click(setting.SoundToggle);
            Press(setting, "Contact");

            // The first AudioSource on the AudioHelper object is the one treated as music
            // throughout these tests.
            AudioSource music = GameObject.Find("AudioHelper").GetComponents<AudioSource>()[0];
            Assert.True(music.mute);
            Assert.True(AudioHelper.soundMute);
            // Contact is checked only through the console line it writes, which is why output is
            // captured.
            Assert.Contains("[webview] ShowSupport", log.ToString());

            // After StartAgain both switches read off and the music is muted again, so the choices
            // were saved and not only applied to the running session.
            setting = Assert.IsType<SettingDialog>(Press(StartAgain(), "Setting", "SettingDialog"));
            Assert.False(setting.BGMToggle.isOn);
            Assert.False(setting.SoundToggle.isOn);
            Assert.True(GameObject.Find("AudioHelper").GetComponents<AudioSource>()[0].mute);
        }

        [Fact]
        public void TheInLevelMenuShowsTheSwitchesAndItsMusicSwitchTurnsTheMusicBackOn()
        {
            HomeScreen home = StartAt(2, dailyRewardClaimed: false);
            // Muting is set directly before the level opens, so the battle screen must read the
            // current value when it shows: music off, sound still on.
            AudioHelper.musicMute = true;
            Press(home, "Play");
            // Three seconds lets the move from home to the battle screen finish before it is read
            // as the current screen.
            PlayerLoop.Seconds(3f);
            BattleScreen battle = Assert.IsType<BattleScreen>(AY_ViewManager.main.GetCurrScreen());
            Assert.False(battle.music.isOn);
            Assert.True(battle.sound.isOn);

            // The switch calls the screen's handler, as its prefab wires it.
            Click(battle.music);

            Assert.False(AudioHelper.musicMute);
            AudioSource music = GameObject.Find("AudioHelper").GetComponents<AudioSource>()[0];
            Assert.False(music.mute);
            // isPlaying checks that the music is actually playing again, not only that mute was
            // cleared.
            Assert.True(music.isPlaying);
        }

        [Fact]
        public void TheDebugMenuButtonShowsOnlyAfterThirtyTapsWithinFifteenSeconds()
        {
            HomeScreen home = StartAt(3, dailyRewardClaimed: false);
            SettingDialog setting = Assert.IsType<SettingDialog>(Press(home, "Setting", "SettingDialog"));
            // 29 taps is one short of the 30 that show the button.
            for (int i = 0; i < 29; i++)
            {
                setting.SendMessage("OnBtnCheatClick");
            }
            // A tap after the window starts the count again.
            PlayerLoop.Seconds(16f);
            setting.SendMessage("OnBtnCheatClick");
            // After the 16 second wait the count holds only this one tap, so the button stays
            // hidden even though 30 taps were made in all.
            Assert.False(setting.showCheatBtn.activeSelf);

            // Thirty more taps inside the window bring the count to 31, enough to show the button.
            for (int i = 0; i < 30; i++)
            {
                setting.SendMessage("OnBtnCheatClick");
            }
            Assert.True(setting.showCheatBtn.activeSelf);
            // The button now shown opens the cheat dialog.
            Press(setting, "CheatDialog", "CheatDialog");
        }

        [Fact]
        public void AtLevelTenTheQuestionnaireRunsPageByPageAndPaysOnceThenRatingOpensTheStars()
        {
            StartAt(10, dailyRewardClaimed: false);
            // Coins before the questionnaire, so the reward is checked as a difference of 1000
            // whatever the starting count.
            int coins = GoodsManager.GetItemCount("item_coin", 0);
            QuestionnaireDialog qu = AnswerQuestionnaire();

            Assert.Equal("Thanks! Would you rate the game?", qu.m_RateTitleText.text);
            Assert.True(qu.m_RateObject.activeSelf);
            Assert.Equal(coins + 1000, GoodsManager.GetItemCount("item_coin", 0));
            // The saved QuCmpl flag marks the questionnaire done; the second half of the test
            // relies on it.
            Assert.True(AY_Data.GetBool("apprecorder", "QuCmpl"));
            Press(qu, "CloseDialog");

            // From settings the completed questionnaire is not asked again: the stars open.
            SettingDialog setting = Assert.IsType<SettingDialog>(Press(AY_ViewManager.main.GetCurrScreen(), "Setting", "SettingDialog"));
            Press(setting, "Rate", "RateDialog");
            // No questionnaire opens on the way and the coin count has not grown past the first
            // 1000, so the reward is paid once.
            Assert.Null(AY_ViewManager.main.GetDialog("QuestionnaireDialog"));
            Assert.Equal(coins + 1000, GoodsManager.GetItemCount("item_coin", 0));
        }

        [Fact]
        public void ThreeStarsOrFewerLeadToSupportMailAndFourOrMoreToTheStore()
        {
            HomeScreen home = StartAt(3, dailyRewardClaimed: false);
            // Marks the questionnaire done up front so Rate opens the stars directly, as the
            // previous test showed.
            AY_Data.SetBool("apprecorder", "QuCmpl", true, true);
            SettingDialog setting = Assert.IsType<SettingDialog>(Press(home, "Setting", "SettingDialog"));

            RateDialog rate = Assert.IsType<RateDialog>(Press(setting, "Rate", "RateDialog"));
            // Stars react to pointer down, not to a click; triggers is zero-based, so index 2 is
            // the third star, and three stars lead to the support mail dialog.
            ExecuteEvents.Execute(rate.triggers[2].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Press(rate, "OK");
            // SendEmailWin records HaveClickEmailWithRate and opens support, seen in the captured
            // log.
            Press(Assert.IsType<SendEmailDialog>(Top()), "SendEmailWin");
            Assert.True(AY_Data.GetBool("apprecorder", "HaveClickEmailWithRate"));
            Assert.Contains("[webview] ShowSupport", log.ToString());

            rate = Assert.IsType<RateDialog>(Press(setting, "Rate", "RateDialog"));
            // Index 3 is the fourth star, enough for the store path; RateApp is seen only in the
            // captured log.
            ExecuteEvents.Execute(rate.triggers[3].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Press(rate, "OK");
            Press(Assert.IsType<RateAppDialog>(Top()), "ToAppWin");
            Assert.True(AY_Data.GetBool("apprecorder", "HaveClickRate"));
            Assert.Contains("[rate] RateApp", log.ToString());
        }

        [Fact]
        public void TheRatePromptComesAtLevelsTenAndTwentyTwoOnceEachAndNeverAfterRating()
        {
            StartAt(3, dailyRewardClaimed: false);
            PlayerArchiveDataMngr archive = PlayerArchiveDataMngr.Instance;
            // TopLevel is set directly on the archive; 11 is neither prompt level, so no prompt is
            // asked for.
            archive.TopLevel = 11;
            Assert.False(RateHelper.RequireShowRate());

            // Rating chosen in settings skips level 10, but not level 22.
            archive.TopLevel = 10;
            AY_Data.SetBool("apprecorder", "HaveClickRateOnSeting", true, true);
            Assert.False(RateHelper.RequireShowRate());
            archive.TopLevel = 22;
            Assert.True(RateHelper.RequireShowRate());
            // A second call at the same level is false: the level 22 prompt is given once and
            // remembered.
            Assert.False(RateHelper.RequireShowRate());

            AY_Data.SetBool("apprecorder", "HaveClickRateOnSeting", false, true);
            archive.TopLevel = 10;
            // HaveClickRate blocks the level 10 prompt even with the settings flag cleared.
            AY_Data.SetBool("apprecorder", "HaveClickRate", true, true);
            Assert.False(RateHelper.RequireShowRate());
        }

        [Fact]
        public void AtLevelTwelveRemindersAreScheduledOnPauseAndRemovedOnResumeAndAnOpeningIsLogged()
        {
            StartAt(12, dailyRewardClaimed: false);
            // Reaching level 12 has already asked for notification permission, seen in this saved
            // flag.
            Assert.True(AY_Data.GetBool("eventrecorder", "NotificationRequestPop"));
            // Spending a life leaves lives below full, which is what adds reminder 200.
            HPMgr.ConsumeHP(1);

            // Going to the background schedules the reminders, which Reminders reads right after.
            PlayerLoop.ApplicationPause(true);
            Dictionary<int, string> reminders = Reminders();
            // Ids 100 to 104 are the not-played reminders, 100 at 1 day and 104 at 15 days; 200 is
            // the lives reminder.
            Assert.Equal(new[] { 100, 101, 102, 103, 104, 200 }, reminders.Keys.OrderBy(k => k));
            Assert.Equal("You have not played for 1 day. Come back and build! +1d 19:30", reminders[100]);
            Assert.Equal("You have not played for 15 days. Come back and build! +15d 19:30", reminders[104]);
            // Only the prefix is checked for 200, since its time comes from when lives refill
            // rather than a fixed hour.
            Assert.StartsWith("Your lives are full. Time to play! +0d ", reminders[200]);

            PlayerLoop.ApplicationPause(false);
            // Coming back to the foreground removes every scheduled reminder.
            Assert.Empty(Reminders());

            // Enables the gta log channel so the analytics events reach the console and can be
            // found in log.
            Debugger.SetLogEnable("gta", true);
            // Acts as if the game was opened from reminder 200, feeding the source JSON NotifyMgr
            // builds for that id.
            GameApp.Instance.DealWithNotificationSource(NotifyMgr.GetNotifySourceJson(200));
            Assert.Contains("app_open_by_notify", log.ToString());
            Assert.Contains("notify_life", log.ToString());
        }

        [Fact]
        public void FullLivesGiveNoLifeReminderAndAFinishedGameGetsNoReminders()
        {
            StartAt(12, dailyRewardClaimed: false);
            PlayerLoop.ApplicationPause(true);
            // Lives are full at start, so only the five not-played reminders are scheduled.
            Assert.Equal(new[] { 100, 101, 102, 103, 104 }, Reminders().Keys.OrderBy(k => k));
            PlayerLoop.ApplicationPause(false);

            // Lives are spent again, yet with TopLevel past the last level nothing is scheduled,
            // not even the lives reminder.
            HPMgr.ConsumeHP(1);
            PlayerArchiveDataMngr.Instance.TopLevel = LevelsDataMngr.Instance.maxLevel + 1;
            PlayerLoop.ApplicationPause(true);
            Assert.Empty(Reminders());
        }

        [Fact]
        public void BackAtHomeAsksToQuitLaterClosesAndQuitEndsTheGame()
        {
            int quits = 0;
            Action onQuit = () => quits++;
            // Application.quitting is a static event, so the handler is removed in finally;
            // otherwise later tests would keep counting into this closure.
            Application.quitting += onQuit;
            try
            {
                StartAt(2, dailyRewardClaimed: false);
                // Escape on the home screen asks to quit; 1.5 s lets the dialog finish opening.
                Input.PressKey(KeyCode.Escape);
                PlayerLoop.Seconds(1.5f);
                QuitGameDialog dialog = Assert.IsType<QuitGameDialog>(Top());
                Press(dialog, "Later");
                Assert.Null(AY_ViewManager.main.GetDialog("QuitGameDialog"));
                // Later closes the dialog without quitting.
                Assert.Equal(0, quits);

                Input.PressKey(KeyCode.Escape);
                PlayerLoop.Seconds(1.5f);
                Press(Assert.IsType<QuitGameDialog>(Top()), "Quit");
                // Quit raises Application.quitting exactly once.
                Assert.Equal(1, quits);
            }
            finally
            {
                Application.quitting -= onQuit;
            }
        }
    }
}
