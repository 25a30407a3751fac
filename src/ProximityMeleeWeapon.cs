/*
 * Deals continuous damage to every entity that stays inside the weapon's trigger. OnTriggerEnter
 * adds each entity once, with its first collider, to currCollisions and recalculates per-tick
 * damage, and OnTriggerExit removes it. Update ticks hitsPerSecond times a second to damage each
 * listed entity. It runs sound and particles while the list has entries, and notifies the owner
 * after each tick that hit something. ownerSS and impact come from MeleeWeaponControl, and
 * contacts are ignored until ownerSS is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProximityMeleeWeapon : MeleeWeaponControl
{
    /// <summary>
    /// Damage per tick before owner modifiers, not per second; at 20 hits per second, 5 gives 100
    /// per second.
    /// </summary>
    public float baseConstantDamage = 5f;
    public float hitsPerSecond = 20f;
    public AudioClip audioClip;
    [SerializeField] private List<MeleeCollisionEntity> currCollisions;
    private float count;
    private AudioSource audioS;
    private ParticleSystem particleS;
    private float currConstantDamage;

    protected override void Start()
    {
        base.Start();
        // The list is rebuilt at start, replacing any serialized entries.
        this.currCollisions = new List<MeleeCollisionEntity>();
        this.impact = new WeaponImpact(2, 2);
        this.audioS = this.transform.GetComponent<AudioSource>();
        if (this.audioS)
        {
            this.audioS.clip = this.audioClip;
        }

        // Requires a child named Particles that has a ParticleSystem.
        this.particleS = this.transform.Find("Particles").GetComponent<ParticleSystem>();
    }

    protected override void UpdateDamage()
    {
        base.UpdateDamage();

        // Recomputed whenever an entity is added, so it uses the owner's modifiers at that moment.
        this.currConstantDamage = this.baseConstantDamage * ownerSS.DamageMod(0);
        if (this.ownerSS.CompareTag("Player"))
        {
            // The SKMod(4) value is divided by hitsPerSecond so it spreads across ticks; for
            // example, 40 at 20 hits per second adds 2 per tick, and a PassiveLimited(1) of 10
            // then multiplies the total by 1.1.
            this.currConstantDamage += (PChar.SKMod(4) / this.hitsPerSecond);
            this.currConstantDamage *= (1f + (PChar.Char.PassiveLimited(1) * 0.01f));
        }
    }

    void Update()
    {
        count -= Time.deltaTime;
        // count starts at zero, so the first Update ticks immediately; later ticks are
        // 1/hitsPerSecond apart, which is 0.05 seconds at 20.
        if (count <= 0f)
        {
            bool applyImpact = false;
            if (this.currCollisions.Count > 0)
            {
                for (int i = 0; i < this.currCollisions.Count; i++)
                {
                    // Entries whose entity was destroyed compare as null and are removed from the
                    // list.
                    if (currCollisions[i].entity != null)
                    {
                        VerifyConstantAttack(this.currCollisions[i]);
                        applyImpact = true;
                    }
                    else
                    {
                        this.currCollisions.RemoveAt(i);
                    }
                }

                if (this.audioS)
                {
                    // Volume is refreshed every tick so it follows the current SFX volume.
                    this.audioS.volume = SoundSys.SFXvolume * 0.4f;
                    if (this.audioS.isPlaying == false)
                    {
                        this.audioS.Play();
                    }
                }
                this.particleS.Play();
            }
            else
            {
                if (this.audioS)
                {
                    if (this.audioS.isPlaying)
                    {
                        this.audioS.Stop();
                    }
                }
                this.particleS.Stop();
            }

            //This is where we can call that weird specific "After landing a hit" that some skills might care about
            if (applyImpact)
            {
                this.ownerSS.AfterDealingImpactDamage();
            }

            this.count = 1f / this.hitsPerSecond;
        }
    }

    private void VerifyConstantAttack(MeleeCollisionEntity targetCollision)
    {
        if(targetCollision == null || targetCollision.collider == null)
        {
            return;
        }

        // The hit point is the spot on the target's collider closest to the weapon.
        Vector3 hitPoint = targetCollision.collider.ClosestPoint(this.transform.position);

        float finalDamage;
        // dmgMode scales damage per target; an asteroid with dmgMode 0.25 takes 1.25 from a
        // 5-damage tick.
        finalDamage = this.currConstantDamage * targetCollision.dmgMode;
        if (targetCollision.entity.currHP > 0f)
        {
            targetCollision.entity.ApplyImpactDamage(finalDamage, TDamage.baseNone, DamageType.Normal, hitPoint, this.ownerSS.transform, this.impact, targetCollision.collider.transform.position);
        }
    }

    private bool ContainsCollision(Entity entity)
    {
        for(int i = 0; i < this.currCollisions.Count; i++)
        {
            if(this.currCollisions[i].entity == entity)
            {
                return true;
            }
        }

        return false;
    }

    private void RemoveCollision(Entity entity)
    {
        // Leaving through any collider of an entity drops that entity, even if another of its
        // colliders is still inside.
        for (int i = 0; i < this.currCollisions.Count; i++)
        {
            if (this.currCollisions[i].entity == entity)
            {
                this.currCollisions.RemoveAt(i);
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // Contacts before ownerSS is set are ignored, since both damage and the friendly fire
        // check read it.
        if(this.ownerSS == null)
        {
            return;
        }

        if (col.CompareTag("Projectile") || col.CompareTag("Drone"))
        {
            return;
        }

        Entity trans;
        if (col.CompareTag("Collider"))
        {
            // Colliders tagged Collider sit below their Entity, so the parents are walked up until
            // one is found.
            Transform pTr = col.transform.parent;
            trans = pTr.GetComponent<Entity>();
            while(trans == null && pTr != null)
            {
                pTr = pTr.parent;
                trans = pTr.GetComponent<Entity>();
            }
        }
        else
        {
            trans = col.transform.GetComponent<Entity>();
        }

        if (trans && this.ownerSS.ffSys.AllowHit(trans.ffSys, false) && this.ContainsCollision(trans) == false)
        {
            MeleeCollisionEntity mCol = new MeleeCollisionEntity(trans, col);
            if(trans is Asteroid)
            {
                mCol.dmgMode = 0.25f;
            }
            this.currCollisions.Add(mCol);
            // Damage is refreshed here so each new target is hit with the owner's current
            // modifiers.
            this.UpdateDamage();
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Projectile") || col.CompareTag("Drone"))
        {
            return;
        }

        Entity trans;
        if (col.CompareTag("Collider"))
        {
            Transform pTr = col.transform.parent;
            trans = pTr.GetComponent<Entity>();
            while (trans == null && pTr != null)
            {
                pTr = pTr.parent;
                trans = pTr.GetComponent<Entity>();
            }
        }
        else
        {
            trans = col.transform.GetComponent<Entity>();
        }

        if (trans)
        {
            this.RemoveCollision(trans);
        }
    }
}
