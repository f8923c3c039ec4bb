namespace RalbeVex.Public
{
	/// <summary>
	/// How a purchase was made, as reported to the purchase analytics.
	/// </summary>
	public enum IAPMethod
	{
		App,
	}
}
