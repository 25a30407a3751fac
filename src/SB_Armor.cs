/*
 * Ship bonus adding rounded flat armor and an armor multiplier, both scaled by level × mod,
 * described in one tooltip line.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Armor")]
public class SB_Armor : ShipBonus {
	public int ArmorBonus;
	public float ArmorMod = 0;

	public override void ApplyBonus( SpaceShip ss, int level, float mod)
	{
		ss.armor += Mathf.RoundToInt(this.ArmorBonus * level * mod);
		ss.armorMod += this.ArmorMod * level * mod;
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		string s = "";
		if (this.ArmorBonus != 0) {
			var display = Mathf.RoundToInt(this.ArmorBonus * level * mod);
			s = s + colorStr + Lang.Get(5,7) + ":</color> <b>" + (display > 0 ? "+" : "") + display.ToString("0") + "</b>";
		}
		if (this.ArmorMod != 0) 
		{ // this is to determine if a comma separator is necessary
			// When both parts are set, the percent follows the flat value under one label; e.g.
			// ArmorBonus 5, ArmorMod 0.02, level 2, mod 1 reads +10, +4%.
			if( this.ArmorBonus != 0)
				s += ", ";
			else
				s = s + colorStr + Lang.Get(5,7) + ":</color> ";
			var display = this.ArmorMod * 100 * level * mod;
			s = s + "<b>" + (display > 0 ? "+" : "") + display.ToString("0.#") + "%</b>";
		}
		return s;
	}
}
