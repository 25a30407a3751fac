/*
 * Fires a continuous hitscan beam. Fire raycasts from the gun tip on each call and moves an
 * end-point object to the first valid hit, or to full range on a miss. Energy, heat and damage
 * apply only on calls where the cooldown has run out. While drawBeam is set, Update draws the beam
 * from the muzzle to that end point with a flickering width; HoldFire clears it and stops the
 * sound and flash. Load builds the end points, the width range, the friendly-fire owner and any
 * extra-barrel beams, and Fire, HoldFire and Update call it when the weapon is not loaded.
 */
using UnityEngine;

public class BeamWeapon : Weapon
{
	public LaserBeam baseLaserBeamObject;

    private LaserBeam laserBeamObject; //instantiated version of baseLaserBeamObject
    #region laser beam stuff
    /// <summary>
    /// Set by Fire and cleared by HoldFire; Update draws the line renderers only while it is true,
    /// so the beam stays visible between damage ticks.
    /// </summary>
    private bool drawBeam;

    private GameObject beamDest;
    private GameObject[] extraBeamDest;
    private LineRenderer lineRenderer;
    private LineRenderer[] extraLineRenderer;
    private AudioSource beamAudio;
    /// <summary>
    /// Limits the one-shot fire sound to once per continuous burst; HoldFire resets it.
    /// </summary>
    private bool played;
    private float beamWidthMin;
    private float beamWidthMax;
    private float beamWidth;
    /// <summary>
    /// Width multiplier for Repair beams only, recomputed on each Fire: five times the target's x
    /// scale, so scale 2 gives 10, or 10 when there is no target.
    /// </summary>
    private float bigBeamWidth;
    /// <summary>
    /// Seconds during which Fire refuses to shoot; Overheat sets it and Update counts it down.
    /// </summary>
    private float overheatCooldown;

    Entity otherEntity;

    /// <summary>
    /// The ship, or the drone when isDrone, whose friendly-fire system decides what GetRaycast may
    /// hit; it is assigned in Load, so Load must run before any raycast.
    /// </summary>
    Entity ownerFFEntity;
    #endregion

    public override void Start()
	{
		base.Start();
	}

    /// <summary>
    /// Walks along the barrel's flat forward direction and skips hits that are not allowed targets.
    /// Each skipped hit shortens the remaining range by its distance and restarts the ray 0.01
    /// units past the hit point, so total travel stays within range. A hit without an Entity is
    /// always passed through. A trigger counts only as a projectile on a weapon that can hit
    /// projectiles. A solid collider counts when the friendly-fire check allows it, and a Repair
    /// beam accepts anything but its owner.
    /// </summary>
    private RaycastHit GetRaycast(Transform trans)
    {
        bool didPass = false;
        RaycastHit rcHit;

        var startPos = trans.PosXZ();
        float restRange = this.range;
        
        do
        {
            //check for hit
            if (Physics.Raycast(startPos, trans.ForwardXZ() * this.range, out rcHit, restRange, this.layerMask, this.triggerInteract))
            {
                //if hit something, check if it's valid
                var entity = rcHit.transform.GetComponent<Entity>();
                if (entity)
                {
                    if (rcHit.collider.isTrigger)
                    {
                        //if it's a trigger collider, check for projectile hit
                        if (this.wRef.canHitProjectiles && entity.CompareTag("Projectile"))
                        {
                            if (ownerFFEntity.ffSys.AllowHit(entity.ffSys, false))
                                return rcHit;
                        }
                    }
                    else
                    {
                        //if it's not a trigger, hit regular collider, check for drone hit
                        if (this.wRef.canHitProjectiles || !entity.CompareTag("Drone"))
                        {
                            //if repair, hit anything but the owner, or allow FF as normal
                            if ((wRef.damageType == DamageType.Repair && entity != ownerFFEntity) || ownerFFEntity.ffSys.AllowHit(entity.ffSys, true))
                                return rcHit;
                        }
                    }
                }

                //reduce restRange by traveled range
                restRange -= rcHit.distance;
                //set startPos to the hit pos (slightly forward)
                startPos = rcHit.point + trans.ForwardXZ() * 0.01f;
            }
            else
            {
                //if didn't hit anything, done
                didPass = true;
            }
        }
        while (!didPass);

        // Reached only after a raycast missed, so rcHit has a null collider and callers treat the
        // beam as unobstructed, even if it passed through skipped hits first.
        return rcHit;
    }
	
    protected override void EndChargedFire(bool forced)
    {
        base.EndChargedFire(forced);
    }

    #region Misc
    protected override void MuzzleFireFX()
    {
        muzzleFlash.ContinuousFire(muzzleFlashColor, flashSize);
        if (extraMuzzleFlash != null)
        {
            for (int i = 0; i < extraMuzzleFlash.Length; i++)
                extraMuzzleFlash[i].ContinuousFire(muzzleFlashColor, flashSize, false);
        }
    }

    protected override void StopMuzzleFireFX(bool forced)
    {
        // Beams with no charge time always stop the flash in forced mode.
        if (chargeTime <= 0f)
            forced = true;

        muzzleFlash.StopContinuousFire(forced);
        if (extraMuzzleFlash != null)
        {
            for (int i = 0; i < extraMuzzleFlash.Length; i++)
                extraMuzzleFlash[i].StopContinuousFire(forced);
        }
    }

    protected override void ScreenShake()
    {
        // Shake strength scales with damage, so 50 damage gives 0.5; it happens only when a player
        // controller is present.
        if (pc) pc.ScreenShakeBig(damage * 0.01f);
    }

    #endregion

    public override void Fire(Transform target, bool buttonDown)
    {
        // Stops when the ship's energy-management value for slot 0 is zero (drones skip this test)
        // or when beamDest, which Load creates, does not exist yet.
        if ((!isDrone && ss.energyMmt.valueMod(0) == 0f) || beamDest == null)
        {
            //stop here if the ship can't fire (basically it doesn't have weapon energy at all or if it has no more overheat)
            return;
        }

        if (!loaded || weaponSlot == null)
            Load(true);

        // Charged beams go no further until the base weapon's charge check passes.
        if (chargeTime > 0 && !ChargedWeaponPass())
        {
            return;
        }

        float energyMod = 1f;
        float weaponHeatMod = 1f;

        if (!isDrone)
        {
            energyMod = ss.energyMmt.energyMod(0);

            // Player ships get a skill-based cost reduction subtracted from 1, so a result of 0.2
            // makes the beam cost 80% of its energy.
            if (pc != null)
                energyMod *= 1f - PChar.SKMod(44);

            weaponHeatMod = ss.energyMmt.valueMod(0);
        }
        
        // Lacking energy or being overheated turns the beam off through HoldFire. The 0.6 cooldown
        // is written only when not overheating, so the overheat pause is left alone.
        if (wRef.energyCost * energyMod > GetCurrEnergy() || overheatCooldown > 0f)
        {
            if (overheatCooldown <= 0f)
                currCoolDown = 0.6f; //needs to be set here to cut on what shows 
            HoldFire();

            return;
        }

        // While the cooldown is above rateOfFire (for example the 0.6 above against a rate of
        // 0.2), nothing is drawn. Between rateOfFire and zero the beam is drawn but deals no
        // damage.
        if (currCoolDown > wRef.rateOfFire)
            return;

        drawBeam = true;
        muzzleFlash.ContinuousFire(muzzleFlashColor, flashSize);

        if (chargeTime > 0)
            ScreenShake();

        if (target != null)
            bigBeamWidth = 5 * target.localScale.x;
        else
            bigBeamWidth = 10;

        Collider firstCollider = null;

        // Only the primary beam's first valid hit takes damage below.
        RaycastHit rcHit = GetRaycast(gunTip);

        if (rcHit.collider != null)
        {
            firstCollider = rcHit.collider;

            beamDest.transform.position = rcHit.point;
            beamDest.transform.rotation = gunTip.rotation;

            dmgMod = 1f;
            tempTDmg = tDmg;
            // On any hit, dmgMod resets to 1 and tempTDmg to tDmg; ship modifiers and critical
            // bonuses are added only on damage ticks of a non-drone weapon.
            if (!isDrone && currCoolDown <= 0)
            {
                dmgMod = ss.DamageMod((int)wRef.type) * mods.DamageMod((int)wRef.type);
                if (chargedFireCount > 0) dmgMod *= chargedDamageBoost;

                //tDmg like regular weapon
                tempTDmg.critChance += mods.criticalChanceBonus;
                tempTDmg.critDmgBonus += mods.criticalDamageBonus;

                tempTDmg.armorPen += mods.armorPenBonus;

                //if the ship has any flux critical charge
                if (ss.fluxChargeSys.charges > 0)
                    tempTDmg = ss.stats.ApplyFluxCriticalBonuses(tempTDmg);
            }
        }
        else
        {
            // On a miss the end point sits at full range along the flat forward direction.
            beamDest.transform.position = gunTip.PosXZ();
            beamDest.transform.Translate(gunTip.ForwardXZ() * range, Space.World); //here go the max range
        }

        // Must run before currCoolDown is reset below, because extra barrels deal damage only
        // while it is still zero or less.
        VerifyExtraShots(currCoolDown);

        if (currCoolDown <= 0f)
        {
            if (!played)
            {
                if (SoundSys.SFXvolume > 0 && audioToPlay != null)
                    audioS.PlayOneShot(audioToPlay, SoundSys.SFXvolume);

                played = true;
            }

            // The beam sound starts once and keeps playing until HoldFire stops it; Repair beams
            // have no beamAudio, so they never play it.
            if (beamAudio != null && !beamAudio.isPlaying)
            {
                beamAudio.volume = SoundSys.SFXvolume;

                if (SoundSys.SFXvolume > 0)
                    beamAudio.Play();
            }

            if (!isDrone)
            {
                ss.stats.currEnergy -= wRef.energyCost * energyMod;
                // Slot heat rises by heatGen, scaled by the same modifier that scales the damage
                // below.
                ss.weaponSlotHeat[(int)weaponSlotIndex] += heatGen * weaponHeatMod;
            }
            else
            {
                // Drones pay no energy or heat and use their own damage modifier.
                dmgMod = drone.dmgMod;
            }

            // Restarts the tick timer, so the next damage tick waits until it runs down again.
            currCoolDown = wRef.rateOfFire;

            if (firstCollider != null)
            {
                // A collider tagged Collider belongs to a larger entity, which is reached through
                // ColliderControl.
                if (firstCollider.CompareTag("Collider"))
                {
                    otherEntity = firstCollider.GetComponent<ColliderControl>().ownerEntity;
                }
                else
                {
                    otherEntity = firstCollider.GetComponent<Entity>();
                }

                if (otherEntity != null)
                {
                    // Dead targets take no more damage, though the beam still ends on them.
                    if (otherEntity.currHP > 0f)
                    {
                        otherEntity.Apply_Damage(
                            damage * weaponHeatMod * dmgMod,
                            tempTDmg,
                            wRef.damageType,
                            beamDest.transform.position,
                            mainParent,
                            impact);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raycasts one extra barrel the way the primary beam does, moves that barrel's own end point
    /// and keeps its flash on. Damage uses the plain tDmg without the crit or armor bonuses, and
    /// the dmgMod left by the primary shot.
    /// </summary>
    void FireExtra(Transform barrelTrans, int barrelIndex, bool dealDamage)
    {
        float weaponHeatMod = ss.energyMmt.valueMod(0);

        Collider firstCollider = null;

        RaycastHit rcHit = GetRaycast(barrelTrans);

        if (rcHit.collider != null)
        {
            firstCollider = rcHit.collider;

            extraBeamDest[barrelIndex].transform.position = rcHit.point;
            extraBeamDest[barrelIndex].transform.rotation = barrelTrans.rotation;
        }
        else
        {
            extraBeamDest[barrelIndex].transform.position = barrelTrans.PosXZ();
            extraBeamDest[barrelIndex].transform.Translate(barrelTrans.ForwardXZ() * range, Space.World);
        }

        extraMuzzleFlash[barrelIndex].ContinuousFire(muzzleFlashColor, flashSize, false);

        if (dealDamage && firstCollider != null)
        {
            if (firstCollider.CompareTag("Collider"))
            {
                otherEntity = firstCollider.GetComponent<ColliderControl>().ownerEntity;
            }
            else
            {
                otherEntity = firstCollider.GetComponent<Entity>();
            }

            if (otherEntity != null)
            {
                if (otherEntity.currHP > 0f)
                {
                    otherEntity.Apply_Damage(
                        damage * weaponHeatMod * dmgMod,
                        tDmg,
                        wRef.damageType,
                        extraBeamDest[barrelIndex].transform.PosXZ(),
                        mainParent,
                        impact);
                }
            }
        }
    }
    //we could instead use the W1X0K's orbital laser way of doing it, but this way it's a bit more expensive (more rays) but more consistent and visually coherent
    //(by using many raycasts and seeing if they are all different, we can split damage for multiple barrels, meanwhile using trajectory rays like the orbital laser would not be as consistent) 
    void VerifyExtraShots(float currWeaponCooldown)
    {
        //note that smaller beams do not damage entities if they are not hitting the primary beam
        if (extraBarrels != null && extraBarrels.Length > 0)
        {
            // The index ties each barrel to its end point, flash and line renderer in the arrays
            // built by Load.
            for (int i = 0; i < extraBarrels.Length; i++)
            {
                FireExtra(extraBarrels[i], i, currWeaponCooldown <= 0f);
            }
        }
    }

    public override void HoldFire()
    {
        if (!loaded || weaponSlot == null)
            Load(true);

        drawBeam = false;
        lineRenderer.enabled = false;
        if (extraLineRenderer != null)
        {
            for (int i = 0; i < extraLineRenderer.Length; i++)
                extraLineRenderer[i].enabled = false;
        }

        // Non-forced stop, which StopMuzzleFireFX still forces for uncharged beams.
        StopMuzzleFireFX(false);

        if (beamAudio != null)
            beamAudio.Stop();

        // Reset so the next burst plays the one-shot sound again.
        played = false;

        base.HoldFire();
    }

    public override void Update()
    {
        if (!loaded || weaponSlot == null)
            Load(true);

        base.Update();

        // Counts the overheat pause down each frame; it can end slightly below zero, which Fire
        // treats as finished.
        if (overheatCooldown > 0)
            overheatCooldown -= Time.deltaTime;

        if (drawBeam)
        {
            lineRenderer.SetPosition(0, muzzleFlashTrans.PosXZ());
            lineRenderer.SetPosition(1, beamDest.transform.position);

            // A random width each frame between the bounds set in Load makes the beam flicker;
            // equal bounds (zero variation) give a fixed width of 1.
            if (beamWidthMin != beamWidthMax)
            {
                beamWidth = Random.Range(beamWidthMin, beamWidthMax);
            }
            else
            {
                beamWidth = 1f;
            }

            if (wRef.damageType == DamageType.Repair)
            {
                // Repair beams are widened by bigBeamWidth, so a width of 2 and a target at scale
                // 2 give 20.
                beamWidth *= bigBeamWidth;
            }

            lineRenderer.startWidth = beamWidth;
            lineRenderer.endWidth = beamWidth;
            lineRenderer.enabled = true;

            if (extraLineRenderer != null)
            {
                for (int i = 0; i < extraLineRenderer.Length; i++)
                {
                    // Extra beams start at their own barrel rather than the muzzle flash and share
                    // the primary width.
                    extraLineRenderer[i].SetPosition(0, extraBarrels[i].PosXZ());
                    extraLineRenderer[i].SetPosition(1, extraBeamDest[i].transform.position);
                    extraLineRenderer[i].startWidth = beamWidth;
                    extraLineRenderer[i].endWidth = beamWidth;
                    extraLineRenderer[i].enabled = true;
                }
            }
        }
        else
        {
            if (lineRenderer != null)
            {
                lineRenderer.enabled = false;
            }
            if (extraLineRenderer != null)
            {
                for (int i = 0; i < extraLineRenderer.Length; i++)
                {
                    //if extraLineRenderer not destroyed
                    if (extraLineRenderer[i] != null)
                    {
                        extraLineRenderer[i].enabled = false;
                    }
                }
            }
        }
    }

	protected override void DefineBarrelDelayPortion()
    {
		delayPortion = 0f;
	}
	
    public override void Load(bool forced)
	{
		// A loaded weapon reloads only when forced; Fire, HoldFire and Update force it when
		// weaponSlot is missing.
		if (loaded && !forced)
			return;
		
		base.Load(forced);
		
        // Beams draw 1.5 times larger, with size.y * sizeMod capped at 18. With size.y 16 and
        // sizeMod 1, sizeMod becomes 1.5, and since 24 exceeds 18 it drops to 1.125.
        sizeMod *= 1.5f;
		
		if (size.y * sizeMod > 18)
			sizeMod = 18 / size.y;

		// Each Load makes a new copy of the beam settings; OnDestroy destroys the copy held last.
		laserBeamObject = Instantiate(baseLaserBeamObject);

		//different from the projectile system (where the target emits the beam), this is a raycast system, hence no need to worry about different targets
        lineRenderer = GetComponent<LineRenderer>();

        // Width bounds around the scaled size: a scaled size of 3 with variation 0.2 gives 2.4 to
        // 3.6.
        beamWidthMin = size.y * (1 - laserBeamObject.beamWidthVariation) * sizeMod;
        beamWidthMax = size.y * (1 + laserBeamObject.beamWidthVariation) * sizeMod;
		lineRenderer.startWidth = size.y * sizeMod;
		lineRenderer.endWidth = size.y * sizeMod;

		if (laserBeamObject.material != null) 
		{
			lineRenderer.material = laserBeamObject.material;
		}

        // beamDest survives reloads and is only reparented to mainParent.
        if (beamDest == null)
        {
            beamDest = new GameObject("Beam Weapon target");
            beamDest.transform.position = Vector3.zero;
        }
        beamDest.transform.SetParent(mainParent);

        beamAudio = GetComponent<AudioSource>();

        flashSize = size.y * sizeMod;

        // Drones use the unscaled size for their flash and their own entity for friendly fire.
        if (isDrone)
        {
            flashSize = size.y;
            ownerFFEntity = drone;
        }
        else
            ownerFFEntity = ss;

        if (flashSize > 10f)
            flashSize = 10f;

        if (wRef.damageType == DamageType.Repair)
            beamAudio = null;

        muzzleFlashColor = laserBeamObject.beamColor;

        if (extraBarrels != null && extraBarrels.Length > 0)
        {
            // Each extra barrel weakens the beams: two barrels give 0.83^2 = 0.6889, which shrinks
            // the maximum width and the flash size.
            float weakenMod = Mathf.Pow(0.83f, extraBarrels.Length);

            beamWidthMax *= weakenMod;
            flashSize *= weakenMod;

            // Clears the end points and renderers from an earlier Load before the arrays are
            // rebuilt.
            DestroyExtraBarrelObjects();

            int extraLength = extraBarrels.Length;

            extraBeamDest = new GameObject[extraLength];
            extraLineRenderer = new LineRenderer[extraLength];

            for (int i = 0; i < extraLength; i++)
            {
                extraBeamDest[i] = new GameObject("Extra Beam Weapon target");
                extraBeamDest[i].transform.SetParent(extraBarrels[i]);
                extraBeamDest[i].transform.position = Vector3.zero;

                // Each extra barrel gets its own line renderer object, parented to the barrel,
                // with the main beam's material.
                GameObject newLineObj = Instantiate(ObjManager.GetObj("Crafting/LineRenderer"), extraBarrels[i].transform);
                extraLineRenderer[i] = newLineObj.GetComponent<LineRenderer>();
                extraLineRenderer[i].startWidth = size.y * sizeMod;
                extraLineRenderer[i].endWidth = size.y * sizeMod;

                extraLineRenderer[i].material = lineRenderer.material;
            }
        }
        else
        {
            extraBeamDest = null;
            extraLineRenderer = null;
        }

        //manual mode set
        if (wRef.canHitProjectiles)
        {
            // Beams that can hit projectiles make the raycast report trigger colliders, and
            // replace the default mask with one that leaves out only layer 1.
            triggerInteract = QueryTriggerInteraction.Collide;
            layerMask = ~(1 << 1);
        }

        if (spinalMounted && damage >= 4)
        {
            impact.mode = 4;
        }
    }

    /// <summary>
    /// Destroys what the arrays hold and nulls them, so a second call does nothing.
    /// </summary>
    void DestroyExtraBarrelObjects()
    {
        if (extraBeamDest != null)
        {
            for (int i = 0; i < extraBeamDest.Length; i++)
            {
                Destroy(extraBeamDest[i]);
            }
            extraBeamDest = null;
        }

        if (extraLineRenderer != null)
        {
            for (int i = 0; i < extraLineRenderer.Length; i++)
            {
                Destroy(extraLineRenderer[i]);
            }
            extraLineRenderer = null;
        }
    }

    protected override void OnDestroy()
    {
        Destroy(beamDest);
        Destroy(laserBeamObject);

        DestroyExtraBarrelObjects();

        base.OnDestroy();
    }

    /// <summary>
    /// Copies the cooldown left by base.Overheat into overheatCooldown, which Fire checks and
    /// Update counts down, keeping the beam off for that long.
    /// </summary>
    public override void Overheat(float overheatTime)
    {
        base.Overheat(overheatTime);

        //BeamWeapon uses this as overheat duration and rate of fire at the same time
        overheatCooldown = currCoolDown;
    }

    /// <summary>
    /// Ignore by default, so trigger colliders such as projectiles are invisible to the beam until
    /// Load switches to Collide.
    /// </summary>
    QueryTriggerInteraction triggerInteract = QueryTriggerInteraction.Ignore;

    int layerMask = -16385;
}
