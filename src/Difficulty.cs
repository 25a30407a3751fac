//Values of GameDataInfo.difficulty: -1 relaxed, 0 normal, 1 hardcore.
public static class Difficulty
{
	/// <summary>
	/// Only hardcore has a named constant; relaxed and normal are compared as raw -1 and 0.
	/// </summary>
	public const int Hard = 1;
}
