using System;
using UnityEngine;

/// <summary>
/// Serializable marks the struct so Unity serialization can include its public fields.
/// </summary>
[System.Serializable]
public struct SaveFileInfo
{

	//lets the game know which mode was used last
	public int gameMode;
	public int difficulty;

	public bool permadeath;
	public int arenaWave;


	//char name
	public string charName;
	public int level;
	public float credits;

	public int shipModelID;

	public float version;
	public float timePlayed;

	public int recentSaveType;

	public DateTime lastSaveDateTime;
}
