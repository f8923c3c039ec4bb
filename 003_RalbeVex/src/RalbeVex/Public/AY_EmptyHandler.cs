namespace RalbeVex.Public
{
	/// <summary>
	/// A listener of AY_EventDispatcher that takes no argument.
	/// </summary>
	public delegate void AY_EmptyHandler();
}
