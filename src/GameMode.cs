//Values of GameDataInfo.gameMode. 0 is the normal galaxy game.
public enum GameMode
{
	/// <summary>
	/// Stored as an int; 0 has no named member here.
	/// </summary>
	Tournament = 1, Story = 2
}
