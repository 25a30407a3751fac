/*
 * A clickable weapon row that passes its stored weapon to the WeaponsManagement four parents up.
 */
using UnityEngine;

public class WeaponManagementSlot : MonoBehaviour {

	public TWeapon weapon;
	WeaponsManagement weaponsManagement;

	// Use this for initialization
	void Start () 
	{
		weaponsManagement = transform.parent.parent.parent.parent.GetComponent<WeaponsManagement>();
	}

	public void OnClick()
	{
		weaponsManagement.ShowWeaponStats(weapon);
	}
}
