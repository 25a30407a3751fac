/*
 * Manages one starting-ship slot in new-game setup: a chosen ship is registered with
 * NewGameSetupControl and shown as a perk card, and removing it resets shipID to 0. Child objects
 * are found by name once and cached by Validate. While locked, opening the panel and removing do
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartingShipControl : MonoBehaviour
{


	public int defaultShip = 53;
	public bool locked;
	public GameObject basePerkGO;
	public NewGameSetupControl newGameSC;
	private GameObject emptyPerkGO;
	private GameObject perkGO;
	private GameObject btnRemove;
	private GameObject imgLock;

	void Validate()
	{
		// The cached EmptyPerk child shows the lookup already ran.
		if(emptyPerkGO != null)
			return;

		emptyPerkGO = transform.Find("EmptyPerk").gameObject;

		btnRemove = transform.Find("BtnRemove").gameObject;
		imgLock = transform.Find("ImgLock").gameObject;
		newGameSC = GameObject.Find("MainMenu").transform.Find("NewGameSetup").GetComponent<NewGameSetupControl>();

		btnRemove.SetActive(false);
		if(!locked)
			imgLock.SetActive(false);
	}

	void Start()
	{
		Validate();
	}

	public bool AddShip(int shipID)
	{
		Validate();

		ShipModelData m = ShipDB.GetModel(shipID);
		// If setup rejects the ship, returning here leaves the slot unchanged.
		if(!newGameSC.SetStartingShip(shipID))
			return false;
		if(perkGO == null)
		{
			perkGO = Instantiate(basePerkGO, transform);
			// Moving these last keeps them drawn above the new card.
			btnRemove.transform.SetAsLastSibling();
			imgLock.transform.SetAsLastSibling();
		}
		perkGO.GetComponent<PerkControl>().SetupShip(m, null);
		perkGO.gameObject.SetActive(true);
		btnRemove.SetActive(true);
		return true;

	}

	public void CallOpenShipsPanel()
	{
		Validate();

		if(!locked)
			PerkDB.OpenShips(this);
	}

	public void RemoveShip()
	{

		// A non-null card means AddShip already ran Validate.
		if(perkGO != null)
			if(!locked)
			{
				newGameSC.newGameSetup.shipID = 0;
				perkGO.gameObject.SetActive(false);
				newGameSC.ShowStartingPoints();
				btnRemove.SetActive(false);
			}
	}

	public void AddDefaultShip(bool mode)
	{
		Validate();

		// Zero means no default ship, so neither mode changes the slot.
		if(defaultShip == 0)
			return;
		if(mode)
		{
			RemoveShip();
			AddShip(defaultShip);
		}
		else
		{
			RemoveShip();
		}
	}

	public void SetLockMode(bool lockMode)
	{
		locked = lockMode;
		if(lockMode)
		{
			imgLock.SetActive(true);
			btnRemove.SetActive(false);
		}
		else
		{
			imgLock.SetActive(false);
			btnRemove.SetActive(true);
		}
	}

}
