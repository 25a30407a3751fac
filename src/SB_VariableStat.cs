/*
 * Adds value × level × mod to the variable stat chosen by varStatType, and picks the tooltip text
 * by that same type.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ShipBonus/Variable Stat")]
public class SB_VariableStat : ShipBonus
{
	public VariableStatType varStatType;
	public float value;

	public override void ApplyBonus(SpaceShip ss, int level, float mod)
	{
		ss.stats.AddVarStat(varStatType, value * level * mod);
	}

	public override string GetStr( int level, float mod, string colorStr )
	{
		float bonus = value * level * mod;
		string mods = bonus > 0 ? "+" : "";
		string str = string.Empty;
		// Each listed type overwrites str, and a type not listed leaves it empty. Most show bonus
		// × 100 as a percent, but BlueprintChance shows the raw bonus, so 5 shows as 5%.
		if(varStatType == VariableStatType.BlueprintQuality)
			str = colorStr + Lang.Get(05, 384) + ": </color><b>" + mods +(bonus * 100f).ToString("0") + "%</b>";
		if(varStatType == VariableStatType.CollectorSpeed)
			str = colorStr + Lang.Get(05, 385) + ": </color><b>" + mods +(bonus * 100f).ToString("0") + "%</b>";
		if(varStatType == VariableStatType.BlueprintChance)
			str = colorStr + Lang.Get(05, 386) + ": </color><b>" + mods +(bonus).ToString("0") + "%</b>";
		if(varStatType == VariableStatType.LootDetectStrong)
			str = colorStr + Lang.Get(05, 396) + " (" + Lang.Get(05, 398)+ "):</color> <b>" + mods +(bonus * 100f).ToString("0") + "%</b>";
		// These three types show only a label, whatever the value.
		if(varStatType == VariableStatType.CantBuyEquipmentOrShip)
			str = colorStr + Lang.Get(05, 423) +"</color>";
		if(varStatType == VariableStatType.BasicBlueprints)
			str = colorStr + Lang.Get(05, 424) +"</color>";
		if(varStatType == VariableStatType.RepairOnScavenge)
			str = colorStr + Lang.Get(05, 428) +"</color>";
		return str;
	}
}
