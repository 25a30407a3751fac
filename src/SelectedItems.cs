using UnityEngine;

/// <summary>
/// Value type, so assigning it copies both fields rather than sharing them.
/// </summary>
[System.Serializable]
public struct SelectedItems
{
	/// <summary>
	/// Selected item ID or refCode
	/// </summary>
	public int id;
	/// <summary>
	/// Selected quantity
	/// </summary>
	public int qnt;

}//end of SelectedItems
