using System;

namespace RalbeVex.Public
{
	/// <summary>
	/// Read state of a mail; the values are saved with the mail, so the order must stay.
	/// </summary>
	[Serializable]
	public enum MailStatus
	{
		Unread,
		Readed,
	}
}
