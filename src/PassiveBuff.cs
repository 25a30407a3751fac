/*
 * Base class and factory for passive buffs attached to a ship. AddPassiveBuff picks a subclass by
 * id, fills in id, ship, player flag and quantity, and adds the buff to the ship's list before
 * calling AfterConstructor. Subclasses override name, description and sprite, which this class
 * joins into the tooltip for buff and cooldown icons. Icons are shown only for the player's ship.
 */
using UnityEngine;

public class PassiveBuff: AE_BuffBased
{
    public static PassiveBuff AddPassiveBuff(int id, SpaceShip ss, int qnt)
    {
        // An unknown id keeps this base instance, with its placeholder name and gear sprite.
        PassiveBuff pb = new PassiveBuff();
        switch (id)
        {
            case 1: pb = new PB_DebrisCamouflage(); break;
            case 2: pb = new PB_ScavengersWit(); break;
        }
        pb.id = id;
        pb.ss = ss;
        // Player status comes from the ship's Player tag and decides whether any icon is shown.
        pb.isPlayer = (ss != null && ss.CompareTag("Player"));
        pb.qnt = qnt;
        ss.passiveBuffs.Add(pb);
        pb.AfterConstructor();
        return pb;
    }

    protected override bool showBuffIcon
    {
        get { return isPlayer; }
    }
    protected virtual string BuffName
    {
        get { return "Passive Buff - No Name"; }
    }
    protected virtual string BuffDescription
    {
        get { return "Description..."; }
    }
    private string NameAndDescription
    {
        get { return ColorSys.cyan + "<b>" + BuffName + "</b></color>\n\n" + BuffDescription; }
    }
    protected virtual Sprite BuffImage
    {
        get { return ObjManager.GetSprite("Sprites/engrenagem"); }
    }

    protected override bool AfterInstantiateBuffGO()
    {
        // A quantity of 1 shows no number, while 3 shows "3"; the icon then starts unanimated.
        ShowBuffIconGO(qnt > 1 ? qnt.ToString("0") : string.Empty, 0);
        if (buffIconControl) buffIconControl.SetAnimated(false);
        return base.AfterInstantiateBuffGO();
    }

    public override void ShowBuffIconGO(string stringToShow, float countdown = 0)
    {
        string name_description = NameAndDescription;
        if (showBuffIcon)
        {
            // The icon is created once; later calls only update its text and countdown and animate
            // it.
            if (buffIconControl == null)
            {                
                buffIconControl = BuffIcons.AddBuff(BuffImage, 0, name_description, stringToShow, countdown, true);
            }
            else
            {
                buffIconControl.UpdateInfo(name_description, stringToShow, countdown);
                buffIconControl.SetAnimated(true);
            }
        }
    }

    public override void AfterDeactivate()
    {
        if(cooldownTime > 0)
        {
            // Only buffs with a cooldown record the deactivation time and show a cooldown icon.
            timeDeactivated = Time.time;
            ShowCooldownIcon();
        }

        if(buffIconControl != null)
        {
            ShowBuffIconGO(string.Empty, 0);
            buffIconControl.SetAnimated(false);
        }
    }

    public override void ShowCooldownIcon()
    {
        // A cooldown of 2 or less gets no icon, and the remaining time is shown rounded to whole
        // units.
        if (isPlayer && cooldownTime > 2)
        {
            float cdremaining = cooldownRemaining;
            string name_description = NameAndDescription;

            if (cooldownIconControl == null)
            {                
                cooldownIconControl = BuffIcons.AddBuff(BuffImage, 1, name_description, cdremaining.ToString("0"), cdremaining, true);
            }
            else cooldownIconControl.UpdateInfo(name_description, cdremaining.ToString("0"), cdremaining);
        }
    }
}
