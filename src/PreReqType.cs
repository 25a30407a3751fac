/// <summary>
/// The values are explicit, so saved or serialized numbers keep their meaning if the members are
/// reordered.
/// </summary>
public enum PreReqType
{
	Skill = 0,
	SkillTree = 1
}//end of PreReqType
