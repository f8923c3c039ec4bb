namespace RalbeVex.Public
{
	/// <summary>
	/// How a view places the banner ad; set per view in the inspector.
	/// </summary>
	public enum ADBannerMode
	{
	}
}
