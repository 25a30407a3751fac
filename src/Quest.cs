/*
 * Defines a quest as a serializable value type. Definition fields (type, faction, rewards,
 * generated events, int arrays of other quests, UI flags) sit beside per-quest state held in
 * status, par1 and each objective's completed flag. QuestKind has two members and QStatus names
 * status 0.
 */
using UnityEngine;

/// <summary>
/// Quest is a struct, so an element read from an array into a local is a copy, and changes to it
/// must be written back to take effect.
/// </summary>
[System.Serializable]
public struct Quest
{
	public int id;
	[Tooltip("Reference code of the quest definition. 0 == none (not found).")]
	public int refCode;
	public QuestType type;
	public QuestKind kind;
	public TFaction faction;
	public int level;
	public int rank;
	[Tooltip("0 - Not accepted, 1 - Active, 2 - Completed")]
	public int status;
	public int textIndex;
	public int fontIndex;
	public int startNPC;
	public int finishNPC;
	public string spriteOverride1;
	public string spriteOverride2;
	public QuestObjective[] objectives;
	public QuestReward[] rewards;
	public GameEvent[] generateEvents;
	[Tooltip("Progress counter (NPCs defeated, fields scavenged, items crafted...)")]
	public int par1;
	public float xpRewardMod;
	public float creditsRewardMod;
	public float repRewardMod;
	public bool reflectReputationChange;
	public int acquirePerkID;
	public float deliveryTime;
	public float deadline;
	[Tooltip("When the delivery time runs out: 0 - quest fails, 1 - rewards penalized")]
	public int timeoutAction;
	public int[] nextQuests;
	public int[] chainQuests;
	public int[] deleteQuests;
	public int questOnDecline;
	public bool autoAccept;
	public bool autoComplete;
	public bool closeOnAccept;
	public bool blockKeyboard;
	public bool showAcceptLog;
	public bool loudCompletion;
	public int acceptedTutorial;
	public int completedTutorial;

}//end of Quest

public enum QuestKind
{
	Other = 0,
	Combat = 1
}//end of QuestKind

public static class QStatus
{
	public const int NonAccepted = 0;
}//end of QStatus
