using UnityEngine;

/// <summary>
/// Explicit values let an int skill index cast straight to this enum.
/// </summary>
public enum SkillTree
{
	Engineering = 0,
	Combat = 1,
	Exploration = 2,
	Business = 3,
	Social = 4,
	Mixed = 5
}//end of SkillTree
