/*
 * A serializable event made of a GameEventType plus two integers whose meaning depends on the
 * type, as the tooltips list.
 */
using UnityEngine;

[System.Serializable]
public struct GameEvent
{
	public GameEventType type;
	[Tooltip("Character predefinition index or quest ref code")]
	public int par1;
	[Tooltip("Quantity of spawns, faction index or delay")]
	public int par2;

}//end of GameEvent

public enum GameEventType
{
	SpawnAlly = 0,
	SpawnEnemy = 1,
	SpawnEnemyGroup = 2,
	StartSpecialQuest = 3,
	Other = 4,
	CompleteSpecialQuest = 5,
	UnlockSpecialCrewman = 6,
	StartQuestDelayed = 7,
	LoadCutscene = 8
}//end of GameEventType
