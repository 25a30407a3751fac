using UnityEngine;

public enum QuestType{
	StoryQuest = 0,
	LocalQuest = 1,
	SpecialQuest = 2
}//end of QuestType
