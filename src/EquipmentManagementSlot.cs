/*
 * A row in the equipment list. It holds the entry that EquipmentManagement assigned and passes it
 * back to that manager when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentManagementSlot : MonoBehaviour
{
    public Equipment equip;
    private EquipmentManagement equipManagement;

    void Start()
    {
        // The manager must sit exactly four levels above the row.
        equipManagement = transform.parent.parent.parent.parent.GetComponent<EquipmentManagement>();
    }

    public void OnClick()
    {
        equipManagement.ShowEquipmentStats(equip);
    }
}
