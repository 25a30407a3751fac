/*
 * Entity variant for a destructible projectile: full health at start, size class always 1, a
 * half-size health bar and a small explosion on death scaled by its local size. It keeps a
 * ProjectileControl reference that nothing in this class reads.
 */
using UnityEngine;

public class Missle : Entity
{
    public override int sizeClass{ get { return 1; } }
    [HideInInspector] public ProjectileControl projControl;

    protected override void Start ()
    {
        base.Start ();
        currHP = baseHP;
    }

    public override void CallUpdateBar ()
    {
        base.CallUpdateBar ();
        if (HPBar != null)
            HPBar.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
    }

    public override void Die ()
    {
        if (destroyFX != null) {
            // With local x scale 1.5 the explosion is scaled to 3 and its light is set up with
            // 4.5.
            float fxSize = transform.localScale.x;
            Transform expl = GameManager.instance.SpawnFX (ObjectType.ExplodeSmallFX, transform.position + (new Vector3(0, 2f, 0)));
            expl.localScale = new Vector3(1f, 1f, 1f) * fxSize * 2f;
            if (expl.GetComponent<ExplodingLight>()) {
                expl.GetComponent<ExplodingLight>().Setup(3f + fxSize);
            }
        }
        base.Die ();
    }
}
