using System.Collections.Generic;

/// <summary>
/// One level chest or star chest: what opens it and the items it gives. recheadLevel is the level
/// to reach for a level chest, and the total star count to reach for a star chest.
/// </summary>
public class LevelChestInfo
{
    public int recheadLevel;
    public List<ItemInfo> itemInfoList;

    public LevelChestInfo(int recheadLevel, List<ItemInfo> itemInfoList)
    {
        this.recheadLevel = recheadLevel;
        this.itemInfoList = itemInfoList;
    }
}
