using UnityEngine;

[CreateAssetMenu( menuName = "ShipBonus/Prodigy for 3rd Seat")]
public class SB_Prodigy3rdSeat : ShipBonus {

    public override string GetStr(int level, float mod, string colorStr) {
        // Text only. This class has no ApplyBonus override.
        return colorStr + Lang.Get(5, 406)/*Grants Prodigy bonuses to 3rd Seat when on Main Seat*/+ "</color>";
    }

}
