/*
 * Stores configured drone bonuses, merges them into a ship's drone modifier block, and builds the
 * matching tooltip text. Numeric fields are scaled by level times mod and add up across stacked
 * bonuses. The two flags can only be switched on, and the explode multiplier is added unscaled.
 * GetStr works from the same values and writes one tab-indented line for each nonzero entry, all
 * under one shared header.
 */
using UnityEngine;

[CreateAssetMenu(menuName="ShipBonus/Drone Modifiers")]
public class SB_DroneModifiers : ShipBonus {

    public float dmgMod;
    public float speedBonus;
    public float HPBonus;
    public bool partsRecovery;
    public bool autoTargeting;

    [Tooltip("When higher than 0, drones will explode when destroyed, causing damage equal to this times its base HP.")]
    public float explodeOnDestroyMod;


    public override void ApplyBonus(SpaceShip ss, int level, float mod) {
        // Runs before any droneMods field is read or written.
        ss.stats.ValidateDroneMods();
        ss.stats.droneMods.dmgMod += dmgMod * level * mod;
        ss.stats.droneMods.speedBonus += speedBonus * level * mod;
        ss.stats.droneMods.HPbonus += HPBonus * level * mod;
        // Flags are only ever set to true here. Stacked bonuses therefore combine as a logical OR,
        // and a false value never clears a flag.
        if( partsRecovery ) ss.stats.droneMods.partsRecovery = partsRecovery;
        if( autoTargeting ) ss.stats.droneMods.autoTargeting = autoTargeting;
        // Unlike the other fields, this multiplier ignores level and mod, so two bonuses of 1.5
        // each give 3.
        if( explodeOnDestroyMod != 0 ) {
            ss.stats.droneMods.explodeOnDestroyMod += explodeOnDestroyMod;
        }
    }


    public override string GetStr(int level, float mod, string colorStr) {
        string s = string.Empty;
        float val;

        // Damage is a fraction shown as a percent: dmgMod 0.1 at level 3, mod 1 gives 0.3, shown
        // as +30%.
        val = dmgMod * level * mod;
        if( val != 0 ) s = "\t" + colorStr + Lang.Get(0, 430)/*Drone Damage*/ + ":</color> <b>" + (val > 0 ? "+" : "") + (val * 100).ToString("0") + "%</b>";
        
        val = speedBonus * level * mod;
        if( val != 0 ) {
            if( s != string.Empty ) s += "\n";
            s += "\t" + colorStr + Lang.Get(0, 145)/*Drone Speed*/ + ":</color> <b>" + (val > 0 ? "+" : "") + val.ToString("0.#") + " " + Lang.perSec + "</b>";
        }
        
        val = HPBonus * level * mod;
        if( val != 0 ) {
            if( s != string.Empty ) s += "\n";
            s += "\t" + colorStr + Lang.Get(0, 399)/*Drone HP*/ + ":</color> <b>" + ( val > 0 ? "+" : "" ) + val.ToString("0.#") + "</b>";
        }
        
        if( partsRecovery ) {
            if( s != string.Empty ) s += "\n";
            s += "\t" + colorStr + Lang.Get(0, 426, "<b>" + Lang.Get(3, 46)/*Destroyed Drones*/ + "</b>") /*Recover some Spare Parts from destroyed Drones*/ + "</color>";
        }

        if( autoTargeting ) {
            if( s != string.Empty ) s += "\n";
            s += "\t" + colorStr + Lang.Get(0, 423)/*Drones Auto-Target weapons*/ + "</color>";
        }

        if( explodeOnDestroyMod != 0 ) {
            if( s != string.Empty ) s += "\n";
            string explodeStr = "<b>" + explodeOnDestroyMod.ToString("0.#") + "x</b>";
            s += "\t" + colorStr + Lang.Get(0, 427, explodeStr)/*Drone explode on death*/ + "</color>";
        }

        // The header is added only when at least one line was produced, so a bonus whose fields
        // are all zero or false returns an empty string.
        if( s != string.Empty ) s = Lang.Get(0, 425) + ":\n" + s;

        return s;
    }


}
