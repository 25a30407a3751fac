/*
 * Static bridge between the key-capture panel and the inventory. It finds both under the
 * MainCanvas-tagged object on first use, opens the panel for an item and passes the chosen key to
 * the inventory.
 */
using UnityEngine;

public class InputSystem
{
	private static InputSystemControl isc;
	private static ShipInfo shipInfo;
	private static void Validate()
	{
		if (isc == null)
		{
			isc = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("InputControl").GetComponent<InputSystemControl>();
			shipInfo = isc.transform.parent.Find("Inventory").GetComponent<ShipInfo>();
		}
	}
	public static void RequestKey(string itemName)
	{
		Validate();
		isc.ShowInputPanel(itemName);
	}
	public static void ReturnKey(KeyCode key)
	{
		Validate();
		shipInfo.SetItemKey(key);
	}
}
