/*
 * Fires projectiles from one weapon slot of a ship or a drone. Load finds the owner two transform
 * levels up and combines the weapon definition, ship stats and any turret modifiers into damage,
 * range, heat, charge timings and muzzle flashes. Fire is called every frame the trigger is
 * active: it checks energy, runs the optional charge cycle, pays cost and heat through PayCost,
 * spawns and configures a projectile, and starts one coroutine per extra barrel. Update counts
 * down the cooldown and charged-fire timers, copies them to the ship when charge state is saved,
 * and refreshes the player's cooldown icon. Load runs lazily from Fire if the weapon is not loaded
 * or has no slot.
 */
using UnityEngine;
using System.Collections;

public class Weapon : MonoBehaviour
{
	/// <summary>
	/// Weapon definition that Load and Fire read for base damage, rate of fire, costs, range,
	/// charge timings and projectile flags.
	/// </summary>
	public TWeapon wRef;
    /// <summary>
    /// Built by Load from crit chance, crit damage, armor penetration and mass-killer settings;
    /// Fire starts each shot's tempTDmg from it.
    /// </summary>
    public TDamage tDmg;
    /// <summary>
    /// Load sets mode and textMode from damage, rate of fire, beam type and repair damage; each
    /// projectile receives it.
    /// </summary>
    public WeaponImpact impact;

    /// <summary>
    /// Load recomputes damage from wRef.Dmg and the ship's heavy or light weapon bonus; PayCost
    /// adds heatGen to the slot's heat on every paid shot.
    /// </summary>
    public float damage = 10, heatGen;
    /// <summary>
    /// StartChargedFire sets it from the base boost plus expended flux charges, and EndChargedFire
    /// resets it to the base; Fire multiplies dmgMod by it only during charged fire.
    /// </summary>
    [TooltipAttribute("Final charged boost, used on every shot.")]
    public float chargedDamageBoost = 1;
    [TooltipAttribute("Base charged boost, defined on Load().")]
    public float chargedBaseDamageBoost = 1;
    /// <summary>
    /// Counts shots in the current burst; it resets to zero when the burst ends, on Overheat and on
    /// an unsaved Load.
    /// </summary>
    public sbyte burstCount;

	// Internal data
	public int rarity;
    /// <summary>
    /// Fraction of rateOfFire added to the cooldown on a fresh trigger press, e.g. rateOfFire 2 and
    /// delayTime 0.5 add 1 second, capped at rateOfFire.
    /// </summary>
    public float delayTime;
    public GameObject projectileRef;
    public AudioClip audioToPlay;
    public Transform weaponSlot;
    /// <summary>
    /// Child index under "WeaponSlots" and index into the ship's heat arrays; out-of-range values
    /// fall back to 0 in both Load and PayCost.
    /// </summary>
    public sbyte weaponSlotIndex;
    public int equipedWeaponDataIndex;
    /// <summary>
    /// Turret modifiers when the slot has a WeaponTurret, otherwise a fresh default instance
    /// created by Load.
    /// </summary>
    public WeaponStatsModifier mods;
    [TooltipAttribute("Is there a gunner manning it?")]
    public bool manned;
    public float aoe;

    /// <summary>
    /// Percent chance, rolled per shot, of a larger blast and doubled projectile scale; Load sets
    /// it to zero unless aoe is positive.
    /// </summary>
    public int explodeBoostChance;
    public float explodeBoost;

    public bool spinalMounted;
    [TooltipAttribute("Time it takes to charge the weapon.")]
    public float chargeTime;
    [TooltipAttribute("How long it can fire after charging.")]
    public float chargedFireTime;
    [TooltipAttribute("Extra cooldown time after a charged shot.")]
    public float chargedFireCooldown;
    [TooltipAttribute("Modified flux damage boost, defined on Load().")]
    public float fluxDamageMod;
    /// <summary>
    /// Upper limit for the cooldown after charged fire; Load sets it to at least 3 seconds.
    /// </summary>
    protected float maxCooldownAllowed = 99;
    /// <summary>
    /// True when turret modifiers add charge time; Update then copies the timers to the ship and
    /// Load restores them, so charge state survives a reload.
    /// </summary>
    protected bool saveWeaponChargingState;
    /// <summary>
    /// Lets ChargedWeaponPass start a new charge; it is cleared when charging starts and set again
    /// by Update once cooldown, charge and charged fire are all over.
    /// </summary>
    protected bool canChargeWeapon = true;
    [TooltipAttribute("Close targets receive damage modified by this, no change when max range.")]
    protected float proximityDmgMod;

    // Internal
    protected TDamage tempTDmg;
	/// <summary>
	/// Set by Fire before each shot and read by FireExtra after its delay, so a delayed barrel uses
	/// whatever value is current when it fires.
	/// </summary>
	protected float dmgMod;
	protected float currCoolDown;
	protected BuffIconControl buffIconControl;
    protected Sprite icon;
    protected bool showCooldownIcon;
    protected Rigidbody rbShip;
    protected AudioSource audioS;
    /// <summary>
    /// Turret index when mounted on a WeaponTurret, -1 otherwise.
    /// </summary>
    public sbyte turretMounted = -1;
    protected ProjectileControl projControl;
    protected WeaponTurret wt;
	protected Transform mainParent;
	protected Transform[] extraBarrels;
    protected bool alternateExtraFire;
    /// <summary>
    /// Seconds between staggered extra-barrel shots, set by DefineBarrelDelayPortion.
    /// </summary>
    protected float delayPortion;
    [TooltipAttribute("Counts the weapon charging.")]
    protected float chargeCount;
    [TooltipAttribute("Counts the weapon firing time.")]
    protected float chargedFireCount;
    /// <summary>
    /// Volume factor lowered by Load when extra barrels exist, since each barrel plays its own shot
    /// sound.
    /// </summary>
    protected float audioMod = 1;
	
	protected SpaceShip ss;
	protected PlayerControl pc;
	protected AIControl aic;
    protected Drone drone;
	/// <summary>
	/// Set by Load when the owner has no SpaceShip component; drones skip energy, ammo and heat
	/// costs.
	/// </summary>
	protected bool isDrone;
	protected bool loaded;
	protected Color muzzleFlashColor;
	protected Transform muzzleFlashTrans;
	protected MuzzleFlash muzzleFlash;
    protected MuzzleFlash[] extraMuzzleFlash;
    protected AmmoBuffer ammoBuffer;
    protected Transform gunTip;
    public float sizeMod = 1;
    protected CargoSystem cs;
    protected float flashSize;

    public Vector3 size = new Vector3(1, 1, 1);
    public int range = 80;
    public int projSpeed = 80;
    /// <summary>
    /// Only an AI torpedo under the Separate tactic gets extra reach, e.g. range 80, projSpeed 40
    /// and forward speed 10 give 130.
    /// </summary>
    public int range2 // used for missiles
    {
        get
        {
            if (wRef.type == WeaponType.Torpedo && aic && aic.Char.currTactic == AICharacter.Tactic.Separate)
            {
                return (int)(range + projSpeed + ss.ForwardVelocity().magnitude);
            }

            return range;
        }
    }
    public KeyCode key = KeyCode.Mouse0;

    protected float iconRefreshCount;

    public virtual void Start()
	{
		
	}

    /// <summary>
    /// Order each frame: end charged fire when its timer runs out, tick the cooldown, re-arm
    /// charging, save the charge state, then refresh the icon.
    /// </summary>
    public virtual void Update()
	{
        if (chargedFireCount > 0)
        {
            chargedFireCount -= Time.deltaTime;
            // A timed-out charged fire is forced to end, which adds the charged-fire cooldown;
            // clearing iconRefreshCount makes the icon update in this same frame.
            if (chargedFireCount <= 0)
            {
                EndChargedFire(true);
                HoldFire();
                iconRefreshCount = 0;
            }
        }

        if (currCoolDown > 0)
		{
			currCoolDown -= Time.deltaTime;
            // Warns the player once the spinal weapon's cooldown finishes with no charge running,
            // on the frame it crosses zero.
            if (pc && currCoolDown <= 0 && spinalMounted && chargeCount <= 0 && chargedFireCount <= 0)
            {
                string s = Lang.Get(6, 97) + " " + Lang.Get(0, 141) + "!";
                InfoPanelControl.inst.ShowWarning(s, 5, true);
            }
		}
		else
		{
            // Charging is re-armed only after the cooldown has fully elapsed and no charge or
            // charged fire is active.
            if (chargeCount <= 0 && chargedFireCount <= 0)
            {
                canChargeWeapon = true;
            }
		}

        if (saveWeaponChargingState && ss)
        {
            ss.savedChargedFireCount = chargedFireCount;
            ss.savedChargeCount = chargeCount;
            ss.savedCooldown = currCoolDown;
        }

        if (showCooldownIcon && pc)
        {
            // Throttles icon refreshes to one every 0.1 seconds.
            iconRefreshCount -= Time.deltaTime;
            if (iconRefreshCount <= 0)
            {
                UpdateIcon();
                iconRefreshCount = 0.1f;
            }
        }
	}

    protected void UpdateIcon()
    {
        // The icon is shown only during a plain cooldown, not while charging or in charged fire;
        // it is created once and then updated with the rounded remaining seconds.
        if (currCoolDown > 0 && chargeCount <= 0 && chargedFireCount <= 0)
        {
            string s = wRef.GetNameModified(rarity, 1);
            if (buffIconControl == null)
            {
                buffIconControl = BuffIcons.AddBuff(icon, 1, s, currCoolDown.ToString("0"), currCoolDown);
            }
            else
            {
                buffIconControl.UpdateInfo(s, currCoolDown.ToString("0"), currCoolDown);
            }
        }
        else
        {
            if (buffIconControl)
            {
                buffIconControl.End(false);
            }
        }
    }

    protected void MuzzleChargeFX()
    {
        muzzleFlash.Charge(muzzleFlashColor, chargeTime);
        if (extraMuzzleFlash != null)
        {
            for (int i = 0; i < extraMuzzleFlash.Length; i++)
            {
                extraMuzzleFlash[i].Charge(muzzleFlashColor, chargeTime);
            }
        }

    }

    protected void StopMuzzleChargeFX(bool stopSecondaryFX)
    {
        muzzleFlash.StopCharge(stopSecondaryFX);
        if (extraMuzzleFlash != null)
        {
            for (int i = 0; i < extraMuzzleFlash.Length; i++)
            {
                extraMuzzleFlash[i].StopCharge(stopSecondaryFX);
            }
        }
    }

    /// <summary>
    /// Only the main barrel's flash is passed true; extra barrels are passed false.
    /// </summary>
    protected virtual void MuzzleFireFX()
    {
        muzzleFlash.FlashFire(muzzleFlashColor, size.x, true);
        if (extraMuzzleFlash != null)
        {
            for (int i = 0; i < extraMuzzleFlash.Length; i++)
            {
                extraMuzzleFlash[i].FlashFire(muzzleFlashColor, size.x, false);
            }
        }
    }

    /// <summary>
    /// Does nothing here; EndChargedFire calls it with true after stopping the charge effects.
    /// </summary>
    protected virtual void StopMuzzleFireFX(bool forced)
    {
        
    }

    /// <summary>
    /// Only runs when turret modifiers add charge time. The damage the charge time is worth is
    /// spread over the shots of one charged fire, e.g. DPS 20 and mods.chargeTime 5 give 120;
    /// mods.chargedFireTime 2 over rateOfFire 0.5 is 4 shots, so 30 per shot; with wRef.damage 10
    /// the base boost is 1 + 3 = 4.
    /// </summary>
    protected void CalculateChargedFireBaseDamageBoost(TWeapon weap, WeaponStatsModifier mods)
    {
        if (mods.chargeTime > 0)
        {
            float chargeTimeDmg = weap.DPS(rarity) * (mods.chargeTime * 1.2f);
            float chargedFireTime = mods.chargedFireTime / weap.rateOfFire;
            float fluxChargeDmg = chargeTimeDmg / chargedFireTime;
            
            chargedBaseDamageBoost = (1 + fluxChargeDmg / wRef.damage);
            // AI ships outside the player's fleet get a further multiplier, e.g. level 10 at
            // difficulty 1 gives 1.2 + 10 × 0.03 = 1.5.
            if (aic && aic.Char is PlayerFleetMember == false)
            {
                chargedBaseDamageBoost *= 1.2f + (aic.Char.level * (0.02f + 0.01f * GameData.data.difficulty));
            }

            mods.weaponChargedBaseDamageBoost = chargedBaseDamageBoost;
        }
    }

    /// <summary>
    /// Turning drops to 40% while charging; EndChargedFire and HoldFire restore the base turn
    /// speed.
    /// </summary>
    protected void StartCharging()
    {
        ss.stats.turnSpeed = ss.baseTurnSpeed * 0.4f;
    }

    protected virtual void ScreenShake()
    {
        if (pc)
        {
            // Shake grows with damage, e.g. 100 damage gives 1.5.
            pc.ScreenShakeBig(damage * 0.015f, false);
        }
    }

    /// <summary>
    /// A spinal weapon spends up to three flux charges and any other weapon spends one. Each charge
    /// spent adds fluxDamageMod, e.g. base 4 with 2 charges at 0.5 gives 5.
    /// </summary>
    protected virtual void StartChargedFire()
    {
        chargedDamageBoost = chargedBaseDamageBoost;
        int charges;
        if (spinalMounted)
        {
            charges = ss.fluxChargeSys.ExpendUpToNCharges(3);
        }
        else
        {
            charges = ss.fluxChargeSys.ExpendCharge();
        }
        chargedDamageBoost += charges * fluxDamageMod;

        StopMuzzleChargeFX(false);
        MuzzleFireFX();
        ScreenShake();
    }

    protected virtual void EndChargedFire(bool forced)
    {
        // Runs when charged fire is still active or when forced; cooldown grows by
        // chargedFireCooldown but never past maxCooldownAllowed.
        if (chargedFireCount > 0 | forced)
        {
            currCoolDown += chargedFireCooldown;
            if (currCoolDown > maxCooldownAllowed)
            {
                currCoolDown = maxCooldownAllowed;
            }
            chargedFireCount = 0;
            ss.stats.turnSpeed = ss.baseTurnSpeed;
            chargedDamageBoost = chargedBaseDamageBoost;
            StopMuzzleChargeFX(true);
            StopMuzzleFireFX(true);
        }
    }

    /// <summary>
    /// Called by Fire every frame for charged weapons. The first call checks energy without
    /// spending it and starts charging. Later calls count the charge down, so charging advances
    /// only while Fire keeps being called. When the charge ends, the charged-fire window opens.
    /// Returns true only while that window is open.
    /// </summary>
    protected bool ChargedWeaponPass()
    {
        if (canChargeWeapon)
        {
            if (wRef.energyCost != 0 && wRef.energyCost * ss.energyMmt.energyMod(0) >
                ss.stats.currEnergy)
            {
                // Not enough mana
                if (pc)
                {
                    InfoPanelControl.inst.ShowWarning(Lang.Get(6, 45), 1);
                }
                return false;
            }
            else
            {
                chargeCount = chargeTime;
                canChargeWeapon = false;
                StartCharging();
                MuzzleChargeFX();
            }
        }

        if (chargeCount > 0)
        {
            chargeCount -= Time.deltaTime;
            if (chargeCount <= 0)
            {
                chargedFireCount = chargedFireTime;
                StartChargedFire();
            }
        }

        return chargedFireCount > 0;
    }

    /// <summary>
    /// Releasing during a charge cancels it and restores turning. Update re-arms charging once no
    /// cooldown remains. During charged fire only the charge effect stops, and firing continues
    /// until its timer ends.
    /// </summary>
    public virtual void HoldFire()
    {
        if (chargeTime > 0)
        {
            if (chargeCount > 0)
            {
                chargeCount = 0;
                StopMuzzleChargeFX(true);
                ss.stats.turnSpeed = ss.baseTurnSpeed;
            }
            if (chargedFireCount > 0)
            {
                StopMuzzleChargeFX(false);
            }
        }
    }

	public virtual void Fire(Transform target, bool buttonDown)
	{
        // A ship weapon whose energy factor is zero does nothing; drones skip this check.
        if (!isDrone && ss.energyMmt.valueMod(0) == 0)
        {
            return;
        }

        if (!loaded || weaponSlot == null)
        {
            Load(true);
        }

        // The delay is added only on a fresh press with no cooldown left.
        if (delayTime > 0 && currCoolDown <= 0 && buttonDown)
        {
            currCoolDown += wRef.rateOfFire * delayTime;
            if (currCoolDown > wRef.rateOfFire)
            {
                currCoolDown = wRef.rateOfFire;
            }
        }

        // Charged weapons go past this point only during the charged-fire window.
        if (chargeTime > 0)
        {
            if (ChargedWeaponPass() == false)
            {
                return;
            }
        }

		if (currCoolDown <= 0)
		{
			if (PayCost())
			{
				dmgMod = 1;
                tempTDmg = tDmg;
                
                if (isDrone == false)
				{
					// Ship and turret damage multipliers are combined per weapon type; drone shots
					// use the drone's own multiplier later instead.
					dmgMod = ss.DamageMod((int)wRef.type) * mods.DamageMod((int)wRef.type);

                    if (chargedFireCount > 0)
                    {
                        dmgMod *= chargedDamageBoost;
                    }

                    tempTDmg.critChance += mods.criticalChanceBonus;
                    tempTDmg.critDmgBonus += mods.criticalDamageBonus;
                    tempTDmg.armorPen += mods.armorPenBonus;

                    // Flux crit bonuses apply while the ship holds any flux charge; they are not
                    // spent here.
                    if (ss.fluxChargeSys.charges > 0)
                    {
                        tempTDmg = ss.stats.ApplyFluxCriticalBonuses(tempTDmg);
                    }
                }

                // Extra barrels?
                VerifyExtraShots(target);

                // Muzzle flash
                if (muzzleFlashColor != Color.black)
                {
                    muzzleFlash.FlashFire(muzzleFlashColor, flashSize, true);
                }

				// Spawns the projectile at the gun tip and keeps a reference in projControl, which
				// FireExtra also overwrites.
				GameObject projectileObj = Instantiate(projectileRef, gunTip.PosXZ(), gunTip.RotationXY());
				projControl = projectileObj.GetComponent<ProjectileControl>();
                projControl.Setup();
                projControl.target = target;
                // Energy weapons scale damage by the same energy factor that PayCost uses for
                // heat.
                if (isDrone == false && wRef.energyCost != 0)
                {
                    projControl.damage = damage * ss.energyMmt.valueMod(0);
                }
                else
                {
                    projControl.damage = damage;
                }

                if (isDrone == false)
				{
					projControl.damage *= dmgMod;
                    projControl.SetFFSystem(ss.ffSys);
                }
				else
                {
                    projControl.damage *= drone.dmgMod;
                    projControl.SetFFSystem(drone.ffSys);
				}

                audioS.PlayOneShot(audioToPlay, SoundSys.SFXvolume * (isDrone? 0.3f : 1) * audioMod);

                // Random.Range with integers excludes the upper bound, so the roll is 1 to 100; a
                // chance of 25 succeeds on 25 of those values.
                if (explodeBoostChance > 0 && UnityEngine.Random.Range(1, 101) <= explodeBoostChance)
                {
                    projControl.aoe = aoe * (1 + explodeBoost);
                    projControl.transform.localScale = size * 2 * sizeMod;
                    SoundSys.PlaySound(SoundSys.Sound.EnemySpecialAbility1, true);
                }
                else
                {
                    projControl.aoe = aoe;
                    projControl.transform.localScale = size * sizeMod;
                }
                
                projControl.tDmg = tempTDmg;
                projControl.impact = impact;
                projControl.speed = projSpeed;

                if (proximityDmgMod != 0)
                {
                    projControl.SetProximityDamageModifier(proximityDmgMod, range);
                }
                // A timed fuse sets the lifetime to reach the aim point, e.g. 60 units at speed 80
                // gives 0.75 seconds, then explodes.
                if (wRef.timedFuse)
                {
                    projControl.timeToDestroy = GetDistanceToAimPoint() / projSpeed;
                    projControl.explodeOnDestroy = true;
                }
                else
                {
                    // Otherwise the projectile lives long enough to cover range, or 0 when speed
                    // is 0.
                    projControl.timeToDestroy = projSpeed != 0 ? (float)range / (float)projSpeed : 0;
                    projControl.explodeOnDestroy = wRef.explodeOnMaxRange;
                }
                projControl.damageType = wRef.damageType;
                projControl.owner = mainParent;
                projControl.canHitProjectiles = wRef.canHitProjectiles;
                projControl.piercing = wRef.piercing;

                // Mines stay still and last 240 seconds.
                if (wRef.compType == WeaponCompType.MineObject)
                {
                    projControl.timeToDestroy = 240;
                    projControl.SetRbVelocity(Vector3.zero);
                }
                else if (isDrone == false && ss.stats.weaponStabilized)
                {
                    projControl.SetRbVelocity(ss.ForwardVelocity());
                }
                else
                {
                    projControl.SetRbVelocity(rbShip.velocity);
                }
                
				// With burst N a cycle has N+1 shots, e.g. burst 2: shots 1 and 2 use
				// shortCooldown and shot 3 sets the full rateOfFire and resets the count.
				if (wRef.burst == 0)
				{
					currCoolDown = wRef.rateOfFire;
				}
				else
				{
					burstCount++;
					if (burstCount == wRef.burst + 1)
					{
						currCoolDown = wRef.rateOfFire;
						burstCount = 0;
					}
					else
					{
						currCoolDown = wRef.shortCooldown;
					}
				}

                // At the end of a burst, if another full cooldown would not fit in the remaining
                // charged-fire time, the timer is cut so Update ends charged fire next frame.
                if (chargeTime > 0 && burstCount == 0 && wRef.rateOfFire > chargedFireCount)
                {
                    chargedFireCount = 0.001f;// end immediatly
                }

                // Runs after every main shot; FireExtra calls it after each extra-barrel shot too.
                ApplyProjectileMods();
            }
		}
	}

    /// <summary>
    /// Starts one coroutine per extra barrel. With alternate fire they are staggered by
    /// delayPortion × (i + 1); otherwise the delay is 0 and each coroutine fires before
    /// StartCoroutine returns.
    /// </summary>
    private void VerifyExtraShots(Transform target)
    {
        if (extraBarrels == null || extraBarrels.Length == 0)
        {
            return;
        }

        float extraDelayPortion = 0;
        if (alternateExtraFire)
        {
            extraDelayPortion = delayPortion;
        }

        for (int i = 0; i < extraBarrels.Length; i++)
        {
            StartCoroutine(FireExtra(target, extraBarrels[i], i, extraDelayPortion * (i + 1)));
        }
    }

    /// <summary>
    /// Repeats Fire's projectile setup for one extra barrel, reading dmgMod and tempTDmg when it
    /// runs. Drone shots here are not quieter, and mines last 300 seconds.
    /// </summary>
    IEnumerator FireExtra(Transform target, Transform barrelTrans, int barrelIndex, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // Muzzle flash
        if (muzzleFlashColor != Color.black)
        {
            extraMuzzleFlash[barrelIndex].FlashFire(muzzleFlashColor, flashSize, false);
        }

        GameObject projectileObj = Instantiate(projectileRef, barrelTrans.PosXZ(), barrelTrans.RotationXY());
        projControl = projectileObj.GetComponent<ProjectileControl>();
        projControl.Setup();
        projControl.target = target;
        if (isDrone == false && wRef.energyCost != 0)
        {
            projControl.damage = damage * ss.energyMmt.valueMod(0);
        }
        else
        {
            projControl.damage = damage;
        }

        if (isDrone == false)
        {
            projControl.damage *= dmgMod;
            projControl.SetFFSystem(ss.ffSys);
        }
        else
        {
            projControl.damage *= drone.dmgMod;
            projControl.SetFFSystem(drone.ffSys);
        }

        audioS.PlayOneShot(audioToPlay, SoundSys.SFXvolume * audioMod);

        if (explodeBoostChance > 0 && UnityEngine.Random.Range(1, 101) <= explodeBoostChance)
        {
            projControl.aoe = aoe * (1 + explodeBoost);
            projControl.transform.localScale = size * 2 * sizeMod;
            SoundSys.PlaySound(SoundSys.Sound.EnemySpecialAbility1, true);
        }
        else
        {
            projControl.aoe = aoe;
            projControl.transform.localScale = size * sizeMod;
        }

        projControl.tDmg = tempTDmg;
        projControl.impact = impact;
        projControl.speed = projSpeed;

        if (proximityDmgMod != 0)
        {
            projControl.SetProximityDamageModifier(proximityDmgMod, range);
        }
        if (wRef.timedFuse)
        {
            projControl.timeToDestroy = GetDistanceToAimPoint() / projSpeed;
            projControl.explodeOnDestroy = true;
        }
        else
        {
            projControl.timeToDestroy = (float)range / (float)projSpeed;
            projControl.explodeOnDestroy = wRef.explodeOnMaxRange;
        }

        projControl.damageType = wRef.damageType;
        projControl.owner = mainParent;
        projControl.canHitProjectiles = wRef.canHitProjectiles;
        projControl.piercing = wRef.piercing;

        if (wRef.compType == WeaponCompType.MineObject)
        {
            projControl.timeToDestroy = 300;
            projControl.SetRbVelocity(Vector3.zero);
        }
        else if (isDrone == false && ss.stats.weaponStabilized)
        {
            projControl.SetRbVelocity(ss.ForwardVelocity());
        }
        else
        {
            projControl.SetRbVelocity(rbShip.velocity);
        }

        ApplyProjectileMods();
    }

    protected virtual void ApplyProjectileMods()
    {
        
    }

    /// <summary>
    /// Players aim through the turret when it is manned, otherwise through their own aim. Turrets
    /// use their own aim point and other AI uses AIControl. Drones return the weapon's base range
    /// directly. Every other result is capped at range.
    /// </summary>
    protected float GetDistanceToAimPoint()
    {
        Vector3 aim;

        if (pc)
        {
            if (manned)
            {
                aim = wt.GetAimPoint();
            }
            else
            {
                aim = pc.GetAimPoint();
            }
        }
        else if(isDrone == true)
        {
            return wRef.range;
        }
        else if (wt != null)
        {
            aim = wt.GetAimPoint();
        }
        else
        {
            aim = aic.GetAimPoint();
        }

        float dist = Vector3.Distance(muzzleFlashTrans.position, aim);

        if (dist > range)
        {
            dist = range;
        }

        return dist;
    }

    /// <summary>
    /// Order matters: energy is checked before ammo and spent only after ammo is paid, so a failed
    /// ammo payment costs no energy. A missing ammo amount triggers one replication attempt and one
    /// retry. Drones pay nothing.
    /// </summary>
    protected bool PayCost()
    {
        if (isDrone)
        {
            return true;
        }

        // Pay cost
        if (wRef.energyCost != 0 && wRef.energyCost * ss.energyMmt.energyMod(0) > ss.stats.currEnergy)
        {
            // Not enough mana
            if (pc)
            {
                InfoPanelControl.inst.ShowWarning(Lang.Get(6, 45), 1);
            }
            return false;
        }

        if (ammoBuffer != null && ammoBuffer.PayAmmo(wRef.ammo.qnt) == false)
        {
            // Not enough Ammo, try to replicate
            if (cs.ReplicateAmmo(wRef.ammo.itemID) == false)
            {
                if (pc)
                {
                    InfoPanelControl.inst.ShowWarning(Lang.Get(6, 3), 1);
                }
                return false;
            }
            else
            {
                // Ammo replicated, try again
                if (ammoBuffer.PayAmmo(wRef.ammo.qnt) == false)
                {
                    if (pc)
                    {
                        InfoPanelControl.inst.ShowWarning(Lang.Get(6, 3), 1);
                    }
                    return false;
                }
            }
        }

        // Enough ammo, enough energy
        if (wRef.energyCost != 0)
        {
            ss.stats.currEnergy -= wRef.energyCost * ss.energyMmt.energyMod(0);
        }

        int slot = weaponSlotIndex;
        if (slot >= ss.weaponSlotHeat.Length || slot < 0)
        {
            Debug.Log("ERROR!");
            slot = 0;
        }

        if (wRef.energyCost == 0)
        {
            // Heat feeds on itself, e.g. heat 50 with heatGen 10 becomes 50 + 10 + 2 = 62.
            ss.weaponSlotHeat[slot] += heatGen + ss.weaponSlotHeat[slot] * 0.04f; // 4% of each shot's heat is added over heat
        }
        else
        {
            ss.weaponSlotHeat[slot] += heatGen * ss.energyMmt.valueMod(0) + ss.weaponSlotHeat[slot] * 0.04f; // 4% of each shot's heat is added over heat
        }

        // Heat is capped one unit above the slot's cap.
        if (ss.weaponSlotHeat[slot] > ss.slotHeatCap[slot] + 1)
        {
            ss.weaponSlotHeat[slot] = ss.slotHeatCap[slot] + 1;
        }

        return true;
    }

    protected float GetCurrEnergy()
    {
        // Drones report a fixed 100.
        if (isDrone)
        {
            // If this weapon is owned by a drone, we'll always have enough energy.
            return 100;
        }
        else
        {
            return ss.stats.currEnergy;
        }
    }

    /// <summary>
    /// Calculate the fire rate delay needed by each extra barrel.
    /// </summary>
    protected virtual void DefineBarrelDelayPortion()
    {
        delayPortion = 0;
        
        if (extraBarrels == null || extraBarrels.Length == 0)
        {
            return;
        }

        // Spreads the fire cycle across all barrels, capped so the whole stagger stays under 0.6
        // seconds, e.g. rateOfFire 2 with one extra barrel gives 1, clamped to 0.3.
        delayPortion = wRef.rateOfFire / (extraBarrels.Length + 1);
        delayPortion = Mathf.Clamp(delayPortion, 0, 0.6f / (extraBarrels.Length + 1));
    }

    /// <summary>
    /// Without forced, a loaded weapon returns at once. Forced calls rebuild every derived stat
    /// from wRef, the ship and the turret.
    /// </summary>
    public virtual void Load(bool forced)
	{
        if (loaded && forced == false)
        {
            return;
        }

        // The owner is two transform levels up; its "WeaponSlots" child holds the slot transforms.
        mainParent = transform.parent.parent;

        Transform weaponSlots = mainParent.Find("WeaponSlots");

        if (weaponSlotIndex >= weaponSlots.childCount || weaponSlotIndex < 0)
        {
            // Something wrong with index, fallback to first slot.
            weaponSlot = weaponSlots.GetChild(0);
        }
        else
        {
            weaponSlot = weaponSlots.GetChild(weaponSlotIndex);
        }

        rbShip = mainParent.GetComponent<Rigidbody>();
        ss = mainParent.GetComponent<SpaceShip>();

        float critDmgBonus = 0;
        float armorPenBonus = 0;

        if (ss != null)
        {
            critDmgBonus = ss.stats.weaponCritDamageBonus;
            armorPenBonus = ss.stats.armorPenBonus;
        }

        // Player weapons add critical-hit and critical-damage skill bonuses; AI weapons use the
        // alternate Dmg form and no skills.
        if (mainParent.CompareTag("Player"))
		{
			pc = mainParent.GetComponent<PlayerControl>();
			aic = null;

			damage = wRef.Dmg(rarity);
			// Crit damage starts at 2 plus bonuses, and the crit-hit skill value is scaled by 100.
			tDmg = new TDamage(wRef.Crit(false, ss) + PChar.SKMod(SK.CriticalHit) * 100,
				2 + critDmgBonus + PChar.SKMod(SK.CriticalDamage),
				wRef.armorPen + armorPenBonus,
				wRef.massKiller,
                wRef.canHitProjectiles
                );
		}
		else
		{
            pc = null;
			aic = mainParent.GetComponent<AIControl>();

			damage = wRef.Dmg(rarity, true);
			tDmg = new TDamage(wRef.Crit(false, ss), 2 + critDmgBonus, wRef.armorPen + armorPenBonus, wRef.massKiller, wRef.canHitProjectiles);
        }

        isDrone = ss == null;

        wt = weaponSlot.GetComponent<WeaponTurret>();

        chargeTime = wRef.chargeTime;
        chargedFireTime = wRef.chargedFireTime;
        chargedFireCooldown = wRef.chargedFireCooldown;
        sizeMod = 1;
        aoe = wRef.aoe;
        proximityDmgMod = wRef.proximityDmgMod;
        projSpeed = wRef.speed;

        // Ship bonuses come before turret modifiers so the turret's speed modifier acts on the
        // boosted speed.
        if (ss != null)
        {
            projSpeed += Mathf.RoundToInt(ss.stats.weaponProjectileSpeedBonus * wRef.boosterSpeedMod);
            proximityDmgMod += ss.stats.proximityDmgMod;
            aoe += ss.stats.aoeBonus;
        }

        // Turret path: the turret receives the final projectile speed and index, and its barrels,
        // manning, charge, flux, proximity, aoe and size modifiers are applied.
        if (wt != null)
		{
            wt.UpdateWeaponStatsModifier();
            mods = wt.weaponMods;
            projSpeed = mods.ApplyProjectileSpeedMod(projSpeed, wRef.boosterSpeedMod);
            wt.currWeaponSpeed = projSpeed; // Feedback the current projectile speed value to turret that owns this weapon.
            wt.active = true;
            wt.turretIndex = weaponSlotIndex;
            turretMounted = wt.turretIndex;

			if (weaponSlot.Find("GunTip"))
			{
				gunTip = weaponSlot.Find("GunTip");
			}
			else
			{
				gunTip = weaponSlot;
			}
			
			manned = wt.manned;
            extraBarrels = wt.extraBarrels;
            alternateExtraFire = wt.alternateFire;

            // Charged weapon
            chargeTime = chargeTime + mods.chargeTime;
            // Charged fire time and charged cooldown take the larger of the weapon and turret
            // values, while charge time adds them.
            if (mods.chargedFireTime > chargedFireTime)
            {
                chargedFireTime = mods.chargedFireTime;
            }
            if (mods.chargedFireCooldown > chargedFireCooldown)
            {
                chargedFireCooldown = mods.chargedFireCooldown;
            }

            CalculateChargedFireBaseDamageBoost(wRef, mods); // Will do, if only if this turret has Charge Time modifier.

            spinalMounted = wt.spinalMount;

            if (chargeTime > 0) // Will do, only if this turret has Charge Time modifier.
            {
                // Spinal mounts use the turret's flux modifier; other weapons use the
                // definition's.
                fluxDamageMod = WeaponStatsModifier.GetModifiedFluxDamageMod(spinalMounted?mods.fluxDamageMod:wRef.fluxDamageMod, wRef.space);
            }

            proximityDmgMod = proximityDmgMod + mods.proximityDmgMod;

            if (mods.massKiller)
            {
                tDmg.massKiller = true;
            }

            aoe = aoe + mods.aoeBonus;

            sizeMod = 1 + mods.sizeMod;
		}
		else
		{
            // Without a turret: default modifiers, no extra barrels, fire from the slot itself and
            // a neutral charge boost.
            mods = new WeaponStatsModifier();
            turretMounted = -1;
			gunTip = weaponSlot;
			manned = false;
            extraBarrels = null;
            chargedBaseDamageBoost = 1;

            if (chargeTime > 0) // Will do, only if this turret has Charge Time modifier.
            {
                fluxDamageMod = WeaponStatsModifier.GetModifiedFluxDamageMod(wRef.fluxDamageMod, wRef.space);
            }
		}

        // e.g. rateOfFire 1 with charged cooldown 1 gives 3, since 2 is below the floor;
        // rateOfFire 4 with cooldown 2 gives 6.
        maxCooldownAllowed = wRef.rateOfFire + chargedFireCooldown > 3 ? wRef.rateOfFire + chargedFireCooldown : 3;

        if (delayTime > 0)
        {
            maxCooldownAllowed += wRef.rateOfFire * delayTime;
        }

        audioS = transform.parent.GetComponent<AudioSource>();

        // Restores timers saved on the ship, blocks a new charge while any remain, and halves
        // turning if a charge or charged fire was in progress.
        if (mods.chargeTime > 0)
        {
            chargeCount = ss.savedChargeCount;
            chargedFireCount = ss.savedChargedFireCount;
            currCoolDown = ss.savedCooldown;
            if (currCoolDown > 0 || chargeCount > 0 || chargedFireCount > 0)
            {
                canChargeWeapon = false;
            }
            saveWeaponChargingState = true;

            if (chargeCount > 0 || chargedFireCount > 0)
            {
                ss.stats.turnSpeed = (ss.baseTurnSpeed) / 2;
            }
        }
        else
        {
            saveWeaponChargingState = false;
            currCoolDown = 0;
            burstCount = 0;
        }

        // Only player weapons with a cycle over 2 seconds show a cooldown icon.
        if (pc && wRef.rateOfFire + chargedFireCooldown > 2)
        {
            showCooldownIcon = true;
            icon = ObjManager.GetSprite("Sprites/" + wRef.spriteName);
        }
        else
        {
            showCooldownIcon = false;
        }

        // A drone's weapon reports the drone's owner as projectile owner and uses the unmodified
        // base range.
        if (isDrone)
		{
            drone = mainParent.GetComponent<Drone>();

            if (drone != null)
            {
                mainParent = mainParent.GetComponent<Drone>().owner;
            }

            range = wRef.range;
		}
		else
		{
            cs = ss.GetComponent<CargoSystem>();

            // Ship class numbers index the class table from 1. Flat bonuses are scaled by
            // boosterRangeMod, then the percentage, e.g. base 100 plus 20 × 0.5 gives 110, and 10%
            // × 0.5 gives 1.05, so 115.5 rounds to 116. A negative percentage is applied in full.
            float rangeBonus = GameDefinitions.shipClassDef[ss.shipClass - 1].weaponRangeBonus + ss.stats.weaponRangeBonus;
            range = Mathf.RoundToInt(wRef.range + (rangeBonus * wRef.boosterRangeMod));

            if (ss.stats.weaponRangeBonusPerc > 0)
            {
                rangeBonus = 1 + ss.stats.weaponRangeBonusPerc * wRef.boosterRangeMod;
            }
            else
            {
                rangeBonus = 1 + ss.stats.weaponRangeBonusPerc;
            }

            range = Mathf.RoundToInt(range * rangeBonus);
            range = mods.ApplyRangeMod(range, wRef.boosterRangeMod);

            heatGen = wRef.heatGen * (1 + ss.stats.weaponHeatMod) * (1 + mods.weaponHeatMod);

            if (aoe > 0)
            {
                explodeBoostChance = ss.stats.explodeBoostChance + mods.explodeBoostChance;
                explodeBoost = ss.stats.explodeBoost + mods.explodeBoost;
            }
            else
            {
                explodeBoostChance = 0;
            }

            // Weapons taking 4 or more space count as heavy.
            if (wRef.space >= 4)
            {
                damage = damage * (1 + ss.stats.heavyWeaponBonus);
            }
            else
            {
                damage = damage * (1 + ss.stats.lightWeaponBonus);
            }
        }

        // An existing MuzzleFlash child is reused so repeated loads do not stack effects; a new
        // one is placed at the gun tip.
        if (weaponSlot.Find("MuzzleFlash") == null)
		{
			GameObject muzzleFlashObj = Instantiate(ObjManager.GetObj("Effects/" + "MuzzleFlash"), weaponSlot);
			muzzleFlashObj.name = "MuzzleFlash";
			muzzleFlashTrans = muzzleFlashObj.transform;
			muzzleFlashTrans.position = gunTip.position;
			muzzleFlash = muzzleFlashTrans.GetComponent<MuzzleFlash>();
            muzzleFlash.Setup(mainParent.localScale.x, this);
		}
		else
		{
			muzzleFlashTrans = weaponSlot.Find("MuzzleFlash");
            muzzleFlash = muzzleFlashTrans.GetComponent<MuzzleFlash>();
            muzzleFlash.Setup(mainParent.localScale.x, this);
        }

        audioMod = 1;

        // Each extra barrel gets a clone of the main flash at its origin. Volume drops per barrel,
        // e.g. two extra barrels give 1/3 + 0.1 ≈ 0.43.
        if (extraBarrels != null)
        {
            extraMuzzleFlash = new MuzzleFlash[extraBarrels.Length];
            for (int i = 0; i < extraBarrels.Length; i++)
            {
                Transform mfTrans = extraBarrels[i].Find("MuzzleFlash");

                if (mfTrans == null)
                {
                    GameObject muzzleFlashObj = Instantiate(muzzleFlashTrans.gameObject, extraBarrels[i]);
                    mfTrans = muzzleFlashObj.transform;
                    mfTrans.localPosition = Vector3.zero;
                    muzzleFlashObj.name = "MuzzleFlash";
                }
                extraMuzzleFlash[i] = mfTrans.GetComponent<MuzzleFlash>();
                extraMuzzleFlash[i].Setup(mainParent.localScale.x, this);
            }

            if (extraBarrels.Length > 0)
            {
                audioMod = 1f / (extraBarrels.Length + 1) + 0.1f;
            }
        }

        DefineBarrelDelayPortion();

		// Flash color comes from the projectile's "Point light"; Fire skips flashes when the color
		// is black.
		if (projectileRef.transform.Find("Point light"))
		{
			muzzleFlashColor = projectileRef.transform.Find("Point light").GetComponent<Light>().color;
		}
		else
		{
			muzzleFlashColor = new Color(0.9f, 0.9f, 0.7f);
		}

        flashSize = size.y / 2;

        // Only weapons with an ammo item get a buffer; with none, PayCost skips ammo.
        if (wRef.ammo.itemID > -1)
        {
            ammoBuffer = mainParent.GetComponent<CargoSystem>().GetAmmoBuffer(wRef.ammo.itemID);
        }

        // Later checks override earlier ones: beams beat the damage-based mode, and repair weapons
        // override all.
        impact.mode = 0;
        impact.textMode = 1;
        if (damage >= 10)
        {
            impact.mode = 1;
        }

        if (wRef.rateOfFire < 0.5f || this is BeamWeapon)
        {
            impact.textMode = 2;
        }

        if (this is BeamWeapon)
        {
            impact.mode = 2;
        }

        if (wRef.damageType == DamageType.Repair)
        {
            impact.mode = 3;
            impact.textMode = 1;
        }

        loaded = true;
    }
	
    /// <summary>
    /// Raises the cooldown to at least overheatTime, adds the delay portion without a cap, cancels
    /// any charge and restarts the burst.
    /// </summary>
    public virtual void Overheat(float overheatTime)
    {
        if (overheatTime > currCoolDown)
        {
            currCoolDown = overheatTime;
        }
        if (delayTime > 0)
        {
            currCoolDown += wRef.rateOfFire * delayTime;
        }
        HoldFire();
        burstCount = 0;
    }

    /// <summary>
    /// Removes the cooldown icon so it does not outlive the weapon.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (buffIconControl)
        {
            BuffIcons.RemoveBuff(buffIconControl, true);
        }
    }
}
