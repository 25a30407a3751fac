/*
 * Keeps a ship's active status effects in a list that Add keeps free of duplicates. Add and Remove
 * can show floating text on the HP bar, but only for the Player-tagged ship that has one. IsPlayer
 * caches the HPBarControl those messages use, so it must run before hpBarControl is read.
 */
using System;
using System.Collections.Generic;

public class Status
{
    public List<ShipStatusName> activeStatus;
    public SpaceShip ss;
    private HPBarControl hpBarControl;

    public Status(SpaceShip newSS)
    {
        activeStatus = new List<ShipStatusName>();
        ss = newSS;
    }

    public bool Get(ShipStatusName statusName)
    {
        return activeStatus.Contains(statusName);
    }

    private bool IsPlayer()
    {
        if (ss.tag == "Player" && ss.HPBar != null)
        {
            if (hpBarControl == null)
            {
                hpBarControl = ss.HPBar.GetComponent<HPBarControl>();
            }
            return true;
        }

        return false;
    }

    public void Add(ShipStatusName statusName, bool showMsg)
    {
        if (!activeStatus.Contains(statusName))
        {
            activeStatus.Add(statusName);

            if (showMsg && IsPlayer())
            {
                // The text comes from table 13 indexed by the status enum's integer value, so the
                // enum order must match that table.
                hpBarControl.ShowFloatingText(Lang.Get(13, (int)statusName), 9, 1.5f);
            }
        }
    }

    public void Remove(ShipStatusName statusName, bool showMsg)
    {
        activeStatus.Remove(statusName);

        // The message shows even when the status was not in the list, since Remove's result is not
        // checked.
        if (showMsg && IsPlayer())
        {
            string str = Lang.Get(13, (int)statusName);

            hpBarControl.ShowFloatingText(Lang.Get(0, 162, str), 9, 1.5f);
        }
    }
}
