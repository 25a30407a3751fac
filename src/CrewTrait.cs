/*
 * Describes one crew trait that grants a ship bonus, optionally limited to certain crew positions.
 * Every public member calls Validate first, which fills in state lazily: an empty positions list,
 * the ShipBonus lookup and a random modifier when it is still zero.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CrewTrait{
	public List<CrewPosition> positions; //max 1 right now
	public bool hidePositions=false;
	public int shipBonusID;
	[System.NonSerialized]
	private ShipBonus shipBonusObj;
	public int level;
	public float modifier; //percentage of what original bonus is worth in the current crew.
	
	
	public bool PositionAllowed(CrewPosition position){
		Validate();
		// An empty positions list means any position is allowed.
		return positions.Count==0 || positions.Contains(position);
	}
	
	public ShipBonus ShipBonus(){
		Validate();
		return shipBonusObj;
	}
	
	
	
	private void Validate(){
		if (positions==null) {
			positions= new  List<CrewPosition>();
		}
		if (shipBonusObj==null) {
			shipBonusObj= ShipBonusDB.Get(shipBonusID);
		}
		if (modifier==0) { 
			// Zero counts as unset. The roll gives 0.70 to 1.20 in steps of 0.01; for example, a
			// NextDouble of 0.5 gives 0.95.
			float randMod=(float) System.Math.Round(CrewDB.Rand.NextDouble()*.5, 2); 
			modifier= 0.7f+ randMod;
		}
	}
	
	public string GetString(string color, SpaceShip ss){
		Validate();
		if (shipBonusObj==null) {
			return "";
		}
		
		string start= "";
		string posString="";
		if (positions!=null && !hidePositions) {
			for(int i=0;i<positions.Count;i++){
				if (posString!="") {
					posString+= ", ";
				}
				posString+=Lang.Get(23, 10+ ((int) positions[i])*2);
			}	
		}
		if (posString!="") {
			start= Lang.Get(23, 103, "<b>" + posString +"</b>")+":\n";
		}
		return start + "\t"+  shipBonusObj.GetStr(level, modifier, color, true);
	}
	
}
