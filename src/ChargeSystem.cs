using UnityEngine;

public class ChargeSystem
{
    public int charges;

    SpaceShip ss;
    bool isPlayer;  // We need a special treatment for the player when adding or removing charges
    BuffIconControl icon;
    Sprite sprite;
    ChargeType type;

    /// <summary>
    /// Default cap for non-Flux types. Flux reads its cap from stats.
    /// </summary>
    public int limit = 2;

    public ChargeSystem(SpaceShip ss, int currCharges, ChargeType type)
    {
        this.ss = ss;
        charges = currCharges;
        isPlayer = ss.CompareTag("Player");
        this.type = type;

        // For Flux, ss.stats must exist when the system is built.
        RefreshChargeLimit();

        // Sprites are only needed for the player, no need to be cached for other NPCs
        if (isPlayer)
        {
            // The sprite is loaded only for the player, and RefreshIcons uses it only for the
            // player.
            sprite = ObjManager.GetSprite("Sprites/flux");
        }
    }

    void RefreshChargeLimit()
    {
        // Flux is limited by stats (and stats modifications)
        if (type == ChargeType.Flux)
        {
            limit = ss.stats.maxFluxCharges;
        }
    }

    public bool CanAddCharges()
    {
        // Re-read on every check, so stat changes apply without rebuilding.
        RefreshChargeLimit();
        return charges < limit;
    }

    public int GetCharges()
    {
        return charges;
    }

    public void SetCharges(int qnt)
    {
        // Sets the count directly, with no check against limit.
        charges = qnt;
        RefreshIcons();
    }

    /// <summary>
    /// Check if a charge from X cause is able to be added to the ship and adds it if true
    /// </summary>
    /// <returns>Returns True if Charge Added. Returns False if Max Charges already reached</returns>
    public bool AddCharge()
    {
        RefreshChargeLimit();
        if (charges < limit)
        {
            charges += 1;
            RefreshIcons();

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Removes a charge from a system if it's equal or above 1 charge.
    /// </summary>
    public int ExpendCharge()
    {
        // Check if the ship has at least 1 charge to expend
        if (charges > 0)
        {
            charges -= 1;
            RefreshIcons();
            // Returns 1 or 0 rather than a bool. BuffRefinery compares the result to 1.
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Removes N qtd of charges from a system if its current stoque is equal or higher than the declared amount
    /// </summary>
    /// <param name="amount">The amount of charges to expend</param>
    /// <returns>Returns True when successful. Returns False when not.</returns>
    public bool ExpendNCharges(int amount)
    {
        // All or nothing. An amount of 0 succeeds and changes nothing.
        if (charges >= amount)
        {
            charges -= amount;
            RefreshIcons();
            return true;
        }
        else
        {
            return false;
        }
    }

    public int ExpendUpToNCharges(int upToAmount)
    {
        if (charges > 0)
        {
            if (upToAmount > charges)
            {
                // Example: 3 charges and a request for 5 return 3 and leave 0.
                upToAmount = charges;
            }

            charges -= upToAmount;
            RefreshIcons();

            return upToAmount;
        }
        else
        {
            return 0;
        }
    }

    public int ExpendAllCharges()
    {
        if (charges > 0)
        {
            int total = charges;
            charges = 0;
            RefreshIcons();

            return total;
        }
        else
        {
            return 0;
        }
    }

    void RefreshIcons()
    {
        // Only spawn the flux icon in the screen if the player is the one with the ChargeSystem
        if (isPlayer)
        {
            if (charges > 0)
            {
                string quantity = "";
                if (charges > 1)
                {
                    // The count is shown only above 1, for example "(3) ".
                    quantity = "(" + charges + ") ";
                }

                string info = "<b>" + quantity + ColorSys.rarity2 + Lang.Get(5, 342) + "</color></b>";
                info += "\n\n\n" + ColorSys.infoText + Lang.Get(5, 343) + "</color>";

                if (icon != null)
                {
                    icon.UpdateInfo(info, charges.ToString("0"), 0);
                }
                else
                {
                    // The icon is created on the first charge and only updated afterwards.
                    icon = BuffIcons.AddBuff(sprite, 0, info, charges.ToString("0"), 0, false);
                }
            }
            else
            {
                if (icon != null)
                {
                    // At zero charges, the icon is ended instead of updated.
                    icon.End(false);
                }
            }
        }
    }
}
