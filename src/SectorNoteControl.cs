/*
 * Drives a sector note icon. Setup tints it from the sector's note colour, and hovering shows the
 * coordinates and note text in the shared tooltip. Clicking selects the sector on the galaxy map
 * and calls its note editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class SectorNoteControl : MonoBehaviour{
	TSector sector;
	Tooltip tooltip;

	public void Setup(TSector newSector){
		sector = newSector;
		tooltip = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip").GetComponent<Tooltip>();
		
		Color noteColor = Color.white;
		// An empty colour string leaves the icon white. The stored hex value has no leading #, so
		// one is added before parsing.
		if(sector.noteColor!=""){
			ColorUtility.TryParseHtmlString("#"+sector.noteColor, out noteColor );
		}
		
		GetComponent<Image>().color = noteColor;
	}

	public void MouseClick(){
		GalaxyMap galaxyMap = GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>();
		galaxyMap.SelectSector(sector);
		galaxyMap.EditSectorNote(false);
	}

	public void MouseEnter(){
		string s = Lang.Get(0, 156)+" <b>("+sector.x+", "+sector.y+")</b>\n\n";
		s += ColorSys.infoText2 + sector.userNote + "</color>\n";
		
		tooltip.sprite = null;
		tooltip.showExtras = false;
		tooltip.showImageText = false;
		tooltip.ShowItem(s);
	}

	public void MouseExit(){
		if(tooltip){ 
			tooltip.gameObject.SetActive(false);
		}
	}
}
