/*
 * Moves a projectile either by one impulse or, when homing, by steering toward a target each
 * physics step, and on trigger contact either applies damage directly or spawns an Explosion when
 * aoe is above zero. Update counts down its lifetime, retargets autoTargeting projectiles and
 * drops cloaked ship targets. Retargeting prefers drones and projectiles aimed at the owner when
 * canHitProjectiles is set, then the nearest enemy ship. FixedUpdate accelerates and turns homing
 * projectiles and keeps them at y = 0. Setup must run before SetRbVelocity, and ffSys must be set
 * before any hit because the friendly fire check reads it.
 */
using System;
using System.Linq;
using UnityEngine;

//This class controls Projectile behaviour
public class ProjectileControl : MonoBehaviour
{
    public float aoe;
    public TDamage tDmg;
    [HideInInspector] public Transform target;
    public float damage = 10.0f;
    public float speed = 60.0f;
    public float turnSpeed = 10.0f;
    /// <summary>
    /// Retarget countdown: Update only counts it down while it is positive and searches when it
    /// reaches zero, and FixedUpdate rearms it for homing autoTargeting projectiles that have no
    /// target.
    /// </summary>
    public float checkTargetCount;
    /// <summary>
    /// Countdown to the next cloak check of a homing target; Start sets the first one to a random
    /// value between 0.1 and 0.5 seconds.
    /// </summary>
    public float checkTargetStatusCount;
    /// <summary>
    /// Lifetime in seconds, decremented in Update; it also feeds remainingRangeModified, so the
    /// search radius shrinks as it runs down.
    /// </summary>
    public float timeToDestroy = 2.0f;
    public DamageType damageType = DamageType.Normal;
    public ObjectType explodeFxType = ObjectType.None; //If 'None' at start, will check AOE and fire 'ExplodeSmallFX'. If it's not 'None', will shoot that object.
    /// <summary>
    /// With explodeFxType None, aoe 8 gives ExplodeSmallFX and aoe 0 gives None, in which case
    /// ShowHitFX spawns nothing.
    /// </summary>
    public ObjectType ExplodeFxType
    {
        get
        {
            if (this.explodeFxType == ObjectType.None)
            {
                if (this.aoe > 0f)
                {
                    return ObjectType.ExplodeSmallFX;
                }
                else
                {
                    return ObjectType.None;
                }
            }
            else
            {
                return this.explodeFxType;
            }
        }
    }
    public bool homing;
    [Tooltip("Should it automatically get a new target when missing one?")]
    public bool autoTargeting; //Should it automatically get a new target when missing one?
    [HideInInspector] public Transform owner;
    public WeaponImpact impact;
    public FriendlyFireSystem ffSys;
    public bool canHitProjectiles;
    public bool canTrigger = true;
    public bool explodeOnDestroy;
    /// <summary>
    /// Number of extra hits the projectile survives; each hit with piercing above zero spends one
    /// and cuts damage by 10%. Example: piercing 2 and damage 10 give hits of 10, 9 and 8.1, and
    /// the third hit destroys the projectile.
    /// </summary>
    public int piercing;

    [Tooltip("Does this object have an 'Entity' component attached to it?")]
    public bool hasEntity = false; //Does this object have an 'Entity' component attached to it?

    //Proximity Damage
    protected Vector3 spawnPosition;
    [Tooltip("Close targets receive damage modified by this, no change when max range.")]
    protected float proximityDmgMod; //Close targets receive damage modified by this, no change when max range.
    protected float maxRange;

    float currSpeed;
    /// <summary>
    /// Search radius for retargeting: 1.5 times the distance covered at full speed over the
    /// remaining lifetime. For example, speed 60 with 2 seconds left gives 180.
    /// </summary>
    private float remainingRangeModified => (speed * this.timeToDestroy * 1.5f);

    /// <summary>
    /// Returns 1 when no modifier is set or the projectile has travelled maxRange or more; closer
    /// in, the bonus scales linearly. Example: proximityDmgMod 0.5, maxRange 100 and 20 travelled
    /// give 1 + 0.8 × 0.5 = 1.4.
    /// </summary>
    float ProximityDmgMod()
    {
        if(this.proximityDmgMod == 0f)
        {
            return 1f;
        }

        float currDist = Vector3.Distance(this.spawnPosition, transform.position);
        if (currDist < this.maxRange)
        {
            return 1f + ((1f - (currDist / this.maxRange)) * this.proximityDmgMod);
        }
        else
        {
            return 1f;
        }
    }
    Rigidbody rb;
    Entity entity;

    // Use this for initialization
    void Start()
    {
        // Setup may already have run if a spawner needed rb earlier, for example to call
        // SetRbVelocity.
        if(this.rb == null)
        {
            this.Setup();
        }

        // Resets canTrigger, which OnTriggerEnter clears after the final hit.
        canTrigger = true;

        if (homing)
        {
            // Homing projectiles start at 40% of speed and FixedUpdate ramps them up; for example,
            // speed 60 starts at 24, gains 24 per second and reaches full speed after about 1.5
            // seconds.
            currSpeed = 0.4f * speed;
            // A random first delay staggers the cloak checks of missiles fired together.
            this.checkTargetStatusCount = UnityEngine.Random.Range(0.1f, 0.5f);
        }
        else
        {
            // Non-homing projectiles get a single impulse and then fly on physics alone, since
            // FixedUpdate does nothing for them.
            rb.AddForce(transform.forward * speed, ForceMode.Impulse);
        }
    }

    public void Setup()
    {
        this.rb = this.GetComponent<Rigidbody>();
    }

    public void SetRbVelocity(Vector3 velocity)
    {
        this.rb.velocity = velocity;
    }
    public void SetProximityDamageModifier(float newProximityDmgMod, float newMaxRange)
    {
        this.spawnPosition = this.transform.position;
        this.proximityDmgMod = newProximityDmgMod;
        this.maxRange = newMaxRange;
    }

    public void SetFFSystem(FriendlyFireSystem ffSys)
    {
        this.ffSys = ffSys;
        // The projectile's own Entity only receives the same ffSys when hasEntity is set.
        if (this.hasEntity)
        {
            this.GetComponent<Entity>().ffSys = ffSys;
        }
    }

    //Targeting issues

    void FindNewTarget()
    {
        if (this.owner != null)
        {
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, this.remainingRangeModified, 512);
            Transform trans;
            SpaceShip script = this.owner.GetComponent<SpaceShip>();

            SpaceShip hitS;
            Transform nearT = null;
            // Only candidates closer than 9999 can win, and the nearest one is kept.
            float nearD = 9999f, currD;
            for (int i = 0; i < hitColliders.Length; i++)
            {
                trans = hitColliders[i].transform;
                // Colliders tagged Collider belong to a ship reached through
                // ColliderControl.ownerEntity, and distance is then measured to that ship's
                // transform.
                if (trans.CompareTag("Collider"))
                {
                    hitS = trans.GetComponent<ColliderControl>().ownerEntity as SpaceShip;
                    trans = hitS.transform;
                }
                else
                {
                    hitS = trans.GetComponent<SpaceShip>();
                }
                //If it isn't the owner, check if target is enemy, if true, check if target isn't cloaked and run Dist algorithm
                if (hitS != script && script.ffSys.TargetIsEnemy(hitS.ffSys) && hitS.IsCloaked == false)
                {
                    currD = Vector3.Distance(this.transform.position, trans.position);
                    if (currD < nearD)
                    {
                        nearD = currD;
                        nearT = trans;
                    }
                }
            }

            // When nothing qualifies, the current target stays unchanged.
            if (nearT != null)
            {
                this.target = nearT;
            }
        }
    }

    void FindNewSmallTarget()
    {
        if (this.owner != null)
        {
            int layerMask = 81920;
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, this.remainingRangeModified, layerMask, QueryTriggerInteraction.Collide);
            // Sorting by squared distance makes the first match in the loop the closest one.
            hitColliders = hitColliders.OrderBy(c => (this.transform.position - c.transform.position).sqrMagnitude).ToArray();

            Transform trans;
            Drone drone;
            ProjectileControl proj;
            // The loop stops as soon as target is set, and does not run at all if a target already
            // exists.
            for (int i = 0; i < hitColliders.Length && this.target == null; i++)
            {
                trans = hitColliders[i].transform;
                //CHECK DRONE
                if (trans.CompareTag("Drone"))
                {
                    drone = trans.GetComponent<Drone>();
                    // Only attackers aimed at this projectile's owner qualify, and repair drones
                    // and repair projectiles are skipped.
                    if (drone.target == this.owner && drone.isRepairDrone == false)
                    {
                        this.target = trans;
                    }
                }
                //CHECK PROJECTILES
                else if (trans.CompareTag("Projectile"))
                {
                    proj = trans.GetComponent<ProjectileControl>();
                    if (proj.target == this.owner && proj.damageType != DamageType.Repair)
                    {
                        this.target = trans;
                    }
                }
            }
        }
    }
    void Update()
    {
        // Destroy takes effect at the end of the frame, so the rest of Update still runs this
        // frame.
        timeToDestroy -= Time.deltaTime;
        if (timeToDestroy < 0f)
        {
            // explodeOnDestroy lets a projectile that timed out still show its hit effect and deal
            // area damage where it is.
            if (explodeOnDestroy)
            {
                ShowHitFX();
                CreateExplosion(transform.position);
                Destroy(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        //Check for target on this projectile only when it doesn't have a target
        if (this.autoTargeting && this.checkTargetCount > 0f)
        {
            this.checkTargetCount -= Time.deltaTime;
            if (this.checkTargetCount <= 0f)
            {
                // Drones and projectiles aimed at the owner are searched first, so an incoming
                // attacker is preferred over enemy ships.
                if (this.canHitProjectiles)
                {
                    FindNewSmallTarget();
                }

                //if you haven't locked a target that isn't a projectile/drone
                if (this.target == null)
                {
                    FindNewTarget();
                }
            }
        }

        //VERIFIES INTEGRITY OF TARGET FOR MISSILES - Remove cloaked ships as target
        if (this.homing && this.target != null)
        {
            this.checkTargetStatusCount -= Time.deltaTime;
            //Each ~0.6 seconds, verify status
            if (this.checkTargetStatusCount < 0f)
            {
                VerifyTargetStatus();
                this.checkTargetStatusCount = 0.6f;
            }
        }
    }

    void VerifyTargetStatus()
    {
        // Targets without a SpaceShip component, such as drones or projectiles, are never dropped
        // here.
        SpaceShip ss = this.target.GetComponent<SpaceShip>();
        if (ss && ss.IsCloaked)
        {
            this.target = null;
        }
    }

    void FixedUpdate()
    {
        if (homing)
        {
            if (currSpeed < speed)
            {
                currSpeed += (speed * 0.4f * Time.deltaTime);
            }

            // Velocity is overwritten every physics step, so the missile always flies exactly
            // along its facing at currSpeed.
            rb.velocity = transform.forward * currSpeed;

            if (target != null)
            {
                Quaternion rot = Quaternion.LookRotation(target.position - transform.position);
                // The turn rate is turnSpeed × 15 degrees per second; turnSpeed 10 gives 150.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, rot, Time.deltaTime * turnSpeed * 15f);
            }
            //If it's an auto targeting missile but can't find a target this physics frame, it can try again in a few moments
            else if(this.autoTargeting && this.checkTargetCount <= 0f)
            {
                // Update searches again after a random delay of 0.2 to 0.6 seconds.
                this.checkTargetCount = UnityEngine.Random.Range(0.2f, 0.6f);
            }

            //VERIFIES INTEGRITY OF POSITION Y
            if (transform.position.y != 0f)
            {
                // Keeps homing projectiles flat at y = 0 even when the target lies above or below
                // that height.
                transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Communication-tagged triggers never count as hits.
        if(canTrigger == false || other.CompareTag("Communication"))
        {
            return;
        }

        Entity hitEntity;
        // Child colliders tagged Collider resolve to their owning Entity through ColliderControl.
        if (other.CompareTag("Collider"))
        {
            hitEntity = other.GetComponent<ColliderControl>().ownerEntity;
        }
        else
        {
            hitEntity = other.GetComponent<Entity>();
        }

        if (hitEntity)
        {
            // Drones and projectiles can only be hit when canHitProjectiles is set.
            if (hitEntity.CompareTag("Drone") || hitEntity.CompareTag("Projectile"))
            {
                if (this.canHitProjectiles == false)
                {
                    return;
                }
            }
            //FRIENDLY FIRE CHECK
            if (this.ffSys.AllowHit(hitEntity.ffSys, true) == false)
            {
                return;
            }
        }
        else
        {
            // Objects without an Entity are passed through without effects or damage.
            return;
        }

        //HIT OBJECT
        ShowHitFX();

        // canTrigger is cleared because Destroy only happens at the end of the frame, and further
        // trigger contacts before then must be ignored.
        if (this.piercing <= 0)
        {
            canTrigger = false;
        }

        // With aoe, the hit itself deals no direct damage; the Explosion at the contact point
        // carries it.
        if (aoe > 0f)
        {
            CreateExplosion(other.ClosestPoint(transform.position));

            if (this.piercing <= 0)
            {
                Destroy(gameObject);
            }
            else
            {
                this.RegisterPiercing();
            }
        }
        else
        {
            // Targets already at 0 HP take no damage, but still end the projectile or consume a
            // piercing charge.
            if (hitEntity.currHP > 0f)
            {
                hitEntity.Apply_Damage(
                    this.damage * this.ProximityDmgMod(),
                    this.tDmg,
                    this.damageType,
                    other.ClosestPoint(transform.position),
                    this.owner,
                    this.impact);
            }

            // When entity is held, its Die handles the end of the projectile instead of Destroy or
            // piercing.
            if (this.entity != null)
            {
                this.entity.Die();
            }
            else
            {
                if (this.piercing <= 0)
                {
                    Destroy(gameObject);
                }
                else
                {
                    this.RegisterPiercing();
                }
            }
        }
    }

    private void RegisterPiercing()
    {
        this.piercing--;
        //The more this piercing weapon goes through things, the weaker it becomes
        this.damage *= 0.9f;
    }

    /// <summary>
    /// The effect spawns 2 units above the projectile and is scaled to half the aoe; for example,
    /// aoe 8 gives scale 4.
    /// </summary>
    void ShowHitFX()
    {
        if (this.ExplodeFxType != ObjectType.None)
        {
            Transform inst = GameManager.instance.SpawnFX(this.ExplodeFxType, this.transform.position + new Vector3(0, 2, 0), true);
            inst.localScale = Vector3.one * (this.aoe / 2f);
        }
    }

    void CreateExplosion(Vector3 pos)
    {
        GameObject g = Instantiate(ObjManager.GetProj("Projectiles/Explosion"), pos, this.transform.rotation);
        Explosion expScript = g.GetComponent<Explosion>();

        // Raises aoe to at least 6 and keeps that value on the projectile, so later hit effects of
        // a piercing projectile also scale from it.
        if(this.aoe < 6f)
        {
            this.aoe = 6f;
        }

        expScript.aoe = this.aoe;
        // The proximity bonus is applied at explosion time, from the distance travelled so far.
        expScript.damage = damage * this.ProximityDmgMod();
        expScript.damageType = damageType;
        expScript.tDmg = this.tDmg;
        expScript.canHitProjectiles = this.canHitProjectiles;
        expScript.owner = this.owner;

        expScript.Setup(0.6f);
    }

}
