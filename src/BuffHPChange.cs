using UnityEngine;

public class BuffHPChange : BuffBase
{
    public float hpChange;
    public bool isPercent;

    float count;

    void Update()
    {
        // Currently, health change always trigger 1 seconds from wach other
        // To change that, just remove the "count" and check it every frame
        count -= Time.deltaTime;
        // count starts at 0, so the first tick happens on the first frame. The next wait is 1
        // minus the overshoot, so -0.03 gives 1.03.
        if (count <= 0)
        {
            float change = 0;

            change = hpChange;

            // Some values should be calculated following a percentage
            if (isPercent)
            {
                // hpChange becomes a fraction of baseHP. Example: 0.05 with baseHP 400 gives 20
                // per tick.
                change = targetSS.baseHP * hpChange;
            }

            // Healing has the "Repair" damage type
            // TDamage like Heat, Chain or Normal don't matter. No defensive value is subtracted.
            if (change > 0 && targetSS.currHP < targetSS.baseHP)
            {
                // Healing is skipped at full HP. The heal amount itself is not capped here.
                targetEntity.Apply_Damage(change, TDamage.baseNone, DamageType.Repair, transform.position, ownerTrans, new WeaponImpact(3, 1));
            }

            // Negative changes are a simple fixed damage of a specific type
            if (change < 0)
            {
                // Sign flipped so the damage amount is positive.
                targetEntity.Apply_Damage(-change, TDamage.baseNone, DamageType.Normal, transform.position, ownerTrans, new WeaponImpact(0, 1));
            }

            // Check every 1 second
            count = 1f + (count * -1);
        }
    }
}
