namespace RalbeVex.Public
{
	/// <summary>
	/// A listener of AY_EventDispatcher that takes the dispatched event.
	/// </summary>
	public delegate void AY_EventHandler(AY_Event e);
}
