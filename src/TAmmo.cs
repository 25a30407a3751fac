using System;

//Ammo a weapon spends per shot (itemID -1 and qnt 0: no ammo)
[Serializable]
public class TAmmo
{
	/// <summary>
	/// The defaults give a weapon that spends nothing per shot.
	/// </summary>
	public int itemID = -1;

	public int qnt;
}
