/*
 * Base asset type for every bonus. It holds the crew position that can learn it, the minimum skill
 * rank and the enhancement rank, and gives empty virtual hooks for pre-bonus, ship, character,
 * weapon and fleet-ship targets plus tooltip text. Subclasses override only the hooks they need,
 * and the rest do nothing.
 */
using UnityEngine;

public class ShipBonus : ScriptableObject
{
	public CrewPosition field;

	[Tooltip("Min Skill for crew members to learn it. 99 == never.")]
	public int minSkillRank = 99;

	[Tooltip("Is it available as a Ship Enhancement? Which rank?\n0 == None, 1 == Common, 2 == Rare, 3 == Epic")]
	public int shipEnhancementRank = 0;

	public static bool hideFleetShipGainText;

	public virtual void ApplyPreBonus(SpaceShip ss, int level, float mod) {}
	public virtual void ApplyBonus(SpaceShip ss, int level, float mod){}
	public virtual void ApplyBonus(BaseCharacter character, int level, float mod) {}
	public virtual void ApplyBonus(WeaponStatsModifier weaponMods, int level, float mod) { }
	public virtual void ApplyFleetShipBonus(SpaceShip ss, int level, float mod = 1f) { }
	public virtual string GetStr( int level, float mod, string colorStr )
	{
		return "";
	}
	public virtual string GetStr(int level, float mod, string colorStr, bool useTabOnSecondBonus)
	{
		// The tab flag is ignored here; a subclass can override this to use it.
		return GetStr(level, mod, colorStr);
	}
}
