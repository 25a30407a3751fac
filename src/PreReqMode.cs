/// <summary>
/// The values are explicit, so stored numbers keep their meaning even if the members are reordered.
/// </summary>
public enum PreReqMode
{
	And = 0,
	Or = 1
}//end of PreReqMode
