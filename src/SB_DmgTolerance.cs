/*
 * Ship bonus adding ship and station damage tolerance to a character, each scaled by level × mod,
 * and listing each nonzero one on its own line.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Damage Tolerance")]
public class SB_DmgTolerance : ShipBonus {
	public float shipDmgTolerance = 0.2f;
	public float stationDmgTolerance = 0.2f;

	public override void ApplyBonus( BaseCharacter character, int level, float mod)
	{
		character.shipDmgToleranceMod += shipDmgTolerance * level * mod;
		character.stationDmgToleranceMod += stationDmgTolerance * level * mod;
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		string s = "", plus = "", s2 = "";
	
		if( this.shipDmgTolerance != 0)
		{
			if( shipDmgTolerance > 0)
				plus = "+";
			s2 = "<b>" + plus + (shipDmgTolerance*100 * level * mod).ToString("0") + "%</b>" + colorStr;
			s = s + colorStr + Lang.Get(5,242,s2) + "</color>";
			// A newline is added only when a station line follows, so a single bonus has no
			// trailing break.
			if( this.stationDmgTolerance != 0)
				s += "\n";
		}
		if( this.stationDmgTolerance != 0)
		{
			// Reset so a negative station value doesn't inherit the ship line's plus.
			plus = "";
			if( stationDmgTolerance > 0)
				plus = "+";
			s2 = "<b>" + plus + (stationDmgTolerance * 100 * level * mod).ToString("0") + "%</b>" + colorStr;
			s = s + colorStr + Lang.Get(5,243,s2) + "</color>";
		}
		return s;
	}
}
