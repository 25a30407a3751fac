using UnityEngine;

/// <summary>
/// Shows extraWeaponSlot × level × mod with a fixed plus sign. It closes the caller's color and
/// reopens it after the silver value, so the surrounding sentence keeps colorStr.
/// </summary>
[CreateAssetMenuAttribute(menuName = "ShipBonus/Weapon Space Corvette-")]
public class SB_WeaponSpace : ShipBonus
{
	public float extraWeaponSlot = 1;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{

	}

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod)
    {

	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string mods = "+";
		string text = "</color><b>" + ColorSys.silver + mods + (extraWeaponSlot * level * mod) + "</color></b>" + colorStr;
		return  colorStr + Lang.Get(05, 254, text);
	}
}
