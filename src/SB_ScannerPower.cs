/*
 * Raises a ship's scanner power in two steps, a flat amount and then a percentage, each scaled by
 * level and mod, and builds matching tooltip lines.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ShipBonus/Scanner Power")]
public class SB_ScannerPower : ShipBonus
{
	public int scannerBonus = 20;
	public float scannerMod;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.scannerPower += Mathf.RoundToInt(scannerBonus * level * mod);
		// The percentage step runs after the flat add, so it scales the flat bonus too, and the
		// cast truncates; e.g. base 100, bonus 20, mod 0.1, level 1: 120, then 132.
		ss.stats.scannerPower = (int)(ss.stats.scannerPower * (1 + (scannerMod * level * mod)));
	}

	public override string GetStr(int level, float mod, string colorStr)
	{
		string str = "";
		string mods = "";
		if(scannerBonus > 0)
			mods = "+";
		if(scannerBonus != 0)
        {
			// Lines appear only for non-zero parts, with a newline between them when both exist.
			str += colorStr + Lang.Get(05, 12) + ":</color> <b>" + mods + (scannerBonus * level * mod).ToString("0") + "</b>";
			if(scannerMod != 0)
				str += "\n";
		}
		mods = "";
		if(scannerMod > 0)
			mods = "+";
		if(scannerMod != 0)
			str += colorStr + Lang.Get(05, 12) + ":</color> <b>" + mods + (scannerMod * 100f * level * mod).ToString("0") + "%</b>";

		return str;
	}
}
