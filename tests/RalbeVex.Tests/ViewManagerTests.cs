/*
 * Drives the view frame (AY_ViewManager) through a player loop stepped by hand. Each test builds a
 * view root and acts on screens, dialogs, huds and layers through calls, pointer clicks and key
 * presses, then advances frames or seconds so that effects and deferred destruction finish before
 * it asserts. The remaining tests cover AY_ViewAnim's timelines, the grid view's layout, scrolling
 * and click filtering, the expression parser, and the audio helper's fade and mute switches. The
 * Unity objects these tests touch are built in code or loaded from resources.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RalbeVex.Host;
using SYVORIX;
using SYVORIX.AY_GridView;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace RalbeVex.Tests
{
    public class ViewManagerTests
    {
        // The screen and dialogs of the game the frame is driven with, loaded from their placeholders.
        const string Screen = "AY_ScreenView";
        /// <summary>
        /// LowerDialog is always popped before TopDialog, so the dialog tests can check which one
        /// lies on top and which one closes first.
        /// </summary>
        const string LowerDialog = "QuitGameDialog";
        const string TopDialog = "FinishGamePromptDialog";

        /// <summary>Follows a view's lifecycle through the view's own attachment messages.</summary>
        class LifecycleRecorder : MonoBehaviour, IAY_ViewAttachment
        {
            /// <summary>
            /// Collects the lifecycle messages in the order they arrive, so a test can compare the
            /// whole sequence against the expected one.
            /// </summary>
            public List<string> calls = new List<string>();
            void OnViewInit() { calls.Add("Init"); }
            void OnViewLoad(object args) { calls.Add("Load"); }
            void OnViewEnterBegin() { calls.Add("EnterBegin"); }
            void OnViewEnterEnd() { calls.Add("EnterEnd"); }
            void OnViewExitBegin() { calls.Add("ExitBegin"); }
            void OnViewExitEnd() { calls.Add("ExitEnd"); }
            void OnViewUnload() { calls.Add("Unload"); }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so the player loop is reset before every
        /// test.
        /// </summary>
        public ViewManagerTests()
        {
            PlayerLoop.Reset();
        }

        /// <summary>
        /// Builds the path Prefabs/&lt;folder&gt;/&lt;name&gt;, the same path the manager names
        /// when a dialog prefab cannot be found.
        /// </summary>
        static GameObject Prefab(string folder, string name)
        {
            return Resources.Load<GameObject>("Prefabs/" + folder + "/" + name);
        }

        static void Click(GameObject target)
        {
            // Sends the click straight to the target's pointer-click handlers with no raycast, so
            // any blocking comes from the component itself and not from overlays.
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        static Transform Overlay(AY_ViewManager manager)
        {
            // Find returns null once the dialog layer has no child named Overlay, which the dialog
            // test relies on after its last close.
            return manager.GetLayer("dialog").transform.Find("Overlay");
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GotoScreenRunsTheLifecycleInOrderAndUnloadsThePreviousScreen(bool withEffect)
        {
            // Unity copies a prefab's components to every instance, so the first screen and the
            // screen that replaces it both carry a recorder.
            Prefab("Screens", Screen).AddComponent<LifecycleRecorder>();
            AY_ViewManager manager = Scene.BuildViewRoot(Screen);
            // One frame lets the first screen finish entering before it is replaced.
            PlayerLoop.Frames(1);
            AY_ScreenView first = manager.GetCurrScreen();
            List<string> firstCalls = first.GetComponent<LifecycleRecorder>().calls;

            if (withEffect)
            {
                // The forward move runs an effect, so the manager reports a transition until a
                // second of play time has passed.
                manager.GotoScreenForward(Screen);
                Assert.True(manager.IsTransiting());
                PlayerLoop.Seconds(1f);
            }
            else
            {
                manager.GotoScreen(Screen);
            }
            // Unity destroys objects at the end of a frame, so one more frame is needed before the
            // old screen compares equal to null.
            PlayerLoop.Frames(1);

            AY_ScreenView second = manager.GetCurrScreen();
            Assert.NotNull(second);
            Assert.True(first == null, "the previous screen is destroyed");
            // The replaced screen has run its whole lifecycle through Unload, while the new screen
            // stops at EnterEnd.
            Assert.Equal(new[] { "Init", "Load", "EnterBegin", "EnterEnd", "ExitBegin", "ExitEnd", "Unload" }, firstCalls);
            Assert.Equal(new[] { "Init", "Load", "EnterBegin", "EnterEnd" }, second.GetComponent<LifecycleRecorder>().calls);
            Assert.False(manager.IsTransiting());
            Assert.True(manager.interactable);
            Assert.Equal(Vector3.zero, second.transform.localPosition);
        }

        [Fact]
        public void AFirstScreenOpenedWithASlideSlidesInAlone()
        {
            // An empty name opens no first screen, so the slide below has no outgoing screen to
            // move with.
            AY_ViewManager manager = Scene.BuildViewRoot("");
            manager.GotoScreenForward(Screen);
            PlayerLoop.Seconds(0.3f);
            // At 0.3 s the screen is still to the right of its resting place (positive x), so the
            // slide is still running.
            Assert.True(manager.GetCurrScreen().transform.localPosition.x > 0);
            PlayerLoop.Seconds(1f);

            Assert.NotNull(manager.GetCurrScreen());
            Assert.False(manager.IsTransiting());
            Assert.Equal(Vector3.zero, manager.GetCurrScreen().transform.localPosition);
        }

        [Fact]
        public void DialogsStackModallyAndCloseFromTheTop()
        {
            AY_ViewManager manager = Scene.BuildViewRoot(Screen);
            manager.PopupDialog(LowerDialog);
            manager.PopupDialog(TopDialog);
            PlayerLoop.Frames(1);

            Transform layer = manager.GetLayer("dialog").transform;
            AY_DialogView lower = manager.GetDialog(LowerDialog);
            AY_DialogView top = manager.GetDialog(TopDialog);
            Assert.Equal(2, manager.GetDialogCount());
            Assert.Equal(TopDialog, manager.GetCurrDialogName());
            // The overlay's sibling index sits directly below the top dialog, and the lower dialog
            // lies beneath the overlay.
            Assert.Equal(top.transform.GetSiblingIndex() - 1, Overlay(manager).GetSiblingIndex());
            Assert.True(lower.transform.GetSiblingIndex() < Overlay(manager).GetSiblingIndex());

            var closed = new List<int>();
            // onClose passes an int detail, and closing through CloseCurrDialog reports 0.
            top.onClose.AddListener(closed.Add);
            manager.CloseCurrDialog();
            PlayerLoop.Frames(1);

            Assert.Equal(new[] { 0 }, closed);
            Assert.True(top == null, "the closed dialog is destroyed");
            Assert.Equal(LowerDialog, manager.GetCurrDialogName());
            // The one overlay is handed down and stays right under the dialog still open.
            Assert.Equal(lower.transform.GetSiblingIndex() - 1, Overlay(manager).GetSiblingIndex());

            manager.CloseCurrDialog();
            PlayerLoop.Frames(1);
            Assert.Equal(0, manager.GetDialogCount());
            // With no dialog left, the overlay is removed and not just moved.
            Assert.Null(Overlay(manager));
        }

        [Fact]
        public void AndroidBackClosesTheTopDialogOnly()
        {
            AY_ViewManager manager = Scene.BuildViewRoot(Screen);
            manager.PopupDialog(LowerDialog);
            manager.PopupDialog(TopDialog);
            // Half a second lets both dialogs finish opening before Escape is read.
            PlayerLoop.Seconds(0.5f);
            AY_DialogView top = manager.GetDialog(TopDialog);
            var events = new List<string>();
            top.onBeginClose.AddListener(state => events.Add("begin " + state));
            top.onClose.AddListener(detail => events.Add("close " + detail));

            // Escape is the key Unity reports for the Android back button.
            Input.PressKey(KeyCode.Escape);
            PlayerLoop.Frames(1);
            // After one frame only onBeginClose has fired with ANIM_STATE_CLOSE, and both dialogs
            // still count as open.
            Assert.Equal(new[] { "begin " + AY_DialogView.ANIM_STATE_CLOSE }, events);
            Assert.Equal(2, manager.GetDialogCount());

            // NormalClose fades the dialog out; it is closed when the fade has ended.
            PlayerLoop.Seconds(0.5f);
            Assert.Equal(new[] { "begin " + AY_DialogView.ANIM_STATE_CLOSE, "close 0" }, events);
            Assert.Equal(1, manager.GetDialogCount());
            Assert.Equal(LowerDialog, manager.GetCurrDialogName());
        }

        [Fact]
        public void PressingBtnXCallsTheViewsOnBtnXClickWhileTheButtonIsInteractable()
        {
            Prefab("Dialogs", TopDialog).transform.Find("btn_OK").gameObject.GetComponent<AY_Button>();
            AY_ViewManager manager = Scene.BuildViewRoot(Screen);
            manager.PopupDialog(TopDialog);
            PlayerLoop.Frames(1);
            AY_Button ok = manager.GetDialog(TopDialog).transform.Find("btn_OK").GetComponent<AY_Button>();

            // With the button not interactable, the click is dropped and the dialog is still open
            // a second later.
            ok.interactable = false;
            Click(ok.gameObject);
            PlayerLoop.Seconds(1f);
            Assert.Equal(1, manager.GetDialogCount());

            ok.interactable = true;
            Click(ok.gameObject);
            // The recorded click joins the dialog name and the button name without its btn_
            // prefix: btn_OK becomes FinishGamePromptDialog.OK.
            Assert.Equal(TopDialog + ".OK", manager.LastClickBtn);
            // While the dialog closes, the manager takes no input, so a second press is lost.
            Assert.False(ok.Interactable);
            PlayerLoop.Seconds(1f);
            Assert.Equal(0, manager.GetDialogCount());
        }

        [Fact]
        public void HudsAddedAndRemovedTogetherEachEnterAndLeaveOnce()
        {
            AY_ViewManager manager = Scene.BuildViewRoot(Screen);
            // Each hud prefab is built in code: a RectTransform, the hud view, and a recorder to
            // follow its lifecycle.
            GameObject[] prefabs = { new GameObject("TopHud"), new GameObject("CoinHud") };
            foreach (GameObject prefab in prefabs)
            {
                prefab.AddComponent<RectTransform>();
                prefab.AddComponent<AY_HudView>();
                prefab.AddComponent<LifecycleRecorder>();
            }
            // Writes the two objects into the manager's private prefabs field, which reflection
            // reaches because the field is not public.
            typeof(AY_ViewManager).GetField("prefabs", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, prefabs);
            // With immediatelyDestroy off, a removed hud is kept instead of destroyed, which the
            // final assertion depends on.
            manager.immediatelyDestroy = false;

            // Both huds are added in the same frame and later removed in the same frame, and each
            // must still get exactly one full lifecycle.
            manager.AddHud("TopHud", AY_EffectType.FadeIn);
            manager.AddHud("CoinHud", AY_EffectType.FadeIn);
            PlayerLoop.Seconds(1f);
            AY_HudView top = manager.GetHud("TopHud");
            AY_HudView coin = manager.GetHud("CoinHud");
            manager.RemoveHud("TopHud", AY_EffectType.FadeOut);
            manager.RemoveHud("CoinHud", AY_EffectType.FadeOut);
            PlayerLoop.Seconds(1f);

            var calls = new[] { "Init", "Load", "EnterBegin", "EnterEnd", "ExitBegin", "ExitEnd", "Unload" };
            Assert.Equal(calls, top.GetComponent<LifecycleRecorder>().calls);
            Assert.Equal(calls, coin.GetComponent<LifecycleRecorder>().calls);
            Assert.Equal(0, manager.GetHudCount());
            // The closed hud was kept, and comes back when it is added again.
            manager.AddHud("TopHud");
            Assert.Same(top, manager.GetHud("TopHud"));
        }

        [Fact]
        public void AColorToElementTurnsTheColourOverItsTime()
        {
            GameObject title = new GameObject("Title");
            Image image = title.AddComponent<Image>();
            image.color = Color.white;
            AY_ViewAnim anim = title.AddComponent<AY_ViewAnim>();
            // One ColorTo element moves the image's red channel to 0 over one second, inside a
            // one-second "enter" timeline with a single key point.
            var colorTo = new AY_ViewAnim.AnimElement { type = "ColorTo", target = title, animParams = new[] { new AY_ViewAnim.AnimParam { name = "r", value = "0" }, new AY_ViewAnim.AnimParam { name = "time", value = "1" } } };
            var enter = new AY_ViewAnim.TimelineEntity { name = "enter", duration = 1f, keyPoints = new[] { new AY_ViewAnim.AnimKeyPoint { animElements = new[] { colorTo } } } };
            // The timeline array is written into the private m_Timelines field so Play can find
            // "enter" by name.
            typeof(AY_ViewAnim).GetField("m_Timelines", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(anim, new[] { enter });

            anim.Play("enter");
            // Right after Play the red channel is still 1, because the colour changes only as time
            // passes.
            Assert.Equal(1f, image.color.r);
            PlayerLoop.Seconds(0.5f);
            // Halfway through, red lies strictly between its start and end values.
            Assert.InRange(image.color.r, 0.1f, 0.9f);
            PlayerLoop.Seconds(1f);
            Assert.Equal(0f, image.color.r);
        }

        [Fact]
        public void AMissingPrefabThrows()
        {
            AY_ViewManager manager = Scene.BuildViewRoot(Screen);

            // ThrowsAny accepts any exception type; the message has to name the full resource path
            // that was tried.
            Exception e = Assert.ThrowsAny<Exception>(() => manager.PopupDialog("NoSuchDialog"));
            Assert.Contains("Prefabs/Dialogs/NoSuchDialog", e.Message);
        }

        [Fact]
        public void PopupToLayerRaisesAnObjectAndBackToPreLayerRestoresIt()
        {
            AY_ViewManager manager = Scene.BuildViewRoot(Screen);
            Transform raised = new GameObject("Mark").transform;
            raised.SetParent(manager.GetCurrScreen().transform);
            Transform layered = manager.GetLayer("dialog").transform;

            // The true flag gives the raised object its own Canvas and a GraphicRaycaster; the
            // layer object already had a canvas, so only its sorting order is asserted.
            manager.PopupToLayer(raised, Layers.DlgTutorial, true, (int)LayerLevel.EggActBtn);
            manager.PopupToLayer(layered, Layers.Message, false, 0);
            Assert.Equal(401, raised.GetComponent<Canvas>().sortingOrder);
            Assert.NotNull(raised.GetComponent<GraphicRaycaster>());
            Assert.Equal(1100, layered.GetComponent<Canvas>().sortingOrder);

            // BackToPreLayer removes what PopupToLayer added to the raised object and restores the
            // layer's earlier order; the removal of components is only visible after a frame.
            manager.BackToPreLayer(raised);
            manager.BackToPreLayer(layered);
            PlayerLoop.Frames(1);
            Assert.Null(raised.GetComponent<Canvas>());
            Assert.Null(raised.GetComponent<GraphicRaycaster>());
            Assert.Equal(300, layered.GetComponent<Canvas>().sortingOrder);
        }

        [Fact]
        public void GridViewStacksCommittedItemsAndPassesOnClicksOfInteractableOnes()
        {
            GameObject itemPrefab = new GameObject("PackItem");
            // Each item is 960 by 300, and the prefab is inactive while only its copies in the
            // grid are used.
            itemPrefab.AddComponent<RectTransform>().sizeDelta = new Vector2(960, 300);
            itemPrefab.SetActive(false);
            itemPrefab.AddComponent<PackItemView>().ItemIndex = itemPrefab.AddComponent<Text>();
            GameObject gridObject = new GameObject("GridView");
            gridObject.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 700);
            AY_GridView grid = gridObject.AddComponent<AY_GridView>();
            grid.Init();
            // With top padding 100, item n's top sits at y = -(100 + n * 300); for n = 2 that
            // gives -700.
            grid.padding.top = 100;
            grid.padding.bottom = 50;
            var clicked = new List<string>();
            grid.onItemPointerClick.AddListener(item => clicked.Add(item.caption));

            for (int i = 0; i < 4; i++)
            {
                // Items are captioned "0" to "3", and item 1 is added as not interactable because
                // the flag is i != 1.
                grid.AddItem("" + i, null, itemPrefab, i != 1, null);
            }
            RectTransform content = (RectTransform)gridObject.transform.GetChild(0);
            RectTransform third = (RectTransform)content.Find("PackItem_2");
            Assert.Equal("2", third.GetComponent<PackItemView>().ItemIndex.text);
            Assert.Equal(-(100 + 2 * 300), third.anchoredPosition.y);

            grid.ScrollTo(1, false);
            // Scrolling to item 1 moves the content up to y = 300.
            Assert.Equal(300, content.anchoredPosition.y);
            grid.ScrollTo(3, false);
            // No further than the content's end: 100 + 4 * 300 + 50 - 700.
            Assert.Equal(650, content.anchoredPosition.y);

            // The click on item 1 is dropped because that item is not interactable, so only
            // caption "2" reaches the listener.
            Click(content.Find("PackItem_1").gameObject);
            Click(third.gameObject);
            Assert.Equal(new[] { "2" }, clicked);
        }

        [Fact]
        public void ExpressionsFollowArithmeticPrecedence()
        {
            var parser = new ExpressionParser();

            // Multiplication and the parentheses bind first: 1080/2 - (3+1)*2 = 540 - 8 = 532.
            Assert.Equal(532, parser.EvaluateExpression("1080/2-(3+1)*2").Value);
            // Surrounding spaces are ignored, and the unary minus applies to the whole
            // parenthesised sum: -(4.5).
            Assert.Equal(-4.5, parser.EvaluateExpression(" -(1.5 + 3) ").Value);
            // Exponent notation is read as a number, and the comparison uses ten decimal places.
            Assert.Equal(0.00002, parser.EvaluateExpression("2E-05").Value, 10);
            // An unclosed parenthesis and an unknown name both raise FormatException instead of
            // yielding a value.
            Assert.Throws<FormatException>(() => parser.EvaluateExpression("(1+2"));
            Assert.Throws<FormatException>(() => parser.EvaluateExpression("sl*2"));
        }

        [Fact]
        public void MusicFadesInAndTheMuteSwitchesAreHonoured()
        {
            AudioHelper.Init();
            // The test reads the music from source 0 and long sounds from source 2 of the
            // AudioHelper object.
            AudioSource[] sources = GameObject.Find("AudioHelper").GetComponents<AudioSource>();
            AudioSource music = sources[0];
            AudioSource longSound = sources[2];

            AudioHelper.PlayMusicFadein("MusicGame/2", string.Empty, true, 0.7f);
            // The fade-in starts the music at volume 0.
            Assert.Equal(0f, music.volume);
            PlayerLoop.Seconds(0.35f);
            // At 0.35 s the volume lies in the middle range; by 0.85 s it has reached 1 and the
            // music is playing.
            Assert.InRange(music.volume, 0.4f, 0.6f);
            PlayerLoop.Seconds(0.5f);
            Assert.Equal(1f, music.volume);
            Assert.True(music.isPlaying);

            // The mute switches are static, so finally turns them off again even when an assertion
            // fails, and later tests start unmuted.
            try
            {
                AudioHelper.musicMute = true;
                AudioHelper.soundMute = true;
                AudioHelper.PlayLongSound("SlotMachine/1");
                // Muting the music sets mute on the playing source, and muting sounds stops the
                // long sound from loading any clip.
                Assert.True(music.mute);
                Assert.Null(longSound.clip);

                AudioHelper.soundMute = false;
                AudioHelper.PlayLongSound("SlotMachine/1");
                // Once sounds are unmuted, the clip loaded for "SlotMachine/1" is named "1".
                Assert.Equal("1", longSound.clip.name);
            }
            finally
            {
                AudioHelper.musicMute = false;
                AudioHelper.soundMute = false;
            }
            // Clearing musicMute unmutes the music source again.
            Assert.False(music.mute);
        }
    }
}
