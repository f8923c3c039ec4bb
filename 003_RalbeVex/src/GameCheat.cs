using RalbeVex;
using RalbeVex.Public;
using SelbeRix.Facebook;
using System;
using System.Collections.Generic;
using System.Linq;
#if UNITY_EDITOR
using UnityEngine;
#endif
using UnityEngine.UI;

//GM与调试开发指令
//GM 指令命名使用小写，参数使用“，”分隔
public class GameCheat {
    public static void ExecuteCheatCode(string code, bool showAlert = true) {
        if (AY_Backdoor.DealCommand(code)) return;
        code = code.ToLower();
        bool result = true;

        //cheatplay 开启欺骗模式
        //nocheatplay 关闭欺骗模式

        if (code.StartsWith("gotolevel,")) {
            string[] param = code.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            int level;
            if (param.Length >= 2 && int.TryParse(param[1], out level)) {
                PlayerArchiveDataMngr.Instance.TopLevel = level;
            }
        }
        if (code.StartsWith("add,")) {
            result = true;
            string[] param = code.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (param.Length >= 3) {
                int count;
                if (param[1] == "m" && int.TryParse(param[2], out count)) {
                    BattleScreen bs = SYVORIX.UIFrame.AY_ViewManager.main.GetCurrScreen() as BattleScreen;
                    if (bs != null) {
                        bs.player.AddMagicEnergy(count * PersistentConfigData.MagicFullEnergy, DataChangeType.eByBackDoor);
                        bs.SetButtonState(bs.golden, ButtonState.enabled);
                    }
                }
                if (param[1] == "u" && int.TryParse(param[2], out count)) {
                    BattleScreen bs = SYVORIX.UIFrame.AY_ViewManager.main.GetCurrScreen() as BattleScreen;
                    if (bs != null) {
                        bs.player.AddUniversalEnergy(count * PersistentConfigData.UniversalFullEnergy, DataChangeType.eByBackDoor);
                        bs.SetButtonState(bs.universal, ButtonState.enabled);
                    }
                }
                if (param[1] == "s" && int.TryParse(param[2], out count)) {
                    BattleScreen bs = SYVORIX.UIFrame.AY_ViewManager.main.GetCurrScreen() as BattleScreen;
                    if (bs != null) {
                        bs.player.AddShuffleEnergy(count * PersistentConfigData.ShuffleFullEnergy, DataChangeType.eByBackDoor);
                        bs.SetButtonState(bs.shuffle, ButtonState.enabled);
                    }
                }

                if (param[1] == "b" && int.TryParse(param[2], out count)) {
                    BattleScreen bs = SYVORIX.UIFrame.AY_ViewManager.main.GetCurrScreen() as BattleScreen;
                    if (bs != null) {
                        bs.player.AddBombEnergy(count * PersistentConfigData.BombFullEnergy, DataChangeType.eByBackDoor);
                        bs.SetButtonState(bs.cherryBomb, ButtonState.enabled);
                    }
                }

                //增加步数
                if (param[1] == "mv" && int.TryParse(param[2], out count)) {
                    BattleScreen bs = SYVORIX.UIFrame.AY_ViewManager.main.GetCurrScreen() as BattleScreen;
                    if (bs != null) {
                        bs.player.leftSteps += count;
                        if (bs.player.leftSteps <= 0) {
                            bs.player.leftSteps = 1;
                        }
                    }
                }
                //增加所有道具
                if (param[1] == "ap" && int.TryParse(param[2], out count)) {
                    BattleScreen bs = SYVORIX.UIFrame.AY_ViewManager.main.GetCurrScreen() as BattleScreen;
                    if (bs != null) {
                        bs.player.AddBombEnergy(count * PersistentConfigData.BombFullEnergy, DataChangeType.eByBackDoor);
                        bs.SetButtonState(bs.cherryBomb, ButtonState.enabled);
                        bs.player.AddShuffleEnergy(count * PersistentConfigData.ShuffleFullEnergy, DataChangeType.eByBackDoor);
                        bs.SetButtonState(bs.shuffle, ButtonState.enabled);
                        bs.player.AddUniversalEnergy(count * PersistentConfigData.UniversalFullEnergy, DataChangeType.eByBackDoor);
                        bs.SetButtonState(bs.universal, ButtonState.enabled);
                        bs.player.AddMagicEnergy(count * PersistentConfigData.MagicFullEnergy, DataChangeType.eByBackDoor);
                        bs.SetButtonState(bs.golden, ButtonState.enabled);
                    }
                }
                if (param[1] == "c" && int.TryParse(param[2], out count)) {
                    GoodsManager.IncreaseCoin(count, 3, true);
                }
            }
        }
        if (code == "cheatplay") {
            BattleScreen.SetCheatMode(true);
            BattleScreen bs = SYVORIX.UIFrame.AY_ViewManager.main.GetCurrScreen() as BattleScreen;
            if (bs != null) {
                bs.OnCheatChange();
            }
        }
        if (code == "adstime") {
            AY_Utils.OpenAlertDialog("几秒后显示广告", AdsManager.AdsLeftIntersttWaitTime().ToString());
        }
        if (code == "adsnow") {
            AdsManager.AllowIntersttAdsNow();
        }
        if (code == "videotime") {
            AY_Utils.OpenAlertDialog("几秒后显示广告", AdsManager.RewardVideoNextTime().ToString());
        }
        if (code == "videonow") {
            AdsManager.AllowWatchVideoNow();
        }
        if (code == "nocheatplay") {
            BattleScreen.SetCheatMode(false);
            BattleScreen bs = SYVORIX.UIFrame.AY_ViewManager.main.GetCurrScreen() as BattleScreen;
            if (bs != null) {
                bs.OnCheatChange();
            }
        }
        if (code == "hzadtest") {
            // Heyzap integration testing
            Heyzap.HeyzapAds.ShowMediationTestSuite();
        }


        //减少体力
        if (code.StartsWith("reducehp,")) {
            int count;
            result = int.TryParse(code.Replace("reducehp,", string.Empty), out count);
            count = count >= HPMgr.GetItemHeartCount() ? HPMgr.GetItemHeartCount() : count;
            HPMgr.ConsumeHP(count);
        }
        //恢复血量
        if (code.StartsWith("testhp")) {
            HPMgr.isTestMode = true;
            HPMgr.IncreaseItem(GameConst.ITEM_PROP_HEART, 5, 3);
            result = true;
        }
        //排序
        if (code.StartsWith("order")) {
            code = code.Replace("order,", string.Empty);
            string[] contents = code.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<int, float> intResult = new Dictionary<int, float>();
            for (int i = 0; i < contents.Length; i++) {
                float value;
                if (float.TryParse(contents[i], out value))
                    intResult.Add(i, value);
            }
            var sortResult = intResult.OrderBy(p => p.Value).ThenByDescending(p => p.Key);
            var it = sortResult.GetEnumerator();
            string result1 = string.Empty;
            while (it.MoveNext()) {
                result1 += "(" + it.Current.Key.ToString() + "," + it.Current.Value.ToString() + "),";
            }
            AY_Utils.OpenAlertDialog("result", result1);
        }
        //查找与第一个值相同的项
        if (code.StartsWith("sql")) {
            code = code.Replace("sql,", string.Empty);
            string[] contents = code.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<int, float> dic = new Dictionary<int, float>();
            for (int i = 0; i < contents.Length; i++) {
                float value;
                float.TryParse(contents[i], out value);
                dic.Add(i, value);
            }
            var result1 = dic.Where(c => c.Value == dic[0]);
            var it1 = result1.GetEnumerator();
            string resultText = string.Empty;
            while (it1.MoveNext()) {
                resultText += "(" + it1.Current.Key.ToString() + "," + it1.Current.Value.ToString() + "),";
            }
            AY_Utils.OpenAlertDialog("result", resultText);
        }
        switch (code) {
            case "rich":
                if (!AY_Backdoor.DealCommand("rich")) {
                    GoodsManager.IncreaseCoin(9999, 5, true);
                    result = true;
                }
                break;
            case "poor":
                AY_ItemMgr.ConsumeItem(GameConst.ITEM_PROP_COIN, AY_ItemMgr.GetItemCount(GameConst.ITEM_PROP_COIN));
                result = true;
                break;
            case "buyfree":
                AY_IAPMgr.isTestMode = true;
                result = true;
                break;
            case "unlockall":
                PlayerArchiveDataMngr.Instance.TopLevel = LevelsDataMngr.Instance.levelsDic.Count;
                result = true;
                break;
        }
        if(code == "showdiff")
        {
            BattleScreen bs = SYVORIX.UIFrame.AY_ViewManager.main.GetCurrScreen() as BattleScreen;
            if(bs != null)
            {
                AY_Utils.OpenAlertDialog("关卡难度信息:", bs.GetDifficultyInfo());
            }
            else
            {
                AY_Utils.OpenAlertDialog("此命令只在游戏界面有效:", string.Empty);
            }
            result = bs != null;
        }
        if (code == "resetfb") {
            result = ResetFbData();
        }
        if (code == "freegate")
        {
            HomeScreen.showFreeGate = !HomeScreen.showFreeGate;
            HomeScreen hs = SYVORIX.UIFrame.AY_ViewManager.main.GetCurrScreen() as HomeScreen;
            if (hs != null)
            {
                hs.SetFreeGateState();
            }
        }
        if (!result) {
            AY_Utils.OpenAlertDialog("Backdoor", code + " failed.", "Not OK");
        }
        else if (result && showAlert) {
            AY_Utils.OpenAlertDialog("Backdoor", code + " success.");
        }
    }

    private static bool ResetFbData() {
        if (!string.IsNullOrEmpty(FacebookUtils.GetUserId())) {
            FBHelper.PostCheatRecoderToRemote("cheat");
            return true;
        }
        return false;
    }

    private static bool SetFBMode(string code) {
        if (code.Length <= 6) return false;
        string head = code.Substring(0, 6);
        if (head != "setfbm") {
            return false;
        }
        string bodyCode = code.Substring(6);
        if (!string.IsNullOrEmpty(bodyCode)) {
            return true;
        }
        return false;
    }
    //--------------------------------------------------------------
    public static bool showAnswers = true;
}
