namespace RalbeVex.Public
{
	/// <summary>
	/// One dispatched event: its type and the data the sender attached (null when none).
	/// </summary>
	public class AY_Event
	{
		public object type;
		public object data;

		public AY_Event(object type, object data)
		{
			this.type = type;
			this.data = data;
		}
	}
}
