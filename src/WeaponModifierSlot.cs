/*
 * Forwards clicks and hover events from a modifier slot to the WeaponCrafting six parents up. Mode
 * 1 selects by modifierIndex alone and shows tooltip category 2 for it; mode 2 passes id and
 * modifierIndex and shows the tooltip for id. In other modes click and hover do nothing.
 */
using UnityEngine;

public class WeaponModifierSlot : MonoBehaviour
{
    public int modifierIndex;

    public int id;

    [HideInInspector]
    public int mode = 1;

    private WeaponCrafting weaponCrafting;

    private void Start()
    {
        base.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        weaponCrafting = base.transform.parent.parent.parent.parent.parent.parent.GetComponent<WeaponCrafting>();
    }

    public void SlotClick()
    {
        if (mode == 1)
        {
            weaponCrafting.SelectModifier(modifierIndex);
        }
        if (mode == 2)
        {
            weaponCrafting.SelectModifier2(id, modifierIndex);
        }
    }

    public void SlotMouseEnter()
    {
        if (mode == 1)
        {
            weaponCrafting.ActivateTooltip(2, modifierIndex);
        }
        if (mode == 2)
        {
            weaponCrafting.ActivateTooltip(2, id);
        }
    }

    public void SlotMouseExit()
    {
        weaponCrafting.DeactivateTooltip();
    }
}
