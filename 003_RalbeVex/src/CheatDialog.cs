/*
 * Takes a typed cheat code and runs it through GameCheat when cheats are unlocked. Cheats start
 * unlocked in debug builds. Otherwise, entering the code stored under appparams/bdcode unlocks
 * them, and that same entry is then executed as a cheat too. The unlocked state is static, so it
 * lasts across dialog instances.
 */
using System;
using System.Text;
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

public class CheatDialog : AY_DialogView
{
    public InputField CheatInputField;
    private static bool alreadyReadDebug = false;
    private static bool cheatUnlocked = false;

    public CheatDialog()
    {
    }

    private void OnBtnCheatClick()
    {
        CheatInput();
    }

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        if (!alreadyReadDebug)
        {
            cheatUnlocked = (SelbeRix.Utils.BuildSettings.IsDebug || cheatUnlocked);
        }
    }

    public static bool CheatUnlocked
    {
        get { return cheatUnlocked; }
        set { cheatUnlocked = value; }
    }

    private void CheatInput()
    {
        var cheatCode = CheatInputField.text;
        // The input field is cleared before the code is checked, whether or not it matches.
        CheatInputField.text = string.Empty;
        if (!cheatUnlocked && !string.IsNullOrEmpty(cheatCode) &&
            cheatCode.Equals(AY_Data.GetString("appparams", "bdcode", string.Empty)))
        {
            cheatUnlocked = true;
        }
        if (cheatUnlocked && !string.IsNullOrEmpty(cheatCode))
        {
            GameCheat.ExecuteCheatCode(cheatCode, true);
        }
    }
}
