/*
 * Holds one faction reputation effect of a perk: a rank to set, a rank cap and a modifier, which
 * Perk.GetEffects lists.
 */
using System;
using UnityEngine;

[Serializable]
public class ReputationChange
{
    public TFaction faction;
    [Tooltip("Set to rank: -3 to 3")]
    public bool setToRank;
    public int setRankValue;
    [Tooltip("Value modifier after seting rank.")]
    public int modifier;
    [Tooltip("Set max value limit: -3 to 3")]
    public bool setMaxRank;
    public int maxRankValue;

    public ReputationChange()
    {

    }
}
