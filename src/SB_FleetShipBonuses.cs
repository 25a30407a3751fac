/*
 * Wraps other bonuses and applies them to fleet ships, optionally only to ships from one
 * manufacturer.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Fleet Ship Bonuses")]
public class SB_FleetShipBonuses : ShipBonus {

	[Header("Bonuses for Fleet Ships (manufacturer optional)")]
	public TFaction manufacturer;
    public ShipBonus[] shipBonuses;

    public override void ApplyFleetShipBonus(SpaceShip fleetShipSS, int level, float mod) {
        // TFaction.Any matches every ship. Otherwise the fleet ship's model manufacturer must
        // equal the configured one, or nothing is applied.
        if( manufacturer == TFaction.Any || manufacturer == fleetShipSS.stats.modelData.manufacturer ) {
            for (int i = 0; i < shipBonuses.Length; i++) {
                    shipBonuses[i].ApplyBonus(fleetShipSS, level, mod);
            }
        }
    }

    public override string GetStr(int level, float mod, string colorStr) {
        string s = "";

        // The static flag is set once the header is written. While it stays true, later fleet
        // bonuses list their lines without repeating the header.
        if( ShipBonus.hideFleetShipGainText == false ) {
            if( manufacturer != TFaction.Any ) s = "<b>" + FactionDB.GetFaction((int)manufacturer).factionControlName + "</b> ";
            s += Lang.Get(23, 137) + ":"; // "Each of your Fleet Ships gains {0}:"
            ShipBonus.hideFleetShipGainText = true;
        }

        for( int i = 0; i < shipBonuses.Length; i++ ) {
            if (s != "")
                s += "\n";
			// Nested bonuses get the four-argument GetStr with true, which also tab-indents their
			// later lines.
			s += "\t" + shipBonuses[i].GetStr(level, mod, colorStr, true);
        }

        return s;
    }

}
