/*
 * Leaves the key mapper by reopening setup on the MenuControl of the MainMenu-tagged object, or of
 * the EscMenu-tagged one when no main menu exists; the lookup is lazy.
 */
using UnityEngine;
public class KeyMapperControl : MonoBehaviour
{
	public MenuControl menuControl;
	private void Setup()
	{
		if (GameObject.FindGameObjectWithTag("MainMenu") != null)
		{
			menuControl = GameObject.FindGameObjectWithTag("MainMenu").GetComponent<MenuControl>();
		}
		else if (GameObject.FindGameObjectWithTag("EscMenu") != null)
		{
			menuControl = GameObject.FindGameObjectWithTag("EscMenu").GetComponent<MenuControl>();
		}
	}
	public void CloseMapper()
	{
		if (menuControl == null)
		{
			Setup();
		}
		menuControl.OpenSetup();
	}
}
