using System;
using UnityEngine;

/// <summary>
/// Data container for unlocked perk for a ship / character, store the unlocked perk ID
/// </summary>
[System.Serializable]
public class CharPerk
{
    public int perkID;

    public float timeAcquired;

    /// <summary>
    /// Every unlocked perk reports level 1.
    /// </summary>
    public int level
    {
        get { return 1; }
    }

    public CharPerk(int ID)
    {
        perkID = ID;
        // Stamps the play time at unlock.
        timeAcquired = GameData.timePlayed;
    }
}
