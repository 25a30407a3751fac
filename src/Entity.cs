/*
 * Models a damageable physics object: incoming hits are scaled by defense, crits, mass and innate
 * reduction, then change currHP, spawn hit effects, show floating numbers and refresh a lazily
 * created health bar. When health reaches about zero, Die runs once, dropping loot only if the
 * player dealt enough of the damage. Collisions at speed turn into impact damage on this entity,
 * and mouse hover or click makes it the player's target. Subclasses change death, bar and
 * collision behaviour through the virtual hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public class Entity : MonoBehaviour
{
    [Header("References")]
    public GameObject singleHitFX;
    public GameObject bigHitFX; 
    public GameObject beamHitFX;
    public GameObject repairFX;
    public GameObject destroyFX;
    public List<LootStruct> loots;
    public GameObject HPBar;
    public HPBarControl hpBarControl;
    public float baseDrag = 0.5f;
    public float innateDR = 0f;
    public FriendlyFireSystem ffSys;

    [Header("Stats")]
    public float baseHP = 100f;
    public float currHP = -2f;
    protected const int textDmgNormal = 16;
    protected const int textDmgBig = 26;

    protected int playSoundCont = 1;
    public Rigidbody rb;
    protected GameObject baseHPBar;
    protected GameObject currCanvas;
    protected int dmgTextSize = textDmgNormal;
    [HideInInspector] public float impactDefense = 0f;
    [HideInInspector] public float impactOffense = 0f;
    [HideInInspector] public float dmgByPlayer = 0f;
    protected float mouseOverTime = -1f;
    protected bool died = false;

    /// <summary>
    /// The cast truncates, so a local x scale of 2.7 gives size class 2.
    /// </summary>
    public virtual int sizeClass{ get { return (int)transform.localScale.x; } }

    protected virtual void Start ()
    {
        currCanvas = GameObject.FindGameObjectWithTag ("MainCanvas");
        rb = GetComponent<Rigidbody>();
    }
       
    public void SetDrag(float value) {
        rb.drag = baseDrag + value;
    }
    
    /// <summary>
    /// Scales with the square root of mass and is neutral near mass 3.41, where sqrt(mass * 75)
    /// equals 16; for mass 4 and mod 0.055, sqrt(300) = 17.32, giving 1 + 1.32 * 0.055 ≈ 1.073.
    /// </summary>
    public float MassDamageMod(float mod) {
        return 1f + (Mathf.Sqrt(rb.mass * 75f) - 16f) * mod;
    }

    public void ApplyImpactDamage(float dmg, TDamage tDmg, DamageType dmgType, Vector3 point, Transform dmgDealer, WeaponImpact impact, Vector3 lookPosition) {
        // impactDefense 0.25 turns 40 damage into 30; defense above 1 would go negative, so the
        // result is floored at zero.
        float newDmg = dmg * (1f - impactDefense);
        if (newDmg < 0f)
            newDmg = 0f;

        Apply_Damage(newDmg, tDmg, dmgType, point, dmgDealer, impact);
    }
    
    public virtual void AfterDealingImpactDamage() {
    }

    public virtual void Apply_Damage (float dmg, TDamage tDmg, DamageType dmgType, Vector3 point, Transform dmgDealer, WeaponImpact impact)
    {
        // Damage of this type has no effect on a plain Entity.
        if (dmgType == DamageType.ShieldsOnly) {
            return;
        }

        dmgTextSize = textDmgNormal;
        // Random.Range with integer bounds returns 1 to 100, so critChance works as a percentage:
        // 25 hits on rolls 1 to 25.
        if (tDmg.critChance > 0f && Random.Range(1, 101) <= tDmg.critChance) {
            dmg *= tDmg.critDmgBonus;
            dmgTextSize = textDmgBig;
        }
        if (tDmg.massKiller) {
            dmg *= MassDamageMod(0.055f);
        }
        // Player credit is counted after crit and mass scaling but before innateDR, and hits from
        // a mercenary guarding the player also count; Die later compares this total with baseHP.
        if (dmgDealer != null && dmgType != DamageType.Repair) {
        
            AIMercenary mercenaryRef = dmgDealer.GetComponent<AIMercenary>();
            if (mercenaryRef) {
                if (mercenaryRef.guardTarget && mercenaryRef.guardTarget.CompareTag("Player")) {
                    dmgByPlayer += dmg;
                }
            }
            else if (dmgDealer.CompareTag("Player")) {
                dmgByPlayer += dmg;
            }
        }

        if (innateDR != 0f && dmgType != DamageType.Repair) {
            dmg *= 1f - innateDR;
        }

        int visualFXmode = 1;
        // Repair heals instead of damaging, uses repair effect mode 3 and text mode 4, and is
        // capped at full health.
        if (dmgType == DamageType.Repair) {
            currHP += dmg;
            visualFXmode = 4;
            ShowFX(point, 3, true);

            if (currHP > baseHP)
                currHP = baseHP;
        }
        else {
            currHP -= dmg;
            ShowFX(point, impact.mode, true);

            if (transform.CompareTag("Player") && GameData.data.gameMode == 1) {
                ArenaControl.playerTookDamage = true;
            }
        }

        // Clamped so the bar fraction never drops below zero.
        if (currHP < 0)
            currHP = 0;
        
        CallUpdateBar();


        // .NET custom formats: under 5 the amount shows one optional decimal (3.46 becomes "3.5"),
        // from 5 up it is rounded to a whole number (7.6 becomes "8").
        string dmgText = "#.#";
        if (dmg >= 5f)
            dmgText = "0";

        if (hpBarControl != null && dmg > 0f) {
            if (impact.textMode == 2) {
                hpBarControl.ShowPersistFloatingText(dmg, visualFXmode, dmgDealer, dmgTextSize);
            }
            else {
                hpBarControl.ShowFloatingText("<size=" + dmgTextSize + ">" + dmg.ToString(dmgText) + "</size>", visualFXmode);
            }
        }
        
        // The 0.6 margin lets a remaining sliver of health count as dead, and the died flag keeps
        // later hits from calling Die a second time.
        if (currHP <= 0.6f && died == false && CanDie ()) {
            died = true;
            Die ();
        }
    }

    public virtual bool CanDie() {
        return true;
    }
    
    protected virtual void CreateHPBar ()
    {
        // Nothing to do when a bar already exists; otherwise the template is fetched once and
        // reused.
        if (HPBar != null && hpBarControl != null)
            return;

        if (baseHPBar == null)
            baseHPBar = ObjManager.GetObj ("HPBar");
        
        if (currCanvas == null) {
            currCanvas = GameObject.FindGameObjectWithTag ("MainCanvas");
        }
        if (currCanvas == null)
            return;

        // The bar is parented under the first child of the canvas tagged MainCanvas and follows
        // its owner; the player's bar sits higher (60 versus 30).
        HPBar = Instantiate (baseHPBar, currCanvas.transform.GetChild (0));
        hpBarControl = HPBar.GetComponent<HPBarControl> ();
        if (transform.CompareTag ("Player")) {
            hpBarControl.verticalSpace = 60f;
        }
        else {
            hpBarControl.verticalSpace = 30f;
        }

        hpBarControl.owner = transform;
        hpBarControl.PositionBar ();
        //anti null reference
        if( (object)this != null )
            hpBarControl.SetName ();
    }
    
    /// <summary>
    /// Creates the bar on first need, hides it at full health and otherwise shows currHP / baseHP,
    /// so 40 of 100 fills it to 0.4.
    /// </summary>
    public virtual void CallUpdateBar ()
    {
        if (hpBarControl == null) {
            CreateHPBar ();
        }
        if (hpBarControl != null) {
            if (currHP >= baseHP) {
                hpBarControl.TurnOn (false);
            }
            else {
                hpBarControl.TurnOn (true);
                hpBarControl.UpdateBar ((float)currHP / (float)baseHP);
            }
        }
    }
    
    protected virtual void ShowFX (Vector3 point, int impactMode, bool soundEnabled) {
        // Modes 0 and 1 spawn 2 units above the hit point; modes 2 to 4 are aimed at this entity,
        // moved 0.5 toward it, then turned 180 degrees to face outward. Any other mode spawns
        // nothing.
        switch (impactMode) {
            case 0:
                Transform sHit = GameManager.instance.SpawnFX (ObjectType.SingleHitFX,  point + new Vector3(0, 2f, 0), soundEnabled);
                sHit.localScale = Vector3.one;
                break;
            case 1:
                Transform bHit = GameManager.instance.SpawnFX (ObjectType.BigHitFX,  point + new Vector3(0, 2f, 0), soundEnabled);
                bHit.localScale = Vector3.one;
                break;
            case 2:
                Transform beam = GameManager.instance.SpawnFX (ObjectType.BeamHitFX,  point , soundEnabled);
                beam.localScale = Vector3.one;
                beam.LookAt(transform);
                beam.Translate(0,0,0.5f);
                beam.Rotate(0, 180, 0);
                break;
            case 3:
                Transform rFX = GameManager.instance.SpawnFX (ObjectType.RepairFX,  point , soundEnabled);
                rFX.localScale = Vector3.one;
                rFX.LookAt(transform);
                rFX.Translate(0,0,0.5f);
                rFX.Rotate(0, 180, 0);
                break;
            case 4:
                Transform bFX = GameManager.instance.SpawnFX (ObjectType.beamHugeFX,  point , soundEnabled);
                bFX.localScale = new Vector3(2f,2f,2f);
                bFX.LookAt(transform);
                bFX.Translate(0,0,0.5f);
                bFX.Rotate(0, 180, 0);
                break;
        }
    }

    public virtual void Die () {

        // Loot needs at least 20% of baseHP from the player: 20 for a 100 HP entity.
        if (dmgByPlayer >= baseHP * 0.2f) {
            DropLoot();
        }
        if (GetComponent<DriftingObjectControl>()) {
            GetComponent<DriftingObjectControl>().RemoveFromMemory();
        }

        Destroy (gameObject);
    }

    void OnMouseOver() {
        // Time counts only while the cursor stays over the entity (OnMouseEnter sets 0,
        // OnMouseExit sets -1); hovering 0.25 s or clicking selects it, and the reset to -1 stops
        // the hover from selecting it again until the cursor re-enters.
        if (mouseOverTime >= 0f) {
            mouseOverTime += Time.deltaTime;
        }

        if (mouseOverTime >= 0.25f || Input.GetMouseButtonDown(0)) {
            if (CompareTag("NPC") || CompareTag("Asteroid") || CompareTag("Station") || CompareTag("Object")) {
                mouseOverTime = -1f;
                GameObject player = GameObject.FindGameObjectWithTag("Player");

                if (player != null) {
                    // Stations are selectable only when the player's friendly-fire system marks
                    // them as enemies.
                    if (CompareTag("Station") && !player.GetComponent<SpaceShip>().ffSys.TargetIsEnemy(ffSys)) {
                        return;
                    }
                    if (player.GetComponent<PlayerControl>() != null && !player.GetComponent<PlayerControl>().blockControls) {
                        player.GetComponent<PlayerControl>().SetTarget(transform);
                    }
                }
            }
        }
    }

    void OnMouseEnter() {
        mouseOverTime = 0f;
    }
    void OnMouseExit() {
        mouseOverTime = -1f;
    }

    void DropLoot() {
        if (loots != null && loots.Count > 0) {
            GameManager.instance.GetComponent<LootSystem>().DropLoot(transform.position, loots);
        }
    }

    public virtual void OnCollisionEnter(Collision otherCol) {
        // Only impacts with relative speed 8 or more count. Hits on objects tagged Collider are
        // credited to their owning entity.
        if (otherCol.relativeVelocity.magnitude >= 8f) {
            Vector3 myPos = transform.position;
            Entity otherEntity;

            if (otherCol.transform.CompareTag("Collider")) {
                otherEntity = otherCol.transform.GetComponent<ColliderControl>().ownerEntity;
            }
            else {
                otherEntity = otherCol.transform.GetComponent<Entity>();
            }

            if (otherEntity != null) {
                VerifyMeleeDamage(otherEntity, otherCol.contacts[0].point, otherCol.relativeVelocity.magnitude);
                float colDmg = GameData.data.GetCollisionDamage(otherCol.transform.CompareTag("Asteroid"));

                if (colDmg > 0f && otherEntity.ffSys.AllowHit(ffSys, false)) {
                    // The other body's mass is capped at 2, so anything heavier hits like mass 2.
                    float colMassMult = otherCol.rigidbody.mass;
                    if (colMassMult > 2f)
                        colMassMult = 2f;

                    // Example: collision damage 2, a normal-velocity dot of 10 and mass 5 (capped
                    // to 2) give 40; impactOffense 0.5 makes 60, an ambushing ship 90, before this
                    // entity's impactDefense applies.
                    float dmg = colDmg * Vector3.Dot(otherCol.contacts[0].normal, otherCol.relativeVelocity) * colMassMult;
                    if (otherEntity.impactOffense != 0f) {
                        dmg *= (1f + otherEntity.impactOffense);
                    }

                    SpaceShip ss = otherEntity as SpaceShip;
                    if (ss) {
                        ss.RemoveCloak();
                        if (ss.status.Get(ShipStatusName.Ambushing)) {
                            dmg *= 1.5f;
                        }
                    }
                    ApplyImpactDamage(dmg, TDamage.baseNone, DamageType.Normal, otherCol.contacts[0].point, otherCol.transform, new WeaponImpact(0, 1), myPos);
                }

                VerifyShipCollision(otherEntity);
            }
        }
    }
    
    public virtual void VerifyShipCollision(Entity otherEntity) {
    }

    protected virtual void VerifyMeleeDamage(Entity target, Vector3 point, float impactForce) {
    }

    public virtual void PushAway (float damage, Vector3 direction) {
        // Force is 0.8 * damage / mass; if that exceeds 40 per unit of mass it is capped at mass *
        // 40, or 40 for masses under 1. Damage 100 on mass 1 gives 80, capped to 40.
        float force = ((damage/(rb.mass * 10f)) * 8f);
        if (force < 0f)
            return;
        
        if (force/rb.mass > 40f) {
           if ( rb.mass < 1 )
                force = 40;
            else 
                force = rb.mass * 40;
        }
        // Direction is normalized, so only force sets the impulse size.
        rb.AddForce(direction / direction.magnitude * force, ForceMode.Impulse);
    }
}
