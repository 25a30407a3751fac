using UnityEngine;

/// <summary>
/// Serializable lets Unity save this pair and show it in the inspector.
/// </summary>
[System.Serializable]
public struct ReputationRequisite
{

	public int factionIndex;
	public int repNeeded;

}//end of ReputationRequisite
