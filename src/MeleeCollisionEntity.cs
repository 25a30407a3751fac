/*
 * Pairs an Entity touched by a melee weapon with the collider it entered through, plus a damage
 * multiplier.
 */
using UnityEngine;
using System;

[Serializable]
public class MeleeCollisionEntity
{
    public Entity entity;
    public Collider collider;
    public float dmgMode = 1.0f;

    public MeleeCollisionEntity(Entity newEntity, Collider newCollider)
    {
        this.entity = newEntity;
        this.collider = newCollider;
    }
}
