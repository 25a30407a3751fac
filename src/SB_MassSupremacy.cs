using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Mass Supremacy")]
public class SB_MassSupremacy : ShipBonus {

    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        // Only ever sets the flag to true. Level and mod are ignored.
        ss.stats.massSupremacy = true;
    }

    public override string GetStr(int level, float mod, string colorStr) {
        return colorStr + Lang.Get(5 ,425 )/*Heavier ship will get greater benefit when boosting, at the expanse of being more fragile (excluding Freighters)*/+"</color>";
    }

}
