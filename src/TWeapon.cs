/*
 * Defines a serializable weapon: its base stats, plus values derived from them using player skill
 * modifiers from PChar and rarity multipliers from ItemDB. The chain DPS → power → price →
 * itemLevel turns raw stats into a level, which the tooltip and the crafting recipe then use.
 * GetWeaponString builds a rich-text tooltip in two steps: it first folds ship stats and an
 * optional WeaponStatsModifier into local copies of the stats, then appends one colored line per
 * stat. GetCraftingMaterials returns the predefined blueprint materials, or builds a list from
 * item level, space, drop level and reputation data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;

[Serializable]
public class TWeapon
{
	public string name = "Weapon";

	/// <summary>
	/// Keys the blueprint lookup and the special crafting component; values of 60 or more make
	/// isCrafted true.
	/// </summary>
	public int index = 1;

	public WeaponType type = WeaponType.Energy;

	public WeaponCompType compType = WeaponCompType.WeaponObject;

	public DamageType damageType = DamageType.Normal;

	public float damage = 5f;

	public float critChance = 5f;

	[Tooltip("Time it takes between each shot, in seconds")]
	public float rateOfFire = 0.8f;

	public float fluxDamageMod = 1f;

	/// <summary>
	/// Projectile speed shown in the tooltip; ship and modifier bonuses are added after scaling by
	/// boosterSpeedMod.
	/// </summary>
	public int speed = 80;

	public float boosterSpeedMod = 1f;

	public int range = 80;

	public float boosterRangeMod = 1f;

	public float energyCostMod = 1f;

	public float heatGenMod = 1f;

	public byte techLevel = 1;

	public float size = 0.8f;

	public string spriteName = "core_blue";

	public string projectileName = "Laser_Blue";

	public string audioName = "Laser_1";

	public string beamName = "BlueLaserBeam";

	/// <summary>
	/// Spacing between the extra shots of a burst, used by DPS; burst 2 with 0.08 adds 0.16 s to
	/// each cycle.
	/// </summary>
	public float shortCooldown = 0.08f;

	[TextArea]
	public string description = string.Empty;

	public float aoe;

	public float armorPen;

	[Tooltip("Will boost or reduce damage based on target's mass, when true")]
	public bool massKiller;

	public float chargeTime;

	public float chargedFireTime;

	public float chargedFireCooldown;

	/// <summary>
	/// Number of extra shots per trigger pull: 0 fires one shot, 2 fires three.
	/// </summary>
	public sbyte burst;

	[Tooltip("Close targets receive damage modified by this, no change when max range.")]
	public float proximityDmgMod;

	public int turnSpeed;

	[Tooltip("Should it automatically get a new target when missing one? Missiles only")]
	public bool autoTargeting;

	/// <summary>
	/// Slot size: it divides the DPS term in power, marks weapons of 4 or more as heavy, and scales
	/// the crafting material amounts.
	/// </summary>
	public float space;

	public bool canHitProjectiles;

	[Tooltip("How many targets it can pierce?")]
	public int piercing;

	public bool tradable;

	public bool timedFuse;

	public bool explodeOnMaxRange;

	[Tooltip("Deals less damage to close targets")]
	public bool longRange;

	public DropLevel dropLevel;

	/// <summary>
	/// A repNeeded of 0 means no reputation requirement applies.
	/// </summary>
	public ReputationRequisite repReq;

	public TAmmo ammo;

	public List<CraftMaterial> materials;

	[Header("Blueprint Crafting:")]
	[Tooltip("Materials, if predefined. If not, will be auto generated.")]
	public List<CraftMaterial> craftingMaterials;

	/// <summary>
	/// Depends only on damage: damage 5 with mod 1 gives 0.6 per shot.
	/// </summary>
	public float energyCost
	{
		get
		{
			return energyCostMod * (damage * 0.12f);
		}
	}

	/// <summary>
	/// Damage 5 gives 5*0.75+1 = 4.75 before heatGenMod; beam weapons with the asteroid bonus are
	/// also reduced by skill 14's modifier.
	/// </summary>
	public float heatGen
	{
		get
		{
			if (compType == WeaponCompType.BeamWeaponObject && damageType == DamageType.AsteroidBonus)
			{
				return heatGenMod * (damage * 0.75f + 1f) * (1f - PChar.SKMod(14));
			}
			return heatGenMod * (damage * 0.75f + 1f);
		}
	}

	/// <summary>
	/// Mode 1 wraps the name in bold; the rarity color tag opened by ItemDB is closed with
	/// &lt;/color&gt;.
	/// </summary>
	public string GetNameModified(int rarity, int mode = 0)
	{
		return GetNameModified(rarity, mode, true);
	}

	public string GetNameModified(int rarity, int mode, bool allowColorblindMode)
	{
		if (mode == 1)
		{
			return ItemDB.GetRarityColor(rarity, allowColorblindMode) + "<b>" + name + "</b></color>";
		}
		return ItemDB.GetRarityColor(rarity, allowColorblindMode) + name + "</color>";
	}

	/// <summary>
	/// Uses the raw price at rarity 1, so player skills and ships never change it: techLevel 1 with
	/// a price of 1100 gives 1 + 5 = 6.
	/// </summary>
	public int itemLevel
	{
		get
		{
			return techLevel + Mathf.RoundToInt(price(1) / 220f);
		}
	}

	public float ItemLevelModified(int rarity)
	{
		return itemLevel * ItemDB.GetRarityMod(rarity, 1f);
	}

	/// <summary>
	/// Returns the base tech level whatever the rarity.
	/// </summary>
	public int TechLevel(int rarity)
	{
		return techLevel;
	}

	public bool isCrafted
	{
		get
		{
			return index >= 60;
		}
	}

	/// <summary>
	/// Repair weapons always use raw damage. Otherwise, skill 4 adds a flat bonus scaled by
	/// rateOfFire and split across burst+1 shots. For damage above 10, that bonus is capped at half
	/// the damage: with damage 20 and a skill term of 15, the cap trims it to 10, giving 30 before
	/// the passive percentage. Asteroid-bonus weapons get an extra ×(1 + 0.1 per skill 25 point),
	/// and rarity multiplies the result.
	/// </summary>
	public float Dmg(int rarity, bool raw = false)
	{
		float num = damage;
		float num2 = 1f;
		if (damageType == DamageType.Repair)
		{
			raw = true;
		}
		if (!raw)
		{
			float num3 = PChar.SKMod(4) * rateOfFire;
			if (burst > 0)
			{
				num3 /= (float)(burst + 1);
			}
			if (damage > 10f && num3 > damage * 0.5f)
			{
				num3 = damage * 0.5f;
			}
			num = (damage + num3) * (1f + PChar.Char.PassiveLimited(1) * 0.01f);
			if (damageType == DamageType.AsteroidBonus)
			{
				num2 = 1f + PChar.Char.SK[25] * 0.1f;
			}
		}
		return num * ItemDB.GetRarityMod(rarity, 1f) * num2;
	}

	/// <summary>
	/// Raw returns the base chance; otherwise the ship's crit bonus is added when ss converts to
	/// true.
	/// </summary>
	public float Crit(bool raw, SpaceShip ss)
	{
		if (raw)
		{
			return critChance;
		}
		float num = critChance;
		if ((bool)ss)
		{
			num += ss.stats.weaponCritBonus;
		}
		return num;
	}

	/// <summary>
	/// The crit factor is 1 plus the crit fraction; outside raw it also includes skill 6, and with
	/// a ship it is multiplied by the crit damage terms. Raw example with defaults: 5/0.8*1.05 =
	/// 6.5625. With burst 2: 5*3/(0.8+0.16)*1.05 ≈ 16.41.
	/// </summary>
	public float DPS(int rarity, bool raw = false, SpaceShip ss = null, float modCritChance = 0f, float modCritDmgBonus = 0f)
	{
		float num = Crit(raw, ss) * 0.01f;
		if (!raw)
		{
			num = (Crit(raw, ss) + modCritChance) * 0.01f + PChar.SKMod(6);
		}
		if ((bool)ss && !raw)
		{
			num *= 1f + modCritDmgBonus + PChar.SKMod(36);
		}
		num = 1f + num;
		if (burst == 0)
		{
			return Dmg(rarity, raw) / rateOfFire * num;
		}
		return Dmg(rarity, raw) * (float)(burst + 1) / (rateOfFire + shortCooldown * (float)burst) * num;
	}

	/// <summary>
	/// Skill 25 extends asteroid-bonus weapons by 50% per point, truncated: range 80 becomes 120 at
	/// one point.
	/// </summary>
	public int Range
	{
		get
		{
			if (damageType == DamageType.AsteroidBonus)
			{
				return (int)((float)range * (1f + PChar.Char.SK[25] * 0.5f));
			}
			return range;
		}
	}

	/// <summary>
	/// Uses raw rarity-1 DPS, so the result depends only on the weapon's own fields. With defaults
	/// and space 1: (6.5625+6.5625)*(15+20) ≈ 459.4, then multiplied by the type and damage-type
	/// factors.
	/// </summary>
	public float power()
	{
		float num = DPS(1, true, null, 0f, 0f);
		float num2 = (num + num / space) * (15f + (float)range * 0.25f);
		if (compType == WeaponCompType.BeamWeaponObject)
		{
			num2 *= 1.2f;
		}
		if (type == WeaponType.Torpedo)
		{
			num2 *= 1.2f;
		}
		if (damageType == DamageType.ShieldsOnly)
		{
			num2 *= 0.7f;
		}
		if (damageType == DamageType.IgnoreShields)
		{
			num2 *= 1.2f;
		}
		if (damageType == DamageType.Repair)
		{
			num2 *= 6f;
		}
		return num2;
	}

	public float price(int rarity)
	{
		return power() * ItemDB.GetRarityPriceMultiplier(rarity);
	}

	/// <summary>
	/// Passes when nothing is required or the player's rank with the faction meets the needed rank.
	/// </summary>
	public bool CheckReputationRequisite()
	{
		if (repReq.repNeeded == 0)
		{
			return true;
		}
		if (PChar.GetRepRank(repReq.factionIndex) >= repReq.repNeeded)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Weapon type names are stored from string 65 onward, indexed by the enum value.
	/// </summary>
	public string GetWeaponType(string colorStr)
	{
		return colorStr + "<size=12><b>" + Lang.Get(9, 65 + (int)type) + "</b></size></color>";
	}

	public static string GetWeaponString(TWeapon weap, int rarity, bool includeName, bool isPurchase, SpaceShip ss, WeaponStatsModifier mods = null, bool raw = false)
	{
		// Local copies of the stats, adjusted below by ship and modifier bonuses: num and num2 are
		// the energy value and energy cost multipliers, num3 the range change, num5 and num6 the
		// crit chance and crit damage bonuses, num8 heat, num9 to num11 the charge timings, num12
		// the flux mod, num13 the charged damage boost, num14 proximity, num15 aoe.
		float num = 1f;
		float num2 = 1f;
		float num3 = 0f;
		int num4 = weap.speed;
		float num5 = 0f;
		float num6 = 0f;
		float num7 = weap.armorPen;
		float num8 = weap.heatGen;
		float num9 = weap.chargeTime;
		float num10 = weap.chargedFireTime;
		float num11 = weap.chargedFireCooldown;
		float num12 = weap.fluxDamageMod;
		float num13 = 1f;
		float num14 = weap.proximityDmgMod;
		float num15 = weap.aoe;
		bool autoTargeting = weap.autoTargeting;
		bool massKiller = weap.massKiller;
		// Raw mode drops the ship and rarity, so only the base stats are shown.
		if (raw)
		{
			ss = null;
			rarity = 1;
		}
		if ((bool)ss)
		{
			// The flat range bonus (class plus ship) and the percentage bonus are both scaled by
			// boosterRangeMod: range 80, flat 10, 10% and mod 1 give 90, then 99.
			float num16 = (float)GameDefinitions.shipClassDef[ss.shipClass - 1].weaponRangeBonus + ss.stats.weaponRangeBonus;
			int num17 = Mathf.RoundToInt((float)weap.range + num16 * weap.boosterRangeMod);
			num17 = Mathf.RoundToInt((float)num17 * (1f + ss.stats.weaponRangeBonusPerc * weap.boosterRangeMod));
			num8 *= 1f + ss.stats.weaponHeatMod;
			num6 = ss.stats.weaponCritDamageBonus;
			num4 += Mathf.RoundToInt(ss.stats.weaponProjectileSpeedBonus * weap.boosterSpeedMod);
			num7 += ss.stats.armorPenBonus;
			num14 += ss.stats.proximityDmgMod;
			// Beams never receive an aoe bonus.
			if (weap.compType != WeaponCompType.BeamWeaponObject)
			{
				num15 += ss.stats.aoeBonus;
			}
			if (!autoTargeting)
			{
				autoTargeting = ss.stats.weaponAutoTargeting;
			}
			// Modifier bonuses stack on top of the ship's. Charged timings take the larger value,
			// and the flux mod is replaced only when spinal mounted.
			if (mods != null)
			{
				num17 = mods.ApplyRangeMod(num17, weap.boosterRangeMod);
				num4 = mods.ApplyProjectileSpeedMod(num4, weap.boosterSpeedMod);
				num5 += mods.criticalChanceBonus;
				num6 += mods.criticalDamageBonus;
				num7 += mods.armorPenBonus;
				if (mods.massKiller)
				{
					massKiller = true;
				}
				num8 *= 1f + mods.weaponHeatMod;
				num9 += mods.chargeTime;
				num14 += mods.proximityDmgMod;
				if (weap.compType != WeaponCompType.BeamWeaponObject)
				{
					num15 += mods.aoeBonus;
				}
				if (!autoTargeting)
				{
					autoTargeting = mods.autoTargeting;
				}
				if (mods.chargedFireTime > num10)
				{
					num10 = mods.chargedFireTime;
				}
				if (mods.chargedFireCooldown > num11)
				{
					num11 = mods.chargedFireCooldown;
				}
				num13 = mods.weaponChargedBaseDamageBoost;
				if (mods.spinalMounted)
				{
					num12 = mods.fluxDamageMod;
				}
			}
			// Stores the change from weap.Range, so the range shown later, weap.Range + num3,
			// equals num17.
			num3 = (float)(num17 - weap.Range);
			// Flux crit bonuses apply only while the ship holds charges.
			if (ss.fluxChargeSys.charges > 0)
			{
				num5 += ss.stats.flux_critChanceBonus;
				num6 += ss.stats.flux_critDamageBonus;
			}
			// num scales the shown damage and heat; num2 scales the shown energy cost.
			if (weap.energyCost != 0f)
			{
				num = ss.energyMmt.valueMod(0);
				num2 = ss.energyMmt.energyMod(0);
				if (ss.shipData.isPlayerCharacter && weap.compType == WeaponCompType.BeamWeaponObject && PChar.Char.SK[44] == 1)
				{
					num2 *= 1f - PChar.SKMod(44);
				}
			}
		}
		// num5 is passed to DPS before skill 6 is added, because DPS adds SKMod(6) itself; the
		// later addition only affects the crit percentage shown.
		float num18 = weap.DPS(rarity, raw, ss, num5, num6);
		if (!raw)
		{
			num5 += PChar.SKMod(6) * 100f;
		}
		if (num9 > 0f)
		{
			num12 = WeaponStatsModifier.GetModifiedFluxDamageMod(num12, weap.space);
		}
		float num19 = 1f;
		// Combines the ship and modifier damage factors for this type, a heavy bonus (space 4 or
		// more) or a light bonus, and the charged-shot boost.
		if ((bool)ss && !raw)
		{
			num19 = ss.DamageMod((int)weap.type);
			if (mods != null)
			{
				num19 *= mods.DamageMod((int)weap.type);
			}
			if (weap.space >= 4f)
			{
				num19 *= 1f + ss.stats.heavyWeaponBonus;
			}
			else
			{
				num19 *= 1f + ss.stats.lightWeaponBonus;
			}
			if (num9 > 0f)
			{
				num19 *= num13;
			}
		}
		string text = "";
		if (includeName)
		{
			text = "<size=14>" + weap.GetNameModified(rarity, 1) + "</size>\n\n";
		}
		string text2;
		// Damage is highlighted when any boosting factor or skill is in play.
		if (!raw && (num19 > 1f || num > 1f || rarity > 1 || PChar.Char.SK[4] > 0 || PChar.Char.SK[6] > 0 || (weap.damageType == DamageType.AsteroidBonus && PChar.Char.SK[25] == 1)))
		{
			text2 = ColorSys.infoPos;
		}
		else
		{
			text2 = ColorSys.damageText;
		}
		// Beams show only DPS; other weapons show per-shot damage and DPS.
		if (weap.compType == WeaponCompType.BeamWeaponObject)
		{
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 137) + ": </color><b><size=14>" + text2 + (num18 * num * num19).ToString("0.#") + "</color></size></b>";
		}
		else
		{
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 138) + ": </color><b><size=14>" + text2 + (weap.Dmg(rarity, raw) * num * num19).ToString("0.#") + "</color></size></b>";
			text = text + ColorSys.gray + "     " + Lang.Get(5, 137) + ": </color><b><size=14>" + text2 + (num18 * num * num19).ToString("0.#") + "</color></size></b>";
		}
		if (num15 > 0f)
		{
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 139) + ": </color><b>" + num15.ToString("0") + "</b>";
		}
		text2 = ColorSys.silver;
		if (!raw && (PChar.Char.SK[6] > 0 || ((bool)ss && ss.stats.weaponCritBonus > 0f) || num5 > 0f))
		{
			text2 = ColorSys.infoPos;
		}
		text = text + ColorSys.gray + "\n" + Lang.Get(5, 140) + ": </color><b>" + text2 + (weap.Crit(false, ss) + num5).ToString("0.#") + "%</color></b>";
		if (num7 > 0f)
		{
			// Armor penetration is colored by comparison with the weapon's base value.
			text2 = ((!(num7 > weap.armorPen)) ? ((!(num7 < weap.armorPen)) ? ColorSys.silver : ColorSys.infoNeg) : ColorSys.infoPos);
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 418) + ": </color><b>" + text2 + (num7 * 100f).ToString("0.#") + "%</color></b>";
		}
		if (weap.burst > 0)
		{
			text = text + "\n<b>" + (weap.burst + 1) + "</b>" + ColorSys.gray + " " + Lang.Get(5, 141) + " </color>" + Lang.Get(5, 172, weap.rateOfFire.ToString("0.#") + "</b>" + ColorSys.gray);
		}
		// flag says whether the normal fire-rate line should be shown. text3 holds the rate label
		// prefix; when the charge cooldown exceeds the charged fire time, the cooldown line is
		// appended at once and flag turns false.
		bool flag = true;
		string text3 = string.Empty;
		if (num9 > 0f)
		{
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 329, "</color><b>" + num9.ToString("0.#") + "</b>" + ColorSys.gray) + "</color>";
			if (weap.rateOfFire > num10)
			{
				float num20 = weap.rateOfFire;
				if (num11 > num20)
				{
					num20 = num11;
				}
				flag = false;
				text = text + (text3 = ColorSys.gray + "\n" + Lang.Get(5, 331, "</color><b>" + num20.ToString("0.#") + "</b>" + ColorSys.gray) + " </color>");
			}
			else
			{
				flag = true;
				text3 = ColorSys.gray + "\n" + Lang.Get(5, 330, "</color><b>" + num10.ToString("0.#") + "</b>" + ColorSys.gray) + " </color>";
			}
		}
		else
		{
			text3 = ColorSys.gray + "\n" + Lang.Get(5, 142) + ": </color>";
		}
		if (weap.compType != WeaponCompType.BeamWeaponObject)
		{
			if (weap.burst == 0 & flag)
			{
				// Slow weapons show seconds per shot; faster ones show shots per second (0.8 gives
				// 1.25).
				if (weap.rateOfFire > 1f)
				{
					text = text + text3 + "<b>" + weap.rateOfFire.ToString("0.##") + "</b> " + Lang.Get(5, 160);
				}
				else
				{
					text = text + text3 + "<b>" + (1f / weap.rateOfFire).ToString("0.##") + "</b> " + Lang.Get(5, 147);
				}
				if (num9 > 0f && num11 > 0f)
				{
					text = text + " " + ColorSys.gray + Lang.Get(5, 335, "</color><b>" + num11.ToString("0.#") + "</b>" + ColorSys.gray) + " </color>";
				}
			}
			text2 = ColorSys.silver;
			if (num4 > weap.speed)
			{
				text2 = ColorSys.infoPos;
			}
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 143) + ": </color><b>" + text2 + num4 + "</color></b>";
		}
		else
		{
			text = text + text3 + "<b>" + Lang.Get(5, 171) + "</b>";
			if (num9 > 0f && num11 > 0f)
			{
				text = text + " " + ColorSys.gray + Lang.Get(5, 335, "</color><b>" + num11.ToString("0.#") + "</b>" + ColorSys.gray) + " </color>";
			}
		}
		if (num9 > 0f)
		{
			// Spinal-mounted weapons show 3 charges, others 1.
			int num21 = ((mods != null && mods.spinalMounted) ? 3 : 1);
			string text4 = Lang.Get(5, 345, "</color><b>" + num21 + "</b>" + ColorSys.gray);
			string text5 = "</color><b>+" + (num12 * 100f).ToString("0") + "%</b>" + ColorSys.gray;
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 339, text4, text5) + "</color>";
		}
		// Range is highlighted for an active asteroid skill or when bonuses changed it.
		if ((weap.damageType == DamageType.AsteroidBonus && PChar.Char.SK[25] == 1 && !raw) || num3 != 0f)
		{
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 144) + ": </color><b>" + ColorSys.infoPos + (weap.Range + num3).ToString("0") + "</color></b>";
		}
		else
		{
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 144) + ": </color><b>" + (weap.Range + num3).ToString("0") + "</b>";
		}
		if (weap.energyCost > 0f)
		{
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 145) + ": </color><b>";
			if (weap.compType != WeaponCompType.BeamWeaponObject)
			{
				text = text + ColorSys.infoText3 + (weap.energyCost * num2).ToString("0.##") + "</color></b> " + Lang.Get(5, 146) + "     <b>";
			}
			// Per-second cost follows the DPS timing, with 0.08 s per extra burst shot: cost 0.6
			// at 0.8 s gives 0.75 per second.
			if (weap.burst == 0)
			{
				text = text + ColorSys.infoText3 + (weap.energyCost * num2 / weap.rateOfFire).ToString("0.##") + "</color></b> " + Lang.Get(5, 147);
			}
			else
			{
				text = text + ColorSys.infoText3 + (weap.energyCost * num2 * (float)(weap.burst + 1) / (weap.rateOfFire + (float)weap.burst * 0.08f)).ToString("0.##") + "</color></b> " + Lang.Get(5, 147);
			}
		}
		// Heat is scaled by the energy value multiplier num, not by the cost multiplier.
		if (num8 != 0f)
		{
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 148) + ": </color><b>";
			if (weap.compType != WeaponCompType.BeamWeaponObject)
			{
				text = text + ColorSys.infoNeg2 + (num8 * num).ToString("0.#") + "</color></b> " + Lang.Get(5, 146) + "     <b>";
			}
			if (weap.burst == 0)
			{
				text = text + ColorSys.infoNeg2 + (num8 * num / weap.rateOfFire).ToString("0.#") + "</color></b> " + Lang.Get(5, 147);
			}
			else
			{
				text = text + ColorSys.infoNeg2 + (num8 * num * (float)(weap.burst + 1) / (weap.rateOfFire + (float)weap.burst * 0.08f)).ToString("0.#") + "</color></b> " + Lang.Get(5, 147);
			}
		}
		// Only non-crafted weapons get a knowledge rank; a positive rank adds an asterisk now and
		// a footnote later.
		int num22 = 0;
		if (!weap.isCrafted)
		{
			num22 = PChar.Char.GetRelevantLevelRank(PChar.techLevel, weap.TechLevel(rarity), 0, PChar.Char.techLevelXpMod);
		}
		// Tech and item levels turn red when the player can't equip the weapon.
		bool flag2 = PChar.CanEquipItem(weap.itemLevel, weap.TechLevel(rarity));
		if (flag2)
		{
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 149) + ": </color><b>" + weap.TechLevel(rarity) + "</b>";
		}
		else
		{
			text = text + ColorSys.infoNeg + "\n<b>" + Lang.Get(5, 149) + ": " + weap.TechLevel(rarity) + "</b></color>";
		}
		if (num22 > 0)
		{
			text = text + ColorSys.infoText3 + "<b> *</b></color>";
		}
		if (flag2)
		{
			text = text + ColorSys.gray + "\n" + Lang.Get(5, 150) + ": </color><b>" + weap.itemLevel + "</b>";
		}
		else
		{
			text = text + ColorSys.infoNeg + "\n<b>" + Lang.Get(5, 150) + ": " + weap.itemLevel + "</b></color>";
		}
		// Reputation is shown only for purchases outside game mode 1; the non-short-circuit &
		// evaluates both sides.
		if (weap.repReq.repNeeded != 0 & isPurchase && GameData.data.gameMode != 1)
		{
			string text6 = FactionDB.GetFaction(weap.repReq.factionIndex).factionName;
			if (weap.CheckReputationRequisite())
			{
				text = text + ColorSys.gray + "\n\n" + Lang.Get(5, 117) + " </color>" + text6 + ": <b>" + (TFactionRelation)weap.repReq.repNeeded + "</b>";
			}
			else
			{
				text = text + ColorSys.infoNeg + "\n\n<b>" + Lang.Get(5, 117) + " " + text6 + ": " + (TFactionRelation)weap.repReq.repNeeded + "</b></color>";
			}
		}
		if (weap.piercing > 0)
		{
			text = text + ColorSys.infoText2 + "\n\n" + Lang.Get(5, 361, "<b>" + weap.piercing + "</b>") + "</color>";
		}
		if (massKiller)
		{
			text = text + ColorSys.infoText2 + "\n\n" + Lang.Get(5, 419) + ": " + Lang.Get(5, 420) + "</color>";
		}
		if (weap.canHitProjectiles)
		{
			text = text + ColorSys.infoText2 + "\n\n" + Lang.Get(5, 152) + "</color>";
		}
		if (num14 != 0f)
		{
			text = text + ColorSys.infoText2 + "\n\n" + Lang.Get(0, 422, "</color><b>" + ((num14 > 0f) ? "+" : "") + (num14 * 100f).ToString("0") + "%</b>" + ColorSys.infoText2) + "</color>";
		}
		if (autoTargeting && weap.compType == WeaponCompType.MissileObject)
		{
			text = text + ColorSys.infoText2 + "\n\n" + Lang.Get(0, 423) + "</color>";
		}
		switch (weap.damageType)
		{
		case DamageType.ShieldsOnly:
			text = text + ColorSys.infoText2 + "\n\n" + Lang.Get(5, 153) + " </color>";
			break;
		case DamageType.IgnoreShields:
			text = text + ColorSys.infoText2 + "\n\n" + Lang.Get(5, 154) + "</color>";
			break;
		case DamageType.AsteroidBonus:
			text = text + ColorSys.infoText2 + "\n\n" + Lang.Get(5, 155, PChar.asteroidBonusStr) + "</color>";
			break;
		case DamageType.Repair:
			text = text + ColorSys.infoText2 + "\n\n" + Lang.Get(5, 156) + "</color>";
			break;
		}
		if (weap.description != "")
		{
			text = text + ColorSys.infoText + "\n\n" + weap.description + "</color>";
		}
		// An itemID above -1 means ammo is used; a count is prefixed when more than one is
		// consumed.
		if (weap.ammo.itemID > -1)
		{
			if (weap.ammo.qnt > 1)
			{
				text = text + ColorSys.gray + "\n\n" + Lang.Get(5, 157) + ":</color>\n(" + weap.ammo.qnt + ")" + ItemDB.GetItemNameModified(weap.ammo.itemID, 1);
			}
			else
			{
				text = text + ColorSys.gray + "\n\n" + Lang.Get(5, 157) + ":</color>\n" + ItemDB.GetItemNameModified(weap.ammo.itemID, 1);
			}
		}
		// Progress is read with the unclamped rank before the rank is clamped to pick the label
		// string.
		if (num22 > 0)
		{
			float num23 = PChar.Char.GetKnowledgeProgressWithPoints(0, num22) * 100f;
			num22 = PChar.Char.GetRelevantLevelRankClamped(num22);
			string text7 = "<b>" + Lang.Get(5, 301 + num22) + "(" + (int)num23 + "%)</b> ";
			text = text + ColorSys.infoText3 + "<size=12>\n\n* " + Lang.Get(6, 64, text7) + "</size></color>";
		}
		// Appends blueprint progress when the player has a blueprint for this index.
		Blueprint blueprint = PChar.Char.GetBlueprint(1, weap.index, true);
		if (blueprint != null)
		{
			string text8 = blueprint.GetProgress();
			text = text + ColorSys.infoText2 + "<size=13>\n\n" + Lang.Get(5, 362) + " " + text8 + "</size></color>";
		}
		return text;
	}

	/// <summary>
	/// Returns a new list each call. Predefined materials go through AddMaterialToList. Otherwise:
	/// a base component, then either material 52 (1 + space/3, so space 4 gives 2) for energy,
	/// mining, plasma or torpedo weapons above level 10, or 2 of material 9. The special component
	/// count is 1 for drop level 1, 3 for level 2 or higher, plus 1 with a faction requirement (so
	/// up to 4), and it is added only when positive.
	/// </summary>
	public List<CraftMaterial> GetCraftingMaterials()
	{
		List<CraftMaterial> list = new List<CraftMaterial>();
		if (craftingMaterials != null && craftingMaterials.Count > 0)
		{
			for (int i = 0; i < craftingMaterials.Count; i++)
			{
				Crafting.AddMaterialToList(craftingMaterials[i].itemID, craftingMaterials[i].quantity, list);
			}
			return list;
		}
		Crafting.AddBaseComponentForLevel(itemLevel, space, list);
		if (itemLevel > 10 && (type == WeaponType.Energy || type == WeaponType.MiningLaser || type == WeaponType.Plasma || type == WeaponType.Torpedo))
		{
			int num = 1 + (int)(space / 3f);
			list.Add(new CraftMaterial(52, num));
		}
		else
		{
			list.Add(new CraftMaterial(9, 2));
		}
		int num2 = 0;
		if ((int)dropLevel >= 1)
		{
			num2 = 1;
			if ((int)dropLevel >= 2)
			{
				num2 = 3;
			}
		}
		if (repReq.factionIndex > 0)
		{
			num2++;
		}
		int specialComponentID = Crafting.GetSpecialComponentID(1, index);
		if (num2 > 0)
		{
			list.Add(new CraftMaterial(specialComponentID, num2));
		}
		return list;
	}
}
