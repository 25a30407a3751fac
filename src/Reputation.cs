/*
 * Tracks standing with each faction as an integer array kept next to a per-faction ceiling.
 * ApplyRepChange scales a change by a passive skill and a global modifier, then clips gains at the
 * ceiling. SetMaxLimit and ResetMaxLimit move ceilings, and VerifyReputationLimits pulls stored
 * values back under them. ValidateLimits creates the ceilings, defaulting to 10000, when the array
 * is missing.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Reputation
{
    public int[] value;
    public int[] maxLimits;

    public int faction;

    public Reputation()
    {
        value = new int[FactionDB.count];
        ValidateLimits();
    }

    /// <summary>
    /// Each point of passive[4] raises gains and shrinks losses by 3%, so -100 at 5 points becomes
    /// -85; the casts truncate toward zero. A gain reaching a positive ceiling stops one below it:
    /// 9990 plus 50 under 10000 adds only 9. A non-positive ceiling can be reached exactly. Losses
    /// are not clipped, and the applied amount is returned.
    /// </summary>
    public int ApplyRepChange(int factionIndex, int amount, bool allowSkills)
    {
        if (allowSkills)
        {
            if (amount > 0)
            {
                amount = (int)(amount*(1 + PChar.Char.passive[4] * 0.03F));
            }
            else
            {
                amount = (int)(amount * (1 - PChar.Char.passive[4] * 0.03F));
            }
        }
        amount = (int)(amount * (1 + PChar.Char.reputationMod));

        if(amount > 0 && (value[factionIndex] + amount) >= maxLimits[factionIndex])
        {
            if(maxLimits[factionIndex] > 0)
            {
                amount = maxLimits[factionIndex] - value[factionIndex] - 1;
            }
            else
            {
                amount = maxLimits[factionIndex] - value[factionIndex];
            }
        }
        value[factionIndex] += amount;

        return amount;
    }

    private void ValidateLimits()
    {
        if (maxLimits == null)
        {
            maxLimits = new int[FactionDB.count];
            for (int i = 0; i < maxLimits.Length; i ++)
            {
                maxLimits[i] = 10000;
            }
        }
    }

    public void ResetMaxLimit(int factionIndex)
    {
        ValidateLimits();
        maxLimits[factionIndex] = 10000;
    }

    /// <summary>
    /// Only ever lowers a ceiling. A non-positive rank uses the relation value of the rank one
    /// lower.
    /// </summary>
    public void SetMaxLimit(int factionIndex, int maxRank)
    {
        ValidateLimits();
        int rankValue = FactionDB.GetRelationValue(maxRank);
        if (maxRank <= 0)
        {
            rankValue = FactionDB.GetRelationValue(maxRank - 1);
        }

        if (rankValue < maxLimits[factionIndex])
        {
            maxLimits[factionIndex] = rankValue;
        }
    }

    public void VerifyReputationLimits()
    {
        ValidateLimits();
        for (int i = 0;i < value.Length; i ++)
        {
            if(value[i] >= maxLimits[i])
            {
                if (maxLimits[i] > 0)
                {
                    value[i] = maxLimits[i] - 1;
                }
                else
                {
                    value[i] = maxLimits[i];
                }
            }
        }
    }
}
