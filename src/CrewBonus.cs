/*
 * Defines crew skills as ScriptableObject assets that modify a ship's stats and describe
 * themselves in text. Each holds a per-level bonus array. ApplyBonus picks the entry for the crew
 * level, scales it by mod and adds it to, or multiplies it into, one stat on SpaceShip.stats.
 * GetStr builds the matching localized line with colour markup.
 */
using UnityEngine;

[System.Serializable]
public class CrewBonus : ShipBonus {
    /// <summary>
    /// One entry per crew level: level 1 reads bonus[0]. Levels above the array length are clamped
    /// to the last entry, e.g. with 3 entries level 5 uses bonus[2]. Levels below 1 have no valid
    /// entry.
    /// </summary>
    public float[] bonus = new float[1];

    /// <summary>
    /// The base version changes nothing and shows an empty string. Each subclass overrides both
    /// methods.
    /// </summary>
    public override void ApplyBonus(SpaceShip ss, int level, float mod){    
        }

    public override string GetStr(int level, float mod, string colorStr){
        return "";
        }
   }

[System.Serializable]
[CreateAssetMenu(menuName = "Crew Bonus/Acceleration")]
public class CB_Acceleration : CrewBonus{
    public override void ApplyBonus(SpaceShip ss, int level, float mod){
    if(level > bonus.Length) level = bonus.Length;
    // Scaled by the base mass of the ship's class, indexed from class 1. For example, bonus 10,
    // mod 1 and baseMass 200 add 20. The text shows only bonus × mod, without the mass factor.
    ss.stats.acceleration += bonus[level - 1] * mod * GameDefinitions.shipClassDef[ss.shipClass - 1].baseMass/100;
    }

    public override string GetStr(int level, float mod, string colorStr){
        if(level > bonus.Length) level = bonus.Length;
        string sign = "";
        if(bonus[level - 1] * mod > 0)    
        sign = "+";
        return colorStr + Lang.Get(5, 8) + ":</color> <b>" + sign + (bonus[level-1]*mod).ToString("0") + "</b> " + Lang.Get(5, 147);
        }
}

    [CreateAssetMenu(menuName = "Crew Bonus/Warp Distance")]
public class CB_Navigation : CrewBonus{
        public override void ApplyBonus(SpaceShip ss, int level, float mod){
        if(level > bonus.Length) level = bonus.Length;
        // Ships with no warp distance gain nothing.
        if(ss.stats.warpDistance > 0)
            ss.stats.warpDistance += bonus[level - 1] * mod;
        }
    public override string GetStr(int level, float mod, string colorStr){
        if(level > bonus.Length) level = bonus.Length;
        string sign = "";
        if(bonus[level - 1] > 0)
        sign = "+";
        return colorStr + Lang.Get(5, 18) + ":</color> <b>" + sign + (bonus[level-1] * mod).ToString("0") + "</b>";
        }
}

    [CreateAssetMenu(menuName = "Crew Bonus/Energy Storage")]
public class CB_PowerManagement : CrewBonus{
        public override void ApplyBonus(SpaceShip ss, int level, float mod){
            if(level > bonus.Length) level = bonus.Length;
            // Multiplies rather than adds, e.g. 0.1 at mod 1 gives ×1.1 energy, shown as "+10".
            ss.stats.baseEnergy *= 1 + bonus[level - 1] * mod;
        }

        public override string GetStr(int level, float mod, string colorStr){
            if(level > bonus.Length) level = bonus.Length;
            string sign = "";
            if(bonus[level - 1] > 0)    
                sign = "+";
            return colorStr + Lang.Get(5, 234, (sign + (bonus[level-1] * 100 * mod).ToString("0"))) + "";
        }
}

    [CreateAssetMenu(menuName = "Crew Bonus/Energy Generation")]
public class CB_PowerOptimization : CrewBonus{
 public override void ApplyBonus(SpaceShip ss, int level, float mod){
            if(level > bonus.Length) level = bonus.Length;
                // Stored as a fraction and displayed as a percentage, e.g. 0.05 shows "+5%".
                ss.stats.rawEnergyBonus += bonus[level - 1] * mod;

        }

        public override string GetStr(int level, float mod, string colorStr){
            if(level > bonus.Length) level = bonus.Length;
            string sign = "";
            if(bonus[level - 1] > 0)    
                sign = "+";
            return colorStr + Lang.Get(5, 235, (sign + (bonus[level-1] * 100 * mod).ToString("0") + "%"));
        }
}

[CreateAssetMenuAttribute(menuName = "Crew Bonus/Prospect")]
public class CB_Prospect : CrewBonus{
     public override void ApplyBonus(SpaceShip ss, int level, float mod){
            if(level > bonus.Length) level = bonus.Length;
            ss.stats.specialMetalBonus += bonus[level - 1] * mod;
        }
     public override string GetStr(int level, float mod, string colorStr){
            if(level > bonus.Length) level = bonus.Length;
            string sign = "";
            if(bonus[level - 1] > 0)    
                sign = "+";
            // The colour tag is placed after the value inside the localized text, unlike the other
            // bonuses.
            return Lang.Get(5, 238, "<b>" + (sign + (bonus[level-1] * 100 * mod).ToString("0") + "%") + "</b>"+colorStr) + "</color>";
        }
}

[CreateAssetMenuAttribute(menuName = "Crew Bonus/Scanning")]
public class CB_Scanning : CrewBonus{
   public override void ApplyBonus(SpaceShip ss, int level, float mod){
            if(level > bonus.Length) level = bonus.Length;
          // Rounded to a whole number, so a scaled bonus of 2.5 adds 3 and small values can add
          // nothing.
          ss.stats.scannerPower += Mathf.RoundToInt(bonus[level - 1] * mod);
        }

        public override string GetStr(int level, float mod, string colorStr){
            if(level > bonus.Length) level = bonus.Length;
            string sign = "";
            if(bonus[level - 1] > 0)    
                sign = "+";
            return colorStr + Lang.Get(5, 12) + ":</color> <b>" + sign + (bonus[level-1] * mod).ToString("0") + "</b>";
        }
}

[CreateAssetMenuAttribute(menuName = "Crew Bonus/Sensors")]
public class CB_Sensors : CrewBonus{
     public override void ApplyBonus(SpaceShip ss, int level, float mod){
            if(level > bonus.Length) level = bonus.Length;
            // Rounded like scanning. The sign comes from the scaled value, so a negative mod shows
            // no plus.
            ss.stats.sensorPower += Mathf.RoundToInt(bonus[level - 1] * mod);
        }

     public override string GetStr(int level, float mod, string colorStr){
            if(level > bonus.Length) level = bonus.Length;
            float percentText = bonus[level - 1] * mod;
            return colorStr + Lang.Get(5, 256) + ":</color> <b>" + ((percentText > 0) ? "+" : "") + percentText.ToString("0") + "</b>";
        }
}

[CreateAssetMenuAttribute(menuName = "Crew Bonus/Strafe Speed")]
public class CB_StrafeSpeed : CrewBonus{
        public override void ApplyBonus(SpaceShip ss, int level, float mod){
            if(level > bonus.Length) level = bonus.Length;
            // Scaled by class base mass like acceleration. The text shows the unscaled value to
            // one decimal.
            ss.stats.strafeSpeed += bonus[level - 1] * mod * GameDefinitions.shipClassDef[ss.shipClass - 1].baseMass/100;
        }
        public override string GetStr(int level, float mod, string colorStr){
            if(level > bonus.Length) level = bonus.Length;
            string sign = "";
            string units = Lang.Get(5, 147);
            if(bonus[level - 1] > 0)    
                sign = "+";
            return colorStr + Lang.Get(5, 11) + ":</color> <b>" + sign + (bonus[level-1] * mod).ToString("0.#") + "</b> " + units;
        }

}

[CreateAssetMenuAttribute(menuName = "Crew Bonus/Tech Level")]
public class CB_Tecnology : CrewBonus{
     public override void ApplyBonus(SpaceShip ss, int level, float mod){
            if(level > bonus.Length) level = bonus.Length;
            // Rounded to a whole tech level.
            ss.stats.techLevelBonus += Mathf.RoundToInt(bonus[level - 1] * mod);
        }

        public override string GetStr(int level, float mod, string colorStr){
            if(level > bonus.Length) level = bonus.Length;
            string sign = "";
            if(bonus[level - 1] > 0)    
                sign = "+";
            return colorStr + Lang.Get(5, 249, (sign + (bonus[level-1] * mod).ToString("0")));
        }
}

[CreateAssetMenuAttribute(menuName = "Crew Bonus/Trading")]
public class CB_Trading  : CrewBonus{
        public override void ApplyBonus(SpaceShip ss, int level, float mod){
            if(level > bonus.Length) level = bonus.Length;
            // Added as a fraction; the text multiplies by 100, e.g. 0.025 shows "+2.5".
            ss.stats.tradeMod += bonus[level - 1] * mod;
        }
        public override string GetStr(int level, float mod, string colorStr){
            if(level > bonus.Length) level = bonus.Length;
            float percentText = bonus[level - 1] * mod;
            return colorStr + Lang.Get(5, 233, ((percentText > 0 ? "+" : "") + (percentText * 100).ToString("0.#")));
        }
}

[CreateAssetMenuAttribute(menuName = "Crew Bonus/Turn Speed")]
public class CB_TurnSpeed : CrewBonus{
     public override void ApplyBonus(SpaceShip ss, int level, float mod){
            if(level > bonus.Length) level = bonus.Length;
            ss.stats.turnSpeed += bonus[level - 1] * mod;

        }
     public override string GetStr(int level, float mod, string colorStr){
            if(level > bonus.Length) level = bonus.Length;
            string sign = "";
            if(bonus[level - 1] > 0)    
                sign = "+";
            return colorStr + Lang.Get(5, 10) + ":</color> <b>" + sign + (bonus[level-1] * mod).ToString("0.#") + "</b>";
        }
}

[CreateAssetMenuAttribute(menuName = "Crew Bonus/Velocity")]

public class CB_Velocity : CrewBonus{
    public override void ApplyBonus(SpaceShip ss, int level, float mod){
        if(level > bonus.Length) level = bonus.Length;
        // Multiplies maximum speed, e.g. 0.05 gives ×1.05, shown as "+5%".
        ss.stats.maxSpeed *= 1 + (bonus[level - 1] * mod);
        }
     public override string GetStr(int level, float mod, string colorStr){
            if(level > bonus.Length) level = bonus.Length;
            string sign = "";
            if(bonus[level - 1] > 0)    
                sign = "+";
            return colorStr + Lang.Get(5, 9) + ":</color> <b>" + (sign + (bonus[level-1] * 100 * mod).ToString("0") + "%</b>");
        }

}
