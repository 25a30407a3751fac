/*
 * Runs an activated equipment whose effect lives in a buff object. ActivateDeactivate creates the
 * buff prefab under the target (the own ship when targetIsSelf) and begins it, and a second call
 * ends it. On deactivation, timeDeactivated is stamped, and cooldownRemaining counts from that
 * moment. The cooldown outlives the equipment through the ship data slot saveCooldownID: Uninstall
 * writes it and AfterConstructor reads it back. On the player's ship a pulsing buff icon shows
 * while the buff is active, and a greyed cooldown icon follows.
 */
using UnityEngine;

//Active equipment that works through a buff object (a BuffControl prefab, Buffs/<refName>) put on the ship or its target
public class AE_BuffBased : ActiveEquipment
{
    public bool targetIsSelf;
    public float cooldownTime;
    /// <summary>
    /// -9999 puts the last deactivation far in the past, so new equipment starts ready:
    /// cooldownTime 30 at Time.time 0 gives 30 - 9999, clamped to 0.
    /// </summary>
    public float timeDeactivated = -9999f;
    public BuffIconControl buffIconControl;
    public BuffIconControl cooldownIconControl;
    protected BuffControl buffControl;
    GameObject currBuffGO;

    public float cooldownRemaining
    {
        // Time left of cooldownTime since timeDeactivated, never below zero: cooldownTime 20,
        // deactivated at 100, now 112 gives 20 - 12 = 8.
        get { return Mathf.Max(0f, cooldownTime - (Time.time - timeDeactivated)); }
    }

    public GameObject GetCurrBuffGO
    {
        get { return currBuffGO; }
    }

    public virtual GameObject GetBaseBuffGO
    {
        // Same Buffs/<refName> path ActiveEquipment.AddActivatedEquipment reads to choose this
        // class and targetIsSelf.
        get { return ObjManager.GetObj("Buffs/" + equipment.refName); }
    }

    protected virtual bool showBuffIcon
    {
        get { return isPlayer; }
    }

    string Info
    {
        get { return equipment.GetNameModified(rarity, 1) + "\n\n" + equipment.description; }
    }

    // Restores the cooldown left when the ship was last updated or saved
    public override void AfterConstructor()
    {
        // Moves timeDeactivated back so cooldownRemaining equals the saved value: saved 5,
        // cooldownTime 20, now 100 gives 85, and 20 - (100 - 85) = 5.
        if (saveCooldownID >= 0)
            timeDeactivated = Time.time - cooldownTime + ss.shipData.GetAECooldown(saveCooldownID);
    }

    public bool InstantiateBuffGO(Transform parent)
    {
        // The buff is parented to the target, which is how ActivateDeactivate tells whether the
        // existing instance already sits on the current target.
        currBuffGO = UnityEngine.Object.Instantiate(GetBaseBuffGO, parent);
        buffControl = currBuffGO.GetComponent<BuffControl>();
        buffControl.activeEquipment = this;
        buffControl.owner = ss;
        buffControl.Setup();
        return AfterInstantiateBuffGO();
    }

    protected virtual bool AfterInstantiateBuffGO()
    {
        // Subclasses adjust the fresh buff here and chain to this; false stops the activation
        // before anything is marked active.
        return buffControl != null;
    }

    // Ends the buff when active (BuffControl.End calls AfterDeactivate), else begins it on the ship or the target once the cooldown is over
    public override void ActivateDeactivate(bool shift, Transform target = null)
    {
        if (active)
        {
            buffControl.End();
            return;
        }
        if (targetIsSelf)
            target = ss.transform;
        // A targeted buff with no target, or any buff still cooling down, does nothing.
        if (cooldownRemaining > 0 || target == null)
            return;
        // Reuses the buff object while it stays on the same target; a different target gets a new
        // instance.
        if (currBuffGO == null || currBuffGO.transform.parent != target)
        {
            if (currBuffGO != null)
                UnityEngine.Object.DestroyImmediate(currBuffGO);     // its OnDestroy runs now, before this equipment is active again
            if (!InstantiateBuffGO(target))
                return;
        }
        active = true;
        buffControl.Begin();
        ShowBuffIconGO(string.Empty, 0);
    }

    public override void AfterShipUpdate()
    {
        if (buffIconControl != null)
            ShowBuffIconGO(string.Empty, 0);
    }

    public override void AfterDeactivate()
    {
        timeDeactivated = Time.time;
        if (buffIconControl != null)
            BuffIcons.RemoveBuff(buffIconControl, false);
        buffIconControl = null;
        ShowCooldownIcon();
    }

    public override void Uninstall()
    {
        // Keeps the remaining cooldown so AfterConstructor can restore it on the next install.
        if (saveCooldownID >= 0)
            ss.shipData.SaveAECooldown(saveCooldownID, cooldownRemaining);
        // Uninstalling drops both icons instantly (true), unlike the fade used on deactivation.
        if (currBuffGO != null)
            UnityEngine.Object.Destroy(currBuffGO);
        if (buffIconControl != null)
            BuffIcons.RemoveBuff(buffIconControl, true);
        if (cooldownIconControl != null)
            BuffIcons.RemoveBuff(cooldownIconControl, true);
    }

    // The AI keeps its own buffs on while it has a target
    public override bool ShouldBeActivated(AIControl aic)
    {
        // Also true while already active, so a running buff counts as wanted; targeted buffs
        // (targetIsSelf false) always answer false.
        return targetIsSelf && aic.target != null && (active || cooldownRemaining <= 0);
    }

    public virtual void ShowBuffIconGO(string stringToShow, float countdown = 0)
    {
        if (!showBuffIcon)
            return;
        // The first call creates the animated type 0 icon; later calls only refresh its text.
        // AfterDeactivate clears the reference, so each activation gets its own icon.
        if (buffIconControl == null)
            buffIconControl = BuffIcons.AddBuff(equipment.sprite, 0, Info, stringToShow, countdown, true);
        else
            buffIconControl.UpdateInfo(Info, stringToShow, countdown);
    }

    public virtual void ShowCooldownIcon()
    {
        // Type 1 is the greyed cooldown icon, and its countdown starts at the remaining seconds so
        // the icon counts itself down.
        if (isPlayer && cooldownRemaining > 0)
            cooldownIconControl = BuffIcons.AddBuff(equipment.sprite, 1, Info, cooldownRemaining.ToString("0"), cooldownRemaining);
    }
}
