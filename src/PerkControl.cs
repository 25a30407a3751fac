/*
 * Drives one clickable icon slot and the shared tooltip it shows. The slot can hold a perk, a
 * starting ship model or a predefined crew member. Setup, SetupShip or SetupCrewman fills it and
 * clears the fields of the other modes, so whichever of perk, shipModel or crewMember is set
 * decides both the tooltip shown on hover and the pick sent to the owning PerksPanel on click. A
 * slot set up without a panel still shows its tooltip but ignores clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerkControl : MonoBehaviour {

	public Perk perk;
	/// <summary>
	/// bgColor is the idle background; bgHoverColor is used while the pointer is over the slot.
	/// </summary>
	public Color bgColor, bgHoverColor;

	private CharPerk charPerk;
	private Image image, BGimage;

	private PerksPanel perksPanel;
	private AddPerkControl apc;
	private Transform BGHardcore;
	private GameObject ShipBGGO;
	private Tooltip tooltip;
	/// <summary>
	/// True from showing the tooltip until hiding it; OnDestroy checks it.
	/// </summary>
	private bool tooltipActive;

	private ShipModelData shipModel;
	private CrewMember crewMember;
	/// <summary>
	/// Passed to Perk.GetString when building the tooltip text.
	/// </summary>
	private bool isUnlocking;

	/// <summary>
	/// Caches child references and finds the tooltip, and hides the ship and hardcore backgrounds
	/// by default. The Setup methods call it on first use; a null image means it hasn't run yet.
	/// </summary>
	private void SetBasicObjects()
	{
		image = transform.Find ("Image").GetComponent<Image> ();
		BGimage = transform.Find ("BG").GetComponent<Image> ();
		ShipBGGO = transform.Find ("ShipBG").gameObject;
		ShipBGGO.SetActive (false);
		BGimage.color = bgColor;

		BGHardcore = transform.Find ("BGHardcore");
		BGHardcore.gameObject.SetActive (false);

		// The tooltip under the object tagged MainMenu is preferred; otherwise the one under the
		// main canvas is used.
		if (GameObject.FindGameObjectWithTag ("MainMenu")) {
			tooltip = GameObject.FindGameObjectWithTag ("MainMenu").transform.Find ("Tooltip").GetComponent<Tooltip> ();
		} else {
			tooltip = GameObject.FindGameObjectWithTag ("MainCanvas").transform.Find ("Tooltip").GetComponent<Tooltip> ();
		}
	}

	public void Setup(Perk newPerk, PerksPanel pPanel, AddPerkControl apControl, bool justUnlocked, CharPerk charPerk)
	{
		if (image == null) {
			SetBasicObjects ();
		}

		perk = newPerk;
		perksPanel = pPanel;
		apc = apControl;
		// Clearing ship and crew makes MouseEnter and Click treat this slot as a perk.
		shipModel = null;
		crewMember = null;
		ShipBGGO.SetActive (false);
		isUnlocking = justUnlocked;
		this.charPerk = charPerk;
		BGHardcore.gameObject.SetActive (false);

		// Locked perks show the shared locked sprite. The hardcore background appears only for an
		// unlocked perk with statMode 2, the value Unlock stores when a perk is earned at
		// difficulty 1.
		if (perk.locked) {
			image.sprite = PerkDB.lockedSprite;
		} else {
			image.sprite = perk.image;

			if(perk.statMode == 2) {
				BGHardcore.gameObject.SetActive (true);
			}
		}
	}
	public void SetupShip(ShipModelData newShipModel, PerksPanel pPanel)
	{
		if (image == null) {
			SetBasicObjects ();
		}

		BGHardcore.gameObject.SetActive (false);

		perk = null;
		perksPanel = pPanel;
		apc = null;
		shipModel = newShipModel;
		crewMember = null;
		image.sprite = newShipModel.image;
		ShipBGGO.SetActive (true);
	}

	public void SetupCrewman(CrewMember newCrewMember, PerksPanel pPanel)
	{
		if (image == null) {
			SetBasicObjects ();
		}

		BGHardcore.gameObject.SetActive (false);

		perk = null;
		perksPanel = pPanel;
		apc = null;
		shipModel = null;
		crewMember = newCrewMember;
		// The portrait is looked up by the crew member's image index.
		image.sprite = PortraitDB.Get (crewMember.aiChar.imgIndex);
		ShipBGGO.SetActive (false);
	}



	public void MouseEnter()
	{
		// Perk is a Unity object, so this test is also false for a destroyed perk. With neither a
		// perk nor a ship set, the slot is taken to hold a crew member.
		if (perk) {
			ActivateTooltipPerk ();
		} else if (shipModel != null) {
			ActivateTooltipShip ();
		} else {
			ActivateTooltipCrewman ();
		}

		BGimage.color = bgHoverColor;
    }
	public void MouseExit()
	{
		DeactivateTooltip ();
		BGimage.color = bgColor;
    }


	public void Click()
	{
		// Slots filled from ShowCharPerks or StartingCrewControl have no panel, so clicking them
		// does nothing.
		if (perksPanel) {
			if (perk) {
				// Locked perks can't be picked. A true result means the panel accepted the pick
				// and closed, so the tooltip and hover colour are reset.
				if (!perk.locked && perksPanel.PickPerk (perk)) {
					MouseExit ();
				}	
			} else {
				if (shipModel != null && perksPanel.PickShip (shipModel.id)) {
					MouseExit ();
				}
				if (crewMember != null && perksPanel.PickCrewman (crewMember.id)) {
					MouseExit ();
				}
			}
		}
	}

	private void ActivateTooltipPerk()
	{
		if (perk.locked) {
			tooltip.sprite = PerkDB.lockedSprite;
		} else {
			tooltip.sprite = perk.image;
		}

		// The text is padded with spaces only when the tooltip has a sprite.
		string imageBlank = "               ";
		if (tooltip.sprite == null) {
			imageBlank = "";
		}

		tooltip.showExtras = false;
		tooltip.showImageText = false;
		string s = perk.GetString (isUnlocking, charPerk);
		tooltip.ShowItem (imageBlank + s, false);
		tooltip.ShowExtras (perk.GetLockState(), perk.GetPerkTypeString());
		tooltipActive = true;
	}

	private void ActivateTooltipShip()
	{
		tooltip.sprite = shipModel.image;
		tooltip.showImageText = true;
        // The id is formatted as two digits, e.g. id 7 loads "Ship Models/ShipModel07".
        GameObject ship = ObjManager.GetShip("Ship Models/ShipModel" + shipModel.id.ToString("D2"));
        tooltip.SetAltSpaceShip(ship);
        string s = ShipDB.GetModelString(shipModel.id, null, false, false, null);
        tooltip.ShowItem(s, true, true);
		tooltipActive = true;
	}

	private void ActivateTooltipCrewman()
	{
		tooltip.sprite = image.sprite;
		tooltip.showImageText = true;
		tooltip.showExtras = false;

		string imageBlank = "               ";
		if (tooltip.sprite == null) {
			imageBlank = "";
		}

		tooltip.showImageText = false;
		string forbiddenPerks = crewMember.GetForbiddenPerks ();
		tooltip.ShowItem (imageBlank + crewMember.GetString (CrewPosition.None, null, false) + forbiddenPerks, false);
		tooltipActive = true;
	}

	private void DeactivateTooltip()
	{
		if (tooltip != null) {
			tooltip.gameObject.SetActive (false);
			tooltipActive = false;
		}
	}
	/// <summary>
	/// Hides the tooltip only if this slot showed it, so a destroyed slot doesn't leave it on
	/// screen.
	/// </summary>
	private void OnDestroy()
	{
		if (tooltipActive) {
			DeactivateTooltip ();
		}
	}
}
