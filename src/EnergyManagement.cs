/// <summary>
/// Energy split for one ship across three channels indexed 0..2 in level. A level of zero or more
/// raises the channel's effect (valueMod) by valueBonus per step and its cost (energyMod) by 50%
/// per step. Negative levels lower both by 33% per step, and -3 switches the channel off, where
/// both return 0. SetModifier must run first to load crew efficiency and the ship's
/// energyControlModifier, which scales gains up (generalPosMod) and extra cost down
/// (generalNegMod). The cost helpers multiply ship stat costs by channel 1 (shield) or channel 2
/// (impulse, boost, strafe).
/// </summary>
public class EnergyManagement
{
    public int[] level = new int[3];
    private float[] valueBonus = new float[] { 0.15f, 0.25f, 0.1f };
    /// <summary>
    /// Crew multipliers; SetModifier fills entries 1 and 2, and entry 0 stays 1.
    /// </summary>
    private float[] modifier = new float[] { 1f, 1f, 1f };
    private float generalPosMod;
    private float generalNegMod;
    private const float energyIncrease = 0.5f;
    private const float valuePenalty = 0.33f;
    private const float energyDecrease = 0.33f;

    public void SetModifier(SpaceShip ss)
    {
        this.modifier[1] = ss.crew.efficiency[0];
        float num = 0f;
        if (ss.crew.isPlayer)
        {
            num = ss.crew.efficiency[1] - 1f;
            if (num < 0f)
            {
                num = 0f;
            }
        }
        // For player crews, half of any efficiency above 1 is removed. Efficiency 1.4 gives num
        // 0.4 and a multiplier of 1.2, while a non-player crew keeps 1.4.
        this.modifier[2] = ss.crew.efficiency[1] - (num / 2f);
        // A zero multiplier would cancel the channel entirely, so 0.1 is used instead.
        if (this.modifier[2] == 0f)
        {
            this.modifier[2] = 0.1f;
        }
        this.generalPosMod = 1f + ss.stats.energyControlModifier;
        this.generalNegMod = 1f - ss.stats.energyControlModifier;
    }

    public float valueMod(int type)
    {
        if (this.level[type] >= 0)
        {
            // For example, level 2 on channel 0 with generalPosMod 1 and a multiplier of 1 gives 1
            // + 2*0.15 = 1.3.
            return (1f + ((this.level[type] * this.valueBonus[type]) * this.generalPosMod)) * this.modifier[type];
        }
        if (this.level[type] == -3)
        {
            return 0f;
        }
        return (1f + ((this.level[type] * 0.33f) * this.generalPosMod)) * this.modifier[type];
    }

    public float energyMod(int type)
    {
        if (this.level[type] >= 0)
        {
            // Higher levels cost more, lessened by energy control: level 2 with generalNegMod 0.9
            // gives 1 + 2*0.5*0.9 = 1.9.
            return 1f + ((this.level[type] * 0.5f) * this.generalNegMod);
        }
        if (this.level[type] == -3)
        {
            return 0f;
        }
        // Lower levels save energy, and energy control increases the saving: level -1 with
        // generalPosMod 1 gives 0.67.
        return 1f + ((this.level[type] * 0.33f) * this.generalPosMod);
    }

    public string GetEnergyString(int type)
    {
        if (this.level[type] >= 0)
        {
            // Shows the cost multiplier as a percentage, in the negative color when it is raised;
            // level 1 with generalNegMod 1 shows 150%.
            return ((this.level[type] > 0) ? ColorSys.infoNeg : ColorSys.silver) + ((1f + ((this.level[type] * 0.5f) * this.generalNegMod)) * 100f).ToString("0") + "%</color>";
        }
        if (this.level[type] < 0)
        {
            if (this.level[type] == -3)
            {
                return ColorSys.infoNeg2 + "<b>OFF</b></color>";
            }
            return ColorSys.infoPos + ((1f + ((this.level[type] * 0.33f) * this.generalPosMod)) * 100f).ToString("0") + "%</color>";
        }
        return "100%";
    }

    /// <summary>
    /// Returns 0 at level 0; otherwise it returns valueMod(2) less 0.9, so a neutral multiplier of
    /// 1 with level -1 gives about -0.23.
    /// </summary>
    public float soundMod()
    {
        if (this.level[2] != 0)
        {
            return this.valueMod(2) - 0.9f;
        }
        return 0f;
    }

    public float ShieldCost(ShipStats stats)
    {
        return this.energyMod(1) * stats.shieldEnergyCost;
    }

    public float ImpulseCost(ShipStats stats)
    {
        return this.energyMod(2) * stats.impulseEnergyCost;
    }

    public float SpeedBoosterCost(ShipStats stats)
    {
        return this.energyMod(2) * stats.speedBoostCost;
    }

    public float StrafeCost(ShipStats stats)
    {
        return this.energyMod(2) * stats.strafeEnergyCost;
    }
}
