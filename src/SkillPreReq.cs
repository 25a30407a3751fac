/*
 * A prerequisite entry holding a kind, a skill index from the tooltip, and an amount.
 */
using UnityEngine;

[System.Serializable]
public struct SkillPreReq
{
	public PreReqType type;
	/// <summary>
	/// These indices follow the SkillTree values 0 to 4.
	/// </summary>
	[Tooltip("0 == Engineering, 1 == Combat, 2 == Exploration, 3 == Business, 4 == Social")]
	public int skillID;
	public int qnt;

}//end of SkillPreReq
