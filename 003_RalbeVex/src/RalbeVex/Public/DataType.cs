namespace RalbeVex.Public
{
	/// <summary>
	/// Where a data category of AY_Data lives: Persistent ones are saved under the app's data
	/// folder and read back on the next start; Resource ones are read from a Resources TextAsset and
	/// never saved.
	/// </summary>
	public enum DataType
	{
		Persistent,
		Resource,
	}
}
