/*
 * Shows a sector title when the scene starts. The coordinates and controlling faction are typed
 * out one character at a time with a sound per character. The level and reputation line is then
 * added at once, and the text hides after four seconds. In game mode 1 the component disables
 * itself and shows nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTittle : MonoBehaviour{
	string tempStr;
	string baseStr;
	string relation;
	Text textUI;
	void Start()
	{
		if(GameData.data.gameMode==1){
			enabled = false;
			return;
		}
		textUI = transform.Find("Text").GetComponent<Text>();

		TSector sector = GameData.data.GetCurrentSector();
		baseStr = Lang.Get(0,156) + " (" + sector.x +", " + sector.y +")";
		if(sector.factionControl>=0){
			baseStr+="\n"+Lang.Get(0,157, FactionDB.GetFaction(sector.factionControl).factionControlName);
		}

		relation = "\n"+Lang.Get(0,128);
		relation+=" "+PChar.Char.GetDifficultyColor(sector.level)+sector.level+"</color>";
		if(sector.factionControl>=1){
			relation+= " - " + FactionDB.GetRelationName(PChar.GetRep(sector.factionControl));
		}

		tempStr = "";
		StartCoroutine("ShowText");
		textUI.gameObject.SetActive(true);
	}
	IEnumerator ShowText()
    {
    	for(int i=0;i<baseStr.Length;i++){
            tempStr+=baseStr[i];
            textUI.text = tempStr;
            yield return new WaitForSeconds(0.06f);
            SoundSys.PlaySound(13);
        }

        // The relation line is added whole after typing ends, so it never appears half-typed.
        textUI.text+=relation;

        yield return new WaitForSeconds(4);
		textUI.gameObject.SetActive(false);
	}
}//end scriptClass
