/*
 * Ship bonus raising cargo space by a flat amount and then a percentage, both scaled by level ×
 * mod; nothing is applied when ss.cs is null.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ShipBonus/Cargo Space")]
public class SB_CargoSpace : ShipBonus {
	public int flatCargoSpace = 5;
	public float cargoSpaceMod = 0.1f;

	public override void ApplyBonus( SpaceShip ss, int level, float mod)
	{
		if( ss.cs != null) {
			ss.cs.cargoSpace += Mathf.RoundToInt( this.flatCargoSpace * level * mod);
			// The percentage applies after the flat add, so it also scales the flat part: level 2,
			// mod 1 on 100 gives 100 + 10 = 110, then × 1.2 = 132.
			ss.cs.cargoSpace = Mathf.RoundToInt(ss.cs.cargoSpace * (1 + this.cargoSpaceMod * level * mod));
		}
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		string s = "";
		float display;
		if( this.flatCargoSpace != 0)
		{
			display = Mathf.RoundToInt( this.flatCargoSpace * level * mod);
			s = s + colorStr + Lang.Get(5,323) + ":</color> <b>" + (display > 0 ? "+" : "") + display.ToString("0") + "</b>";
			if( this.cargoSpaceMod != 0)
				s += "\n";
		}
		if( this.cargoSpaceMod != 0)
		{
			display = this.cargoSpaceMod * level * mod;
			s = s + colorStr + Lang.Get(5,323) + ":</color> <b>" + (display > 0 ? "+" : "") + (display * 100).ToString("0.#") + "%</b>";
		}
		return s;
	}
}
