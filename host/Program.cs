using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SYVORIX;
using SYVORIX.UIFrame;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RalbeVex.Host
{
    /// <summary>
    /// The game's start: builds the scene, runs frames, and plays the player's part from commands
    /// on standard input, one a line: tap NAME, type NAME TEXT, down NAME, enter NAME, up, back,
    /// wait S, show, pause, resume, quit.
    /// </summary>
    public static class Program
    {
        const int FramesAfterCommand = 5;

        static readonly List<ToBeWipedBtnBehaviour> swipe = new List<ToBeWipedBtnBehaviour>();

        public static void Main()
        {
            Scene.Build();
            PlayerLoop.Seconds(3f);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                string arg = words.Length > 1 ? words[1].Trim() : "";
                Console.WriteLine("> " + line.Trim());
                if (words[0] == "quit")
                {
                    PlayerLoop.ApplicationPause(true);
                    PlayerLoop.ApplicationQuit();
                    return;
                }
                Console.WriteLine(Run(words[0], arg));
                PlayerLoop.Frames(FramesAfterCommand);
                // As the phone does when the game calls Application.Quit: the app is paused and
                // closed, and the program ends.
                if (Application.quitRequested)
                {
                    Console.WriteLine("the game quit");
                    PlayerLoop.ApplicationPause(true);
                    PlayerLoop.ApplicationQuit();
                    return;
                }
            }
        }

        public static string Run(string command, string arg)
        {
            switch (command)
            {
                case "tap":
                    return Tap(arg);
                case "down":
                case "enter":
                    return Press(command == "down", arg);
                case "up":
                    return Release();
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    PlayerLoop.Frames(1);
                    return "ok";
                case "wait":
                    float seconds;
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        return "wait takes seconds";
                    }
                    PlayerLoop.Seconds(seconds);
                    return "ok";
                case "show":
                    return Show();
                case "pause":
                    // As when the player presses the phone's home key: focus goes, then the app pauses.
                    PlayerLoop.ApplicationFocus(false);
                    PlayerLoop.ApplicationPause(true);
                    return "paused";
                case "resume":
                    PlayerLoop.ApplicationPause(false);
                    PlayerLoop.ApplicationFocus(true);
                    return "resumed";
                case "type":
                    return Type(arg);
                default:
                    return "commands: tap NAME, type NAME TEXT, down NAME, enter NAME, up, back, wait S, show, pause, resume, quit";
            }
        }

        static AY_View[] OpenViews()
        {
            AY_ViewManager manager = AY_ViewManager.main;
            List<AY_View> views = new List<AY_View>(manager.GetCurrViews());
            for (int i = 0; i < manager.GetHudCount(); i++)
            {
                views.Add(manager.GetHud(i));
            }
            return views.Where(v => v != null).ToArray();
        }

        /// <summary>The active objects named name in the open views, the top dialog's first.</summary>
        static GameObject FindActive(string name)
        {
            foreach (AY_View view in OpenViews().Reverse())
            {
                foreach (Transform t in view.GetComponentsInChildren<Transform>())
                {
                    if (t.name == name && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        static void Click(GameObject target)
        {
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// Clicks NAME; where the top view's blank prefab lacks it, a button of that name on the
        /// view is pressed, and the view routes it as its own buttons, unless the view holds an
        /// object routed to the same handler that is hidden or takes no input. A tutorial shown in the view
        /// whose blank prefab lacks its own button takes the press first, where it has the handler
        /// the view's naming rule gives (btn_Continue: OnBtnContinueClick), as its button was wired.
        /// </summary>
        static string Tap(string name)
        {
            GameObject target = FindActive(name);
            if (target != null && target.GetComponent<IPointerClickHandler>() == null && target.GetComponent<IPointerDownHandler>() != null)
            {
                // What takes a press and its release but no click, such as a rating star, gets both.
                ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
                return "tapped " + name;
            }
            AY_View top = AY_ViewManager.main.GetCurrScreenOrDialog();
            if (target == null && top != null)
            {
                // The view holds the object, or one that its naming rule routes to the same handler
                // (btnWatch and btn_Watch): the tap follows that object, and where the view does not
                // show it, nothing can be pressed there.
                string tail = ButtonTail(name);
                Transform held = top.GetComponentsInChildren<Transform>(true)
                    .Where(t => ButtonTail(t.name) == tail)
                    .OrderBy(t => !t.gameObject.activeInHierarchy).FirstOrDefault();
                if (held != null && !held.gameObject.activeInHierarchy)
                {
                    return name + " is not shown";
                }
                target = held == null ? null : held.gameObject;
            }
            GameObject stand = null;
            if (target == null || target.GetComponent<IPointerClickHandler>() == null)
            {
                AY_View view = AY_ViewManager.main.GetCurrScreenOrDialog();
                if (view == null)
                {
                    return "no open view";
                }
                stand = new GameObject(name);
                stand.AddComponent<RectTransform>().SetParent(view.transform, false);
                string handler = "OnBtn" + ButtonTail(name) + "Click";
                BaseTutorialDialog tutorial = view.GetComponentsInChildren<BaseTutorialDialog>()
                    .LastOrDefault(t => t.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
                if (tutorial != null)
                {
                    stand.AddComponent<AY_Button>().onClick.AddListener(b => tutorial.SendMessage(handler));
                }
                else
                {
                    stand.AddComponent<AY_Button>().onClick.AddListener(b => view.SendMessage("OnActionBtnClick", b));
                }
                target = stand;
            }
            AY_Button[] buttons = target.GetComponents<AY_Button>();
            bool refused = buttons.Length > 0 && !buttons[0].Interactable;
            if (!refused)
            {
                Click(target);
            }
            if (stand != null)
            {
                UnityEngine.Object.Destroy(stand);
            }
            return refused ? name + " takes no input now" : "tapped " + name;
        }

        /// <summary>Types TEXT into the active input field NAME, as the phone's keyboard does.</summary>
        static string Type(string arg)
        {
            string[] words = arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            GameObject target = words.Length > 0 ? FindActive(words[0]) : null;
            InputField field = target == null ? null : target.GetComponent<InputField>();
            if (field == null)
            {
                return "no input field " + arg;
            }
            field.text = words.Length > 1 ? words[1] : "";
            return "typed " + field.text;
        }

        /// <summary>The part of a button's name that AY_UIView puts in its handler's name: btn_continue gives Continue.</summary>
        static string ButtonTail(string name)
        {
            string n = name;
            if (n.Length >= 4 && n.Substring(0, 4).ToLower() == "btn_")
            {
                n = n.Substring(4);
            }
            else if (n.Length >= 3 && n.Substring(0, 3).ToLower() == "btn")
            {
                n = n.Substring(3);
            }
            n = n.Replace("btn", string.Empty).Replace("Btn", string.Empty);
            return n.Length > 0 ? n.Substring(0, 1).ToUpper() + n.Substring(1) : n;
        }

        static ToBeWipedBtnBehaviour Letter(string name)
        {
            BattleScreen battle = BattleScreen.instance;
            if (battle == null || battle.cellLayout == null)
            {
                return null;
            }
            return battle.cellLayout.GetComponentsInChildren<ToBeWipedBtnBehaviour>()
                .Where(c => c.letter != null && (c.position == name || string.Equals(c.letter.text, name, StringComparison.OrdinalIgnoreCase)))
                .OrderBy(c => swipe.Contains(c))
                .FirstOrDefault();
        }

        /// <summary>Puts the finger down on a letter, or moves it onto the next one.</summary>
        static string Press(bool down, string name)
        {
            ToBeWipedBtnBehaviour cell = Letter(name);
            if (cell == null)
            {
                return "no letter " + name;
            }
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            Input.SetMousePosition(cell.transform.position);
            if (down)
            {
                swipe.Clear();
                Input.SetMouseButton(0, true);
                ExecuteEvents.Execute(cell.gameObject, pointer, ExecuteEvents.pointerDownHandler);
            }
            else
            {
                if (swipe.Count > 0)
                {
                    ExecuteEvents.Execute(swipe[swipe.Count - 1].gameObject, pointer, ExecuteEvents.pointerExitHandler);
                }
                ExecuteEvents.Execute(cell.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
            }
            swipe.Add(cell);
            return (down ? "down " : "enter ") + cell.letter.text + " at " + cell.position;
        }

        static string Release()
        {
            if (swipe.Count > 0)
            {
                ExecuteEvents.Execute(swipe[0].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            }
            else
            {
                Input.SetMouseButton(0, true);
                PlayerLoop.Frames(1);
            }
            Input.SetMouseButton(0, false);
            PlayerLoop.Frames(1);
            swipe.Clear();
            return "up";
        }

        /// <summary>
        /// The open views with the tutorials, texts and switches they show; in a level, the board's letters too.
        /// </summary>
        static string Show()
        {
            List<string> lines = new List<string>();
            foreach (AY_View view in OpenViews())
            {
                lines.Add((view is AY_DialogView ? "dialog " : view is AY_HudView ? "hud " : "screen ") + view.viewName);
                foreach (Component c in view.GetComponentsInChildren<Component>())
                {
                    if (c is BaseTutorialDialog)
                    {
                        lines.Add("  tutorial " + c.name);
                    }
                    string text = c is Text ? ((Text)c).text : c is TMP_Text ? ((TMP_Text)c).text : c is AY_Toggle ? (((AY_Toggle)c).isOn ? "on" : "off") : null;
                    if (!string.IsNullOrEmpty(text) && !(c is TMP_Text && c.GetComponentInParent<ToBeWipedBtnBehaviour>() != null))
                    {
                        lines.Add("  " + c.name + ": " + text.Replace("\n", " "));
                    }
                }
            }
            BattleScreen battle = BattleScreen.instance;
            if (battle != null && battle.cellLayout != null)
            {
                IEnumerable<string> cells = battle.cellLayout.GetComponentsInChildren<ToBeWipedBtnBehaviour>()
                    .Where(c => c.letter != null && !string.IsNullOrEmpty(c.letter.text))
                    .Select(c => c.position + "=" + c.letter.text + (c.GetCollection().Length > 0 ? "(" + c.GetCollection() + ")" : ""));
                lines.Add("  board: " + string.Join(" ", cells));
            }
            return string.Join(Environment.NewLine, lines);
        }
    }
}
