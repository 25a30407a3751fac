// One entry of FactionRelations: relation value between factions ID1 < ID2. A struct, so each Add stores a copy.
[System.Serializable]
public struct FactionRelationInfo
{
	public int ID1;
	public int ID2;
	/// <summary>
	/// Keeping ID1 below ID2 gives each faction pair a single entry.
	/// </summary>
	public int value;
}
