/*
 * Reserves extra cargo space for one item ID through the ship's cargo system. Both apply and
 * tooltip round the scaled amount to an integer, so 1 at level 1, mod 2.5 gives 2 because halves
 * round to even.
 */
using UnityEngine;

[CreateAssetMenu( menuName="ShipBonus/Item Cargo Space")]
public class SB_ItemCargoSpace : ShipBonus {

	public int itemID = 20;
    public float extraCargoSpace = 1;

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        ss.cs.AddExtraCargoSpace(itemID, Mathf.RoundToInt(extraCargoSpace * level * mod)); 
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string s = "";
        
        float val = Mathf.RoundToInt( extraCargoSpace*level*mod );
        string vs = "</color><b>" + (val > 0 ? "+" : "") + val+"</b>"+colorStr;

        string itemName = ItemDB.GetItemNameModified( itemID, 1);

        s = s + colorStr + Lang.Get(5, 436, vs, itemName) /*Cargo Space For {0}:</color> <b>{1}</b>*/ + "</color>";

        return s;
    }


}
