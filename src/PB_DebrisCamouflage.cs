/*
 * Passive buff on its own ship, with its icon, sprite and text taken from named assets and
 * language entries. It saves state and has a cooldown of 8.
 */
using UnityEngine;

public class PB_DebrisCamouflage : PassiveBuff
{
    public override GameObject GetBaseBuffGO
    {
        get { return ObjManager.GetObj("Buffs/DebrisCamouflage"); }
    }
    protected override string BuffName { get { return Lang.Get(5, 426); } }
    protected override string BuffDescription { get { return Lang.Get(5, 427); } }
    protected override Sprite BuffImage
    {
        get { return ObjManager.GetSprite("Sprites/Debris"); }
    }

    public PB_DebrisCamouflage()
    {
        // A cooldown above 2 lets ShowCooldownIcon display a cooldown icon for the player.
        targetIsSelf = true;
        saveState = true;
        cooldownTime = 8;
        saveCooldownID = 30;
    }
}
