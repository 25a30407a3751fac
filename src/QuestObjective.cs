/*
 * One serializable objective of a quest: a type, four plain int parameters and two flags,
 * condition and completed. QuestObjectiveType lists its kinds with explicit codes from 0 to 21.
 */
using UnityEngine;

[System.Serializable]
public struct QuestObjective
{
	public QuestObjectiveType type;
	public int par1;
	public int par2;
	public int par3;
	public int par4;
	public bool condition;
	public bool completed;

}//end of QuestObjective

/// <summary>
/// Each member has an explicit code, so reordering members leaves the stored numbers unchanged.
/// </summary>
public enum QuestObjectiveType
{
	GoToCoordenates = 0,
	GoToSector = 1,
	GoToStation = 2,
	ObtainItem = 3,
	ReachLevel = 4,
	Clear_Eliminate = 5,
	ReachReputation = 6,
	ScrapItemToImproveTechLevel = 7,
	NoObjective = 8,
	PilotSpaceship = 9,
	VisitSectors = 10,
	DefeatNPC = 11,
	LevelXTimes = 12,
	TextOnly = 13,
	LoadPackage = 14,
	ScavengeDebrisField = 15,
	CraftAnItem = 16,
	UpgradeAnItem = 17,
	EquipAnItem = 18,
	Special = 19,
	ReachKnowledge = 20,
	Generate = 21
}//end of QuestObjectiveType
