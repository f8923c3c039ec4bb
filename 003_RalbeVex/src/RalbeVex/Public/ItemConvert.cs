namespace RalbeVex.Public
{
	/// <summary>
	/// One purchase with coins: coinCount coins buy item.
	/// </summary>
	public class ItemConvert
	{
		public int coinCount;
		public ItemInfo item;
	}
}
