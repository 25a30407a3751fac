/*
 * Turns collision impacts into damage for the ship carrying this collider. Start climbs the
 * parents to find the owning ship and its rigidbody. VerifyImpactAttack accepts a contact only
 * inside this collider's bounds and when friendly fire allows it, then turns the impact force into
 * capped damage.
 */
using UnityEngine;

public class MeleeWeaponControl : MonoBehaviour
{
    public float baseDamage = 50f;
    protected WeaponImpact impact = WeaponImpact.normal;

    protected Rigidbody ownerRB;
    protected SpaceShip ownerSS;

    protected Collider col;

    protected float currDamage;

    protected virtual void Start()
    {
        col = GetComponent<Collider>();

        Transform parentObj = transform.parent;
        ownerSS = parentObj.GetComponent<SpaceShip>();

        // Climbs until a SpaceShip is found or the root is reached; ownerRB comes from the same
        // object.
        while (ownerSS == null && parentObj.parent != null)
        {
            parentObj = parentObj.parent;
            ownerSS = parentObj.GetComponent<SpaceShip>();
        }

        if (ownerSS)
        {
            ownerRB = parentObj.GetComponent<Rigidbody>();

            UpdateDamage();
        }
    }

    protected virtual void UpdateDamage()
    {
        currDamage = baseDamage * ownerSS.DamageMod((int)DamageType.Normal);

        if (ownerSS.CompareTag("Player"))
        {
            currDamage += PChar.SKMod(4);
            currDamage *= 1f + (PChar.Char.PassiveLimited(1) * 0.01f);
        }
    }

    public void VerifyImpactAttack(Entity target, Vector3 point, float impactForce) 
    {
        if (col == null)
            return;

        if (!col.bounds.Contains(point))
            return;

        if (!ownerSS.ffSys.AllowHit(target.ffSys, false))
            return;

        // Owner mass counts only up to the owner's ship class.
        float usedMass = ownerRB.mass;
        if (usedMass > ownerSS.shipClass)
            usedMass = ownerSS.shipClass;

        int shipClass = target is SpaceShip ? (target as SpaceShip).shipClass : 2;
        if (shipClass < 2)  //always treat the class of the target as at least 2 so there isn't a big diff between nothing/drone/shuttle/big stuff
            shipClass = 2;

        UpdateDamage();

        // Force 80, currDamage 50 and mass 3 give 300; against a class 4 target the cap of
        // currDamage * 4 cuts it to 200.
        var impactDamage = impactForce / 40f * (currDamage * usedMass);
        var usedTClass = currDamage * shipClass;
        if (impactDamage > usedTClass)
            impactDamage = usedTClass;

        impactDamage *= 1f + ownerSS.impactOffense;

        //increase damage if it's a boost
        if (ownerSS.rolling != 0)
            impactDamage *= 1.3f;

        ownerSS.AfterDealingImpactDamage();

        if (ownerSS.status.Get(ShipStatusName.Ambushing))
            impactDamage *= 1.5f;

        var usedImpact = impact;

        //the melee for drone color odly uses "shield" mode by default, this does fix it
        if (impactDamage > 20f)
            usedImpact.mode = 1;

        if (target.currHP > 0f)
            target.ApplyImpactDamage(impactDamage, TDamage.baseNone, DamageType.Normal, point, ownerSS.transform, usedImpact, target.transform.position);
    }
}
