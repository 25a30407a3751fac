/*
 * Holds the choices for a new game as serializable fields with their defaults. A new setup starts
 * with crewMemberID -1 and an empty startingPerks list.
 */
using System.Collections.Generic;

//What the new game panel chose; GameData.NewGame/CreateDefaultChar copy it into GameDataInfo.
[System.Serializable]
public class NewGameSetup
{
	public string charName = "Character";
	public int gameMode;
	public int difficulty;
	public bool permadeath;
	public float bumpDamage = 0.4f;
	public bool levelUnlocks = true;
	public bool perkUnlocks = true;
	public int startQuestCode = 100;
	public int galaxySize = 15;
	public float startingCredits;
	public List<Perk> startingPerks = new List<Perk>();
	public int shipID;
	public int crewMemberID = -1;
	public int aimMode;
	public int steerMode;
}
