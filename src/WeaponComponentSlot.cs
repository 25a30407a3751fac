/*
 * Forwards clicks and hover events from a component slot to the WeaponCrafting found six parents
 * up, so the slot must stay at that depth. Mode 1 passes componentIndex then id, mode 2 passes id
 * then componentIndex; hovering shows tooltip category 1 for id in both modes.
 */
using UnityEngine;

public class WeaponComponentSlot : MonoBehaviour
{
    public int componentIndex;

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
            weaponCrafting.SelectComponent(componentIndex, id);
        }
        if (mode == 2)
        {
            weaponCrafting.SelectComponent2(id, componentIndex);
        }
    }

    public void SlotMouseEnter()
    {
        if (mode == 1)
        {
            weaponCrafting.ActivateTooltip(1, id);
        }
        if (mode == 2)
        {
            weaponCrafting.ActivateTooltip(1, id);
        }
    }

    public void SlotMouseExit()
    {
        weaponCrafting.DeactivateTooltip();
    }
}
