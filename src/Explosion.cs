/*
 * Runs a short-lived blast: a sphere trigger that swells quickly to twice its area of effect, then
 * grows slowly while its tint and light fade, until the countdown from Setup destroys it. Setup
 * supplies the lifetime and growth rates and clears the hit list. Each entity that enters the
 * trigger is damaged and pushed once, scaled by how near it is to the centre.
 */
using System.Collections.Generic;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public float damage = 10f;
    public Color blastColor;
    public float aoe;
    public DamageType damageType = DamageType.Normal;
    public TDamage tDmg;
    public bool canHitProjectiles;
    [HideInInspector]
    public Transform owner;

    private float count;
    private Vector3 vec = Vector3.one;
    private float size;
    private float incr;
    private float maxLight;
    private Light pointLight;
    /// <summary>
    /// Entities this blast has already damaged, so an entity with several colliders is hit only
    /// once.
    /// </summary>
    private List<Entity> hitEntities = new List<Entity>();
    private Material mat1;
    private Material mat2;

    private void Start()
    {
        GetComponent<SphereCollider>().enabled = true;
        pointLight = transform.GetComponent<Light>();

        if (transform.Find("VFX"))
        {
            mat1 = transform.Find("VFX").GetComponent<MeshRenderer>().material;
        }

        if (transform.Find("VFX2"))
        {
            mat2 = transform.Find("VFX2").GetComponent<MeshRenderer>().material;
        }
    }
    public void Setup(float newTimeToDie)
    {
        count = newTimeToDie;

        size = 1f;
        incr = aoe * 15;
        maxLight = aoe / 3f;

        hitEntities = new List<Entity>();
    }

    private void Update()
    {
        // The fast phase grows at aoe * 15 per second up to aoe * 2: aoe 4 gives 60 per second and
        // reaches 8 in about 0.13 seconds.
        if (size < aoe * 2f)
        {
            size += incr * Time.deltaTime;
            pointLight.intensity = size / 4f;
        }
        else
        {
            // In the last tenth of a second the collider turns off, so nothing new is hit.
            if (count < 0.1f)
            {
                GetComponent<SphereCollider>().enabled = false;
            }

            size += Time.deltaTime * aoe * 2f;
            // Alpha stays 0.5 until fewer than 0.25 seconds remain, then falls to 0.
            blastColor.a = Mathf.Lerp(0f, 0.5f, count * 2f);

            if (mat1 != null)
            {
                mat1.SetColor("_TintColor", blastColor);
            }

            if (mat2 != null)
            {
                mat2.SetColor("_TintColor", blastColor);
            }
        }
        transform.localScale = vec * size;
        // The light follows the remaining time and overrides the value set during the fast phase.
        pointLight.intensity = Mathf.Lerp(-0.5f, maxLight, count * 3f);

        count -= Time.deltaTime;
        if (count <= 0f)
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Vector3 entityPoint = other.gameObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position);
        // Falloff by the distance from the centre to the collider's bounds: with aoe 5, a distance
        // of 2 gives 0.8, 6 or more gives nothing, and 0 gives 1.2, which is then clamped to 1.
        float eDmg = 1.2f - Vector3.Distance(entityPoint, transform.position) / aoe;

        if (eDmg <= 0f)
        {
            return;
        }

        eDmg = Mathf.Clamp(eDmg, 0.1f, 1f);

        Entity entity;
        if (other.tag == "Collider")
        {
            entity = other.GetComponent<ColliderControl>().ownerEntity;
        }
        else
        {
            entity = other.GetComponent<Entity>();
        }

        // These tags are never damaged, even when an entity was found.
        if (other.CompareTag("Collectible") || other.CompareTag("Communication") || other.CompareTag("Explosion") || other.CompareTag("Melee"))
        {
            return;
        }

        //like flamethrower's air explosion, prevents hitting those things even if it was intended to hit projectiles (afaik it's because air explosion doesn't have an entity component on those objects that it can hit)
        if (other.CompareTag("Drone") && !canHitProjectiles)
        {
            return;
        }

        if (other.CompareTag("Projectile"))
        {
            if (!canHitProjectiles)
                return;

            //some missile systems might not have an entity attached? or it is in a way that the collider scan wouldn't catch (due to missile's parents)
            if (other.GetComponent<Entity>() == null)
                return;
        }

        if (entity != null && entity.currHP > 0f)
        {
            if (hitEntities.Contains(entity))
            {
                return;
            }

            hitEntities.Add(entity);
            entity.Apply_Damage(damage * eDmg, tDmg, damageType, entityPoint, owner, WeaponImpact.normal);
            // The push strength equals the damage dealt and points away from the centre.
            entity.PushAway(damage * eDmg, other.transform.position - this.transform.position);
        }
    }
}
