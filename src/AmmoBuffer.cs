//Ammo of one item kept in memory while firing; CargoSystem.UpdateAmmoBuffers consumes what was spent from the cargo
[System.Serializable]
public class AmmoBuffer
{
	public int itemID;
	public int qnt;
	public int initialQnt;

	/// <summary>
	/// When cost exceeds qnt, nothing is taken and false is returned.
	/// </summary>
	public bool PayAmmo(int cost)
	{
		if (qnt < cost)
			return false;
		qnt -= cost;
		return true;
	}
}
