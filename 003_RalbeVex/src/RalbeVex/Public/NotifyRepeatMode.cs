namespace RalbeVex.Public
{
	/// <summary>
	/// How a local notification repeats after it first fires.
	/// </summary>
	public enum NotifyRepeatMode
	{
		None,
		Daily,
		Monthly,
	}
}
