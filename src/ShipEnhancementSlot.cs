/*
 * Drives one UI row showing a ship enhancement slot. Awake finds the child text and button, plus
 * an optional button label and confirm-delete panel, which starts hidden. Setup stores the bonus
 * ID, mode and owning ShipEnhancement, then renders the row. Clicks forward the stored ID back to
 * that owner.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipEnhancementSlot : MonoBehaviour{
	
	public int mode;

	public int shipBonusID;

	Text mainText;
	Text BtnText;
	GameObject btnGO;
	GameObject confirmDeleteGO;
	ShipEnhancement shipEnhancement;

	void Awake () {
		mainText = transform.Find("Text").GetComponent<Text>();
		btnGO = transform.Find ("Button").gameObject;
		if (btnGO.transform.Find("Text")) {
			BtnText = btnGO.transform.Find ("Text").GetComponent<Text>();
		}
		if (transform.Find("ConfirmDeletePanel")) {
			confirmDeleteGO = transform.Find("ConfirmDeletePanel").gameObject;
			confirmDeleteGO.SetActive (false);
		}
	}
	
	public void Setup(int shipBonusID, int mode, ShipEnhancement shipEnhancement){
		this.mode = mode;
		this.shipBonusID = shipBonusID;
		this.shipEnhancement = shipEnhancement;
		ShowData ();
	}

	// On a separate function if we need to refresh it without setting variables
	void ShowData(){
		// An ID of -1 marks an empty slot, which hides the button.
		if(shipBonusID == -1){
			btnGO.SetActive(false);
			mainText.text = ColorSys.mediumGray+"<i>Free Slot</i></color>";
		} else {
			btnGO.SetActive(true);
			ShipBonus.hideFleetShipGainText = false;
			ShipBonus sb = ShipBonusDB.Get(shipBonusID);
			int rank = sb.shipEnhancementRank;
			string ns ="";
			ns = ItemDB.GetRarityColor(rank, false)+"<b>["+Lang.Get(23,71, rank)+"]</b></color> ";

			// Scales the bonus by the ship's enhancement bonus, so a bonus of 0.25 gives a
			// multiplier of 1.25.
			float bonusModMultiplier = 1 + PlayerControl.inst.GetSpaceShip.stats.enhancementModBonus;
			mainText.text = ns+sb.GetStr(1, bonusModMultiplier, ColorSys.infoText3);
			// BtnText is only assigned if the button has a "Text" child, so this relabel relies on
			// that child existing.
			if(mode == 1){
				BtnText.text = Lang.Get(0, 51);
			}
		}
		// Every refresh closes any open delete confirmation.
		if(confirmDeleteGO != null)
			confirmDeleteGO.SetActive(false);
	}

	public void SlotClick(){
		shipEnhancement.SelectShipBonus(shipBonusID);
	}

	public void RemoveEnhancement(){
		// The owner performs the removal, and the panel is closed afterwards.
		shipEnhancement.RemoveEnhancementFromShipModel(shipBonusID);
		if(confirmDeleteGO != null)
			confirmDeleteGO.SetActive(false);
	}
}
