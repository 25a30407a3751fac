/*
 * Ship bonus adding crew efficiency either to every crew position at once (position None) or to
 * one position's slot, with matching tooltip wording.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Crew Efficiency")]
public class SB_CrewEfficiency : ShipBonus {
	[TooltipAttribute("Float. 0.01 == 1%")]
	public float efficiencyBonus = 0.0f;
	public CrewPosition position = CrewPosition.None;

	public override void ApplyBonus( SpaceShip ss, int level, float mod)
	{
		if( this.position == CrewPosition.None)
		{
			// apply crew efficiency bonus to all crew positions instead
			ss.stats.globalEfficiencyBonus += efficiencyBonus * level * mod;
		}
		else
		{
			// The cast value indexes efficiencyBonus; positions of 5 or more are skipped.
			if( (int)this.position < 5)
				ss.stats.efficiencyBonus[ (int)this.position ] += efficiencyBonus * level * mod;
		}
	}
	public override string GetStr( int level, float mod, string colorStr)
	{
		float display = this.efficiencyBonus * mod * level;
		string s, s2;
		if( this.position == CrewPosition.None)
		{
			s = "<b>" + (display > 0 ? "+" : "") + (display * 100).ToString("0.#") + "%</b> " + colorStr + Lang.Get(23,155) + "</color>";
		}
		else
		{
			// The position name comes from a key offset by the enum value, e.g. value 2 reads key
			// 151.
			s = Lang.Get(23,149+(int)this.position);
			s2 = "%";
			int key = 148;	//"Increases $0 efficiency by $1</color>"
			// Gunner uses its own sentence and drops the percent sign from the value.
			if ( this.position == CrewPosition.Gunner)
			{
				key = 154;	//additional 10% weapons cooldown reduction
				s2 = "";
			}
			s =  colorStr + Lang.Get(23,key, s, "</color><b>" + (display > 0 ? "+" : "") + (display * 100).ToString("0.#") + s2 + "</b>"+colorStr)+ "</color>";
		}
		return s;
	}
}
