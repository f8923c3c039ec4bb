/*
 * Plain data for one catalogue goods entry, filled from Data/goods by AY_ItemMgr.
 */
namespace RalbeVex.Public
{
    public class Goods
    {
        public string goodsId;
        public int isIAP;
        public string sourceItem;
        public string destItem;
        public int sourceCount;
        public int destCount;
        public int dayPeriod;
    }
}
