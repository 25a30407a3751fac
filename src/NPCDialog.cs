/*
 * Runs the talk panel for an AI ship. Open or ShowNPCMessage stores the ship in the static aic and
 * fills in the text, and CreateButton adds action buttons that carry a dialog code and a step
 * number. DA_Extort resolves an extortion roll. DA_HireEscort takes a hire through offer, payment,
 * cancel or dismissal, with value1 and value2 carrying the offered price and cut between steps.
 * Update closes the panel when the ship is beyond 400 units or the post-dialog timer runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NPCDialog : MonoBehaviour
{
	public GameObject mainPanel;
	private GameObject actionsPanel;
	public GameObject baseDialogAction;

	/// <summary>
	/// Static, so every NPCDialog shares it; null means no conversation is running, and Update's
	/// timers only run while it is set.
	/// </summary>
	public static AIControl aic;
	private PlayerControl pc;
	private SpaceShip playerSS;
	
	private Text NPCName;
	private Text mainText;
	private Text btnClose;
	
	void Start ()
	{
		this.pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
		this.playerSS = pc.transform.GetComponent<SpaceShip>();
		this.mainPanel = this.transform.Find("Panel").gameObject;
		this.actionsPanel = this.mainPanel.transform.Find("ActionsPanel").gameObject;
		this.NPCName = this.mainPanel.transform.Find("NPCName").GetComponent<Text>();
		this.mainText = this.mainPanel.transform.Find("MainText").GetComponent<Text>();
		this.btnClose = this.mainPanel.transform.Find("BtnClose").Find("Text").GetComponent<Text>();
		
		this.Close();
	}
	
	float count = 1;
	
	void Update ()
	{
		if(this.mainPanel.activeSelf && this.pc == null)
			this.Close();
		
		// dialog is openned and the ship is too far away close it
		if(aic != null) 
		{
			this.count -= Time.deltaTime;
			
			if(this.count <= 0)
			{
				if(Vector3.Distance(this.pc.transform.position, aic.transform.position) > 400)
					this.Close();
			
				this.count = 1;
			}

			// EndDialog sets this to 2, so a finished dialog stays readable for two seconds and
			// then closes; ShowMessage resets it to 0.
			if(this.timeToClose > 0)
			{
				this.timeToClose -= Time.deltaTime;
				if(this.timeToClose <= 0)
				{
					this.timeToClose = 0;
					this.Close();
				}
			}
		}else{
			if(this.mainPanel.activeSelf && this.closeWhenNoAIC)
				this.Close();
		}
	}
	
	bool closeWhenNoAIC = true;
	
	private void ClearPanel()
	{
		// Children are destroyed from last to first; Destroy is deferred to the end of the frame,
		// so childCount stays the same for the whole loop.
		for(int i = 0; i < this.actionsPanel.transform.childCount; i++)
			Destroy(this.actionsPanel.transform.GetChild(this.actionsPanel.transform.childCount-i-1).gameObject);
	}
	
	public void Open(AIControl newAic)
	{
		this.closeWhenNoAIC = true;
		NPCDialog.aic = newAic;
		
		bool isMercenary = false;
		bool canBeHired = false;
		bool alreadyHasGuard = false;
		bool contrabandHunter = false;
		
		// if it is a mercenary
		if(NPCDialog.aic is AIMercenary) 
		{
			isMercenary = true;
			canBeHired = (NPCDialog.aic as AIMercenary).aiMercChar.canBeHired;
		}
		
		if(isMercenary)
		{
			if((NPCDialog.aic as AIMercenary).guardTarget == this.playerSS.transform) alreadyHasGuard = true;
			if((NPCDialog.aic as AIMercenary).Char.AIType == 5) contrabandHunter = true;
		}

		if(aic.GetSS() != null && this.playerSS != null)
			this.playerSS.ffSys.TargetIsEnemy(aic.GetSS().ffSys);

		string buttonsText = aic.Char.Name() + " [" + aic.Char.level + "]:";
		string mainText = "";
		if(alreadyHasGuard) 
		{
			mainText = Lang.Get(6, 20);
		}else{
			if(aic.Char.timesExtorted == 0)
				mainText = Lang.Get(6, 21);
			else
				mainText = Lang.Get(6, 22);
		}
		
		this.ShowMessage(buttonsText, mainText);
		
		// Hire is offered only to hireable mercenaries that are not already guarding the player
		// and whose AIType is not 5; the same AIType check and a never-extorted check gate the
		// extort button.
		if(isMercenary && canBeHired && !alreadyHasGuard && !contrabandHunter) 
		{
			this.CreateButton(2, Lang.Get(11, 3), 1);
		}
		
		if(isMercenary && alreadyHasGuard && !(aic.Char is PlayerFleetMember)) this.CreateButton(2, Lang.Get(11, 4), 4);
		
		if(!alreadyHasGuard && !contrabandHunter && aic.Char.timesExtorted == 0) this.CreateButton(1, Lang.Get(11, 0) + " - (" + this.GetExtortChanceString() + ")", 1);
		
		this.btnClose.text = Lang.Get(0, 115);
	}
	
	private void ShowMessage(string npcName, string text)
	{
		if(this.mainPanel.activeSelf) this.ClearPanel();
		SoundSys.PlaySound(6, true);
		
		this.NPCName.text = npcName;
		this.mainText.text = text;
		this.timeToClose = 0;
		this.mainPanel.SetActive(true);
	}
	
	public void ShowNPCMessage(int code, AIControl newAIControl)
	{
		// Clearing closeWhenNoAIC stops Update from closing this panel when aic is null. Code 1
		// picks one of two texts by the character's name, and any other code shows empty text.
		this.closeWhenNoAIC = false;
		
		NPCDialog.aic = newAIControl;
		string text = "";
		string btnCloseText = Lang.Get(11, 6);
		
		if(code == 1)
		{	
			string name = aic.Char.name;
			if(name == "Sam Holo")
			{
				text = Lang.Get(6, 58);
				btnCloseText = Lang.Get(11, 7);

			}else{
				text = Lang.Get(6, 57);
			}

		}
		this.ShowMessage(aic.Char.name, text);
		this.btnClose.text = btnCloseText;
	}
	
	private void CreateButton(int dialogCode, string message, int part)
	{
		GameObject obj = Instantiate(this.baseDialogAction, this.actionsPanel.transform) as GameObject;
		obj.GetComponent<DialogAction>().dialogCode = dialogCode;
		obj.GetComponent<DialogAction>().part = part;
		
		obj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = message;
	}
	
	
	/// <summary>
	/// Leaves the panel open with the outcome text, releases controls, starts the two-second
	/// auto-close and forgets the pending offer.
	/// </summary>
	private void EndDialog()
	{
		this.ClearPanel();
		this.pc.ReleaseControls(true);
		this.timeToClose = 2;
		
		this.value1 = 0;
		this.value2 = 0;
	}
	
	public void Close()
	{
		NPCDialog.aic = null;
		this.mainPanel.SetActive(false);
		this.pc.ReleaseControls(true);
		this.ClearPanel();
	}

	private int value1 = 0;
	private int value2 = 0;
	private float timeToClose = 0.0f;
	
	/// <summary>
	/// Up to 90, higher value means more chances
	/// </summary>
	private int GetExtortChance()
	{
		// No lower bound is applied. With no prior extortions, audacity 20, SKMod(16) 4 and
		// SKMod(18) 0.1, the chance is (50 - 20 + 10) * 1.1 = 44; each prior extortion takes 40
		// more off before the multiplier.
		int chance = 50 - (aic.Char.timesExtorted*40); // each try is harder
		chance -= aic.Audacity(PChar.Char.level, this.playerSS.shipClass, true);
		
		chance += (int)(PChar.SKMod(16)* 2.5f);
		chance = (int)(((float)chance) * (1 + PChar.SKMod(18)));
		
		if(chance > 90) chance = 90;

		return chance;
	}
	
	private string GetExtortChanceString()
	{
		string s = "";
		int val = this.GetExtortChance();
		if(val <= 0) s = ColorSys.infoNeg + Lang.Get(11, 2) + "</color>";
		if(val > 0 && val <= 20) s = ColorSys.infoNeg + val + "%</color>";
		if(val > 20 && val <= 40) s = ColorSys.infoNeg2 + val + "%</color>";
		if(val > 40 && val <= 55) s = ColorSys.neutral + val + "%</color>";
		if(val > 55 && val <= 70) s = ColorSys.infoPos2 + val + "%</color>";
		if(val > 70) s = ColorSys.infoPos + val + "%</color>";
		
		return "<b>" + s + "</b>";
	}
	
	public void DA_Extort()
	{
		int chance = this.GetExtortChance();
		// Reputation with the NPC's faction drops by 40 before the roll, so it is lost on success
		// and failure alike.
		PChar.AddRep(aic.Char.factionIndex, -40, true, -1, true);
		
		// Range with ints returns 1 to 100 inclusive, so a chance of 44 succeeds on 44 of 100
		// rolls and a chance of 0 or less never succeeds.
		if(UnityEngine.Random.Range(1, 101) <= chance)
		{
			this.mainText.text = ColorSys.neutral + Lang.Get(6, 23) + "</color>";
			aic.Char.timesExtorted++;
			aic.DropExtortLoot();
			
			PChar.EarnXP(aic.GetXPValue() / 2.0f, 6, aic.Char.level);
		}else{
			this.mainText.text = ColorSys.infoNeg + Lang.Get(6, 24) + "</color>";
			aic.SetNewTarget(this.playerSS.transform, false);
		}

		this.EndDialog();
	}
	
	private float GetEscortCost()
	{
		// Price factor where 1.0 is the base rate: with no prior extortions, audacity 20,
		// SKMod(16) 4 and SKMod(18) 0.1, (100 - 10 - 10) * 0.9 = 72, giving 0.72.
		return (float)(int)((100 + (aic.Char.timesExtorted*60) + (aic.Audacity(PChar.Char.level, this.playerSS.shipClass, true)- 30) - (int)(PChar.SKMod(16)* 2.5f)) * (1- PChar.SKMod(18))) / 100;
	}
	
	public void DA_HireEscort(int part)
	{
		if(part == 1)
		{
			this.ClearPanel();
			
			float escortCost = GetEscortCost();
			
			// Level 4 with factor 0.72 costs (50 + 200) * 0.72 = 180 and asks a cut of (int)43.2 =
			// 43 percent; costs below 100 and cuts below 10 are raised to those floors.
			int cost = 50 + (aic.Char.level * 50);
			cost = (int)(cost * escortCost);
			if(cost < 100) cost = 100;
			
			int cut = (int)(60 * escortCost);
			if(cut < 10) cut = 10;

			// IS RANK 1
			if(aic.Char.rank == 1)
			{
				cost *= 2;
				cut = (int)(cut * 1.25f);
			}
			
			// A cut above 100 percent ends the dialog with a refusal text and no buttons.
			if(cut > 100)
			{
				this.mainText.text = ColorSys.neutral + Lang.Get(6, 25) + "</color>";
				
				this.EndDialog();
				return;
			}
			
			// This is the percentage still free after the cuts of current fleet members; the
			// offered cut is shown in the negative colour when it exceeds it.
			int maxMemberCut = (int)((1 - PChar.Char.GetFleetCut())*100);
			
			string c1 = "</color><b>" + MarketSystem.GetSimplePriceString(cost, true) + "</b>" + ColorSys.infoPos;
			string c2 = "</color>" + ColorSys.money2 + "<b>" + cut + "%</b></color>" + ColorSys.infoPos;

			this.mainText.text = ColorSys.infoPos + Lang.Get(6, 26, c1, c2) + "</color>";
			
			if(maxMemberCut < 100)
			{
				string color = ColorSys.silver;
				if(cut > maxMemberCut) color = ColorSys.infoNeg;
				this.mainText.text += " (" + color + Lang.Get(23, 98, "<b>" + maxMemberCut.ToString("0") + "%</b></color>") + ")";
			}
			
			this.mainText.text += "\n\n" + ColorSys.mediumGray + Lang.Get(0, 120) + "</color>\n";
			
			if(aic.Char.shipData.weapons.Count == 0)
			{
				this.mainText.text += "-";
			}else{
				this.mainText.text += aic.Char.shipData.GetInstalledWeaponsString(aic.GetSS());
			}
			
			this.mainText.text += aic.GetSS().GetShipBaseStats();
			
			// The accept button appears only when the player can pay now; cancel is always
			// offered.
			if(this.pc.transform.GetComponent<CargoSystem>().credits >= cost)  this.CreateButton(2, "Ok", 2);
			this.CreateButton(2, Lang.Get(11, 5), 3);
			
			this.value1 = cost;
			this.value2 = cut;
		}
		
		if(part == 2)
		{
			this.ClearPanel();
			
			CargoSystem cargo = this.pc.transform.GetComponent<CargoSystem>();

			float memberCut = PChar.Char.GetFleetCut();
			
			// Both limits are checked again at payment time, since credits or fleet cuts may have
			// changed after the offer was shown.
			if(cargo.credits < this.value1 || memberCut + (this.value2/100.0f) > 1)
			{

				this.mainText.text = ColorSys.neutral + Lang.Get(6, 27) + "</color>";
				this.EndDialog();
				return;
			}
			
			this.mainText.text = ColorSys.infoPos + Lang.Get(6, 28) + "</color>";
			cargo.credits -= this.value1;
			
			(aic as AIMercenary).SetGuardTarget(this.playerSS.transform, this.value1, this.value2/100.0f);
			(aic as AIMercenary).aiMercChar.dockedStationID = -1;
			(aic as AIMercenary).aiMercChar.sectorIndex = GameData.data.currentSectorIndex;
			(aic as AIMercenary).aiMercChar.SetBehaviour(0, true);
			PChar.Char.mercenaries.Add((aic as AIMercenary).aiMercChar);
			
			if(GameData.data.gameMode == 1) GameObject.FindGameObjectWithTag("Arena").GetComponent<ArenaControl>().RemoveMercenary(aic.Char as AIMercenaryCharacter);

			this.EndDialog();

			FleetControl.instance.UpdatePositions(-1);
			FleetControl.instance.Refresh(pc.mercenaries.Count == 1);
			
			PChar.ShowTutorial(72, false);
		}

		if(part == 3) // cancel
		{
			this.Close();
		}
		
		if(part == 4) // dismiss
		{
			this.mainText.text = ColorSys.neutral + Lang.Get(6, 29) + "</color>";
			
			(aic as AIMercenary).RemoveGuardTarget(1.5f);
			PChar.Char.mercenaries.Remove((aic as AIMercenary).aiMercChar);
			FleetControl.instance.RefreshDelayed();
			
			Inventory.instance.RefreshIfOpen(null, true, true);
			this.EndDialog();
		}
	}

	public void DA_Trade(int part)
	{

	}
}
