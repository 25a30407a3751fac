/*
 * Backs a galaxy-map box icon. Setup stores the sector and the player's cargo and finds the shared
 * tooltip, and must run before any hover. On hover, the tooltip lists, for each station in the
 * sector, the cargo items stored there.
 */
using UnityEngine;
using UnityEngine.UI;

public class SectorItemsControl : MonoBehaviour {
	TSector sector;
	CargoSystem cs;
	Tooltip tooltip;

	public void Setup(TSector newSector, CargoSystem newCs)
	{
		sector = newSector;
		cs = newCs;

		tooltip = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip").GetComponent<Tooltip>();
	}

	public void MouseEnter()
	{
		string s = "";
		string stockedItems="";
		Station station;
		GenericCargoItem tempItem;
		ShipModelData smd = cs.GetComponent<SpaceShip>().stats.modelData;
		for(int i=0; i<sector.stationIDs.Count; i++){
			station = GameData.data.stationList[sector.stationIDs[i]];
			
			stockedItems="";
			for(int j=0;j<cs.cargo.Count;j++){
				// Cargo is matched to a station by stockStationID, and stations holding nothing
				// are left out of the text.
				if(cs.cargo[j].stockStationID == sector.stationIDs[i]){
					tempItem = new GenericCargoItem(cs.cargo[j].itemType, cs.cargo[j].itemID, cs.cargo[j].rarity, currModel:smd, extraData:cs.cargo[j].extraData);
					stockedItems+=tempItem.nameWithQnt( cs.cargo[j].qnt ) + "\n";
				}
			}
			if(stockedItems!=""){
				string relationColor = FactionDB.GetRelationColor(PChar.GetRep(station.factionIndex));
				// A blank line separates station blocks, but none comes before the first.
				if(s!="") s+="\n";
				s+="Stored in <b>"+relationColor+station.stationName +" ["+station.level+"]</color></b>:\n\n"+ stockedItems;
			}
		}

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
