/*
 * Adds a damage bonus for one weapon type as a new TempDmgBonus entry, to the ship or to a
 * weapon's modifier set, rather than summing into one stat.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Weapon Damage")]
public class SB_WeaponDmg : ShipBonus
{
	public WeaponType weaponType = WeaponType.Energy;
	public float damageBonus = 0.1f;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		// Each call appends a separate entry, so applying twice leaves two entries.
		ss.tempDmgBonus.Add(new TempDmgBonus((int)weaponType, damageBonus * level * mod));
	}

    public override void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod)
    {
		weaponMods.tempDmgBonus.Add(new TempDmgBonus((int)weaponType, damageBonus * level * mod));
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		string weapName = Lang.Get(09, 65 + (int)weaponType);
		// Type index 0 takes its own label instead of the one found at 65 + type index.
		if((int)weaponType == 0)
			weapName = Lang.Get(05, 236);

		return  colorStr + Lang.Get(05, 229 ,weapName, ((damageBonus * mod) > 0 ? "+" : "") + (damageBonus * 100f * level * mod).ToString("0"));
	}
}
