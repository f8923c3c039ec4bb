/*
 * Lists the parameter keys that analytics events may carry. GTAService writes each key by its
 * member name, so renaming a member changes the logged name; some members differ only in case,
 * such as LEVEL and level.
 */
namespace SelbeRix.Common
{
    /// <summary>
    /// Names of the parameters an analytics event carries.
    /// </summary>
    public enum ParamKey
    {
        ARCHIVE_INFO,
        BOOSTER,
        COIN_COUNT,
        ECompleted,
        EFrom,
        EItemCount,
        EItemType,
        EXTRA_INFO,
        Function_Name,
        Item_Num,
        Item_Type,
        Item_total,
        LEFT_BOMB,
        LEVEL,
        LEVEL_INFO,
        LIFE,
        Param_1,
        Param_2,
        Param_3,
        Param_4,
        Quantikumber,
        REBORN_TIME,
        SCENE_ID,
        item_id,
        item_num,
        level,
        level_id,
        param1,
        param2,
        type,
        use_times
    }
}
