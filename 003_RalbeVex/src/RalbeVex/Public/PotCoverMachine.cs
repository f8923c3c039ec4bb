using UnityEngine;

namespace RalbeVex.Public
{
	/// <summary>
	/// A pot cover over a tile: it keeps the tile covered until the first hit lifts it off.
	/// </summary>
	public class PotCoverMachine : MachineCoverage
	{
		public override void CheckValidByTag(string tag)
		{
			base.CheckValidByTag(tag);
			IsValid = true;
		}

		public override void OnTriggered()
		{
			base.OnTriggered();
			if (!IsValid)
			{
				return;
			}
			IsValid = false;
			gameObject.SetActive(false);
		}
	}
}
