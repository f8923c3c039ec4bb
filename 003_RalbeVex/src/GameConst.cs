using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEngine;
#endif
public static class GameConst {
    public const string AppRecorder = "apprecorder";
    public const string EventRecorder = "eventrecorder";
    public const string HintItemID = "hint";

    public const string CATEG_GAME_PARAMS = "gameparams";
    //Sign 功能
    public const string SIGN_DAYS = "SIGN_DAYS";
    public const string LAST_SIGN_DATE = "LastSignDate";

    //Candys
    public const string CANDY_RED = "candy_red";
    public const string CANDY_YELLOW = "candy_yellow";
    public const string CANDY_BLUE = "candy_blue";
    public const string CANDY_GREEN = "candy_green";
    public const string CANDY_PURPLE = "candy_purple";
    public const string CANDY_COFFEE = "candy_coffee";
    public const string CANDY_DONUT = "candy_donut";
    public const string CANDY_COMMON = "candy_common";

    //Candys
    public const string CANDY_RED_GROUP = "candy_red_group";
    public const string CANDY_YELLOW_GROUP = "candy_yellow_group";
    public const string CANDY_BLUE_GROUP = "candy_blue_group";
    public const string CANDY_GREEN_GROUP = "candy_green_group";
    public const string CANDY_PURPLE_GROUP = "candy_purple_group";
    public const string CANDY_COFFEE_GROUP = "candy_coffee_group";
    public const string CANDY_DONUT_GROUP = "candy_donut_group";

    //Ingredient
    public const string INGRE_RED = "ingre_red";
    public const string INGRE_YELLOW = "ingre_yellow";
    public const string INGRE_BLUE = "ingre_blue";
    public const string INGRE_GREEN = "ingre_green";
    public const string INGRE_PURPLE = "ingre_purple";
    public const string INGRE_WHITE = "ingre_white";    

    //Ingredient
    public const string INGRE_RED_GROUP = "ingre_red_group";
    public const string INGRE_YELLOW_GROUP = "ingre_yellow_group";
    public const string INGRE_BLUE_GROUP = "ingre_blue_group";
    public const string INGRE_GREEN_GROUP = "ingre_green_group";
    public const string INGRE_PURPLE_GROUP = "ingre_purple_group";
    public const string INGRE_WHITE_GROUP = "ingre_white_group";
    public const string TASK_CASTLE_01_01 = "task_castle_01_01";
    public const string TASK_CASTLE_01_02 = "task_castle_01_02";
    public const string TASK_CASTLE_01_03 = "task_castle_01_03";
    public const string TASK_CASTLE_01_04 = "task_castle_01_04";
    public const string TASK_CASTLE_01_05 = "task_castle_01_05";
    public const string TASK_CASTLE_01_01_BG = "task_castle_01_01_bg";
    public const string TASK_CASTLE_01_02_BG = "task_castle_01_02_bg";
    public const string TASK_CASTLE_01_03_BG = "task_castle_01_03_bg";
    public const string TASK_CASTLE_01_04_BG = "task_castle_01_04_bg";
    public const string TASK_CASTLE_01_05_BG = "task_castle_01_05_bg";
    //Props
    public const string ITEM_PROP_COIN = "item_coin";
    public const string ITEM_PROP_HEART = "item_heart";
    public const string ITEM_PROP_SHUFFLE = "booster_shuffle";
    public const string ITEM_PROP_MAGIC = "booster_wand";
    public const string ITEM_PROP_BOMB = "booster_bomb";
    public const string ITEM_PROP_UNIVERSAL_LETTER = "booster_power";
    public const string ITEM_PROP_ADD_MOVE = "booster_addmoves";
    public const string ITEM_PROP_UPGRADE_HINT = "item_upgrade_hint";
    public const string ITEM_PROP_ADD_3_MOVE = "item_add_3_move";
    public const string ITEM_BOMB_BY_WATCH = "item_bomb_by_watch";
    //Machines
    public const string MACHN_BUBBLE = "obs_bubble";
    public const string MACHN_DONUT = "obs_donut";
    public const string MACHN_MOVABLE_COVER = "obs_movecover";
    public const string MACHN_SWITCH_BOX = "obs_onoffbox";
    public const string MACHN_CHAIN = "obs_chain";
    public const string MACHN_SIMPLE = "obs_simpleMachine";
    //Virtual Machines
    public const string VIRTUAL_MACHN_BUBBLE = "obs_bubble2";
    //Universal letter spirit
    public const string UNIVERSAL_SPRITE = "unversal_sprite";

    public static ObjectType GetType(string id) {
        if (id.StartsWith("candy_") && !id.EndsWith("_group")) {
            return ObjectType.eCandy;
        }
        if (id.StartsWith("candy_") && id.EndsWith("_group")) {
            return ObjectType.eCandyGroup;
        }
        if (id.StartsWith("ingre_")) {
            return ObjectType.eMaterial;
        }
        if (id.StartsWith("toptaskingre_")) {
            return ObjectType.eMissionFatherMat;
        }
        if (id.StartsWith("booster_")) {
            return ObjectType.eProp;
        }
        if (id.StartsWith("obs_")) {
            return ObjectType.eMachine;
        }
        return ObjectType.eNone;
    }

    public static List<string> GetAllProps() {
        List<string> result = new List<string>();
        result.Add(ITEM_PROP_COIN);
        result.Add(ITEM_PROP_SHUFFLE);
        result.Add(ITEM_PROP_MAGIC);
        result.Add(ITEM_PROP_BOMB);
        result.Add(ITEM_PROP_UNIVERSAL_LETTER);
        result.Add(ITEM_PROP_ADD_MOVE);
        result.Add(ITEM_PROP_HEART);
        result.Add(ITEM_PROP_ADD_3_MOVE);
        result.Add(ITEM_PROP_UPGRADE_HINT);
        
        return result;
    }

    public static List<string> GetAllVirtualMachine() {
        List<string> result = new List<string>();
        result.Add(VIRTUAL_MACHN_BUBBLE);
        return result;
    }

    public static List<string> GetAllMats() {
        List<string> result = new List<string>();
        result.Add(INGRE_RED);
        result.Add(INGRE_YELLOW);
        result.Add(INGRE_BLUE);
        result.Add(INGRE_GREEN);
        result.Add(INGRE_PURPLE);
        result.Add(INGRE_WHITE);
        return result;
    }
    public static List<string> GetAllMachns() {
        List<string> result = new List<string>();
        result.Add(MACHN_BUBBLE);
        result.Add(MACHN_DONUT);
        result.Add(MACHN_MOVABLE_COVER);
        result.Add(MACHN_SWITCH_BOX);
        result.Add(MACHN_CHAIN);
        result.Add(MACHN_SIMPLE);
        return result;
    }
    public static List<string> GetAllCandys() {
        List<string> result = new List<string>();
        result.Add(CANDY_RED);
        result.Add(CANDY_YELLOW);
        result.Add(CANDY_BLUE);
        result.Add(CANDY_GREEN);
        result.Add(CANDY_COFFEE);
        result.Add(CANDY_PURPLE);
        result.Add(CANDY_DONUT);
        return result;
    }

    public static List<string> GetAllCollectionGroups() {
        List<string> result = new List<string>();
        result.Add(CANDY_RED_GROUP);
        result.Add(CANDY_YELLOW_GROUP);
        result.Add(CANDY_BLUE_GROUP);
        result.Add(CANDY_GREEN_GROUP);
        result.Add(CANDY_COFFEE_GROUP);
        result.Add(CANDY_PURPLE_GROUP);
        result.Add(CANDY_DONUT_GROUP);

        result.Add(INGRE_RED_GROUP);
        result.Add(INGRE_YELLOW_GROUP);
        result.Add(INGRE_BLUE_GROUP);
        result.Add(INGRE_GREEN_GROUP);
        result.Add(INGRE_PURPLE_GROUP);
        result.Add(INGRE_WHITE_GROUP);
        return result;
    }

    public static List<string> GetAllMissionFatherCollections() {
        List<string> result = new List<string>();
        result.Add(TASK_CASTLE_01_01);
        result.Add(TASK_CASTLE_01_02);
        result.Add(TASK_CASTLE_01_03);
        result.Add(TASK_CASTLE_01_04);
        result.Add(TASK_CASTLE_01_05);
        return result;
    }

    public static List<string> GetAllMissionFatherCollectionsBg() {
        List<string> result = new List<string>();
        result.Add(TASK_CASTLE_01_01_BG);
        result.Add(TASK_CASTLE_01_02_BG);
        result.Add(TASK_CASTLE_01_03_BG);
        result.Add(TASK_CASTLE_01_04_BG);
        result.Add(TASK_CASTLE_01_05_BG);
        return result;
    }
}
