namespace RalbeVex.Public
{
	/// <summary>
	/// The framework's own debug commands, tried before the game's cheat codes. The framework has
	/// none of its own, so every code is left to the game.
	/// </summary>
	public static class AY_Backdoor
	{
		public static bool DealCommand(string code)
		{
			return false;
		}
	}
}
