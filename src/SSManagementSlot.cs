/*
 * Ship model button that, when clicked, passes its model data to the SpaceShipsManagement found
 * four parents up.
 */
using UnityEngine;
using UnityEngine.UI;

public class SSManagementSlot : MonoBehaviour
{
    public ShipModelData modelData;
    SpaceShipsManagement ssManagement;

    void Start()
    {
        ssManagement = transform.parent.parent.parent.parent.GetComponent<SpaceShipsManagement>();
    }

    public void OnClick()
    {
        ssManagement.GetShipModelImage(modelData);
    }
}
