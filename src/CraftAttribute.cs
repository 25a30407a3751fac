//Passive buff ids (PassiveBuff.AddPassiveBuff, SpaceShip.GetPassiveBuff(int))
public static class CraftAttribute{
	/// <summary>
	/// This is a buff id, not a bit flag; compare it only with passive buff ids.
	/// </summary>
	public const int ScavengersWit = 2;
}//end of CraftAttribute
