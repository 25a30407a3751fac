using UnityEngine;

/// <summary>
/// Explicit numbers keep stored quest types stable if members are reordered.
/// </summary>
public enum QuestType{
	StoryQuest = 0,
	LocalQuest = 1,
	SpecialQuest = 2,
	Generated = 3
}//end of QuestType
