/*
 * Defines a perk asset: its localized texts, lock and visibility settings, and the ship bonuses,
 * reputation changes and starting resources it grants. GetString builds the rich-text tooltip from
 * GetName, GetHowToUnlock and GetEffects. It then adds flavor text and, in game, a note naming the
 * character's other background perk. showLevel decides how much a locked perk reveals.
 * GetLockState gives the lock status and, for feat and karma perks, a best time. The Apply methods
 * pass every ship bonus to a ship or character with the given level and multiplier.
 */
using System;
using UnityEngine;

/// <summary>
///Data container for Character Perk
/// </summary>
[CreateAssetMenu(menuName = "Perk")]
public class Perk : ScriptableObject
{
    public int id;
    public string refName;
    /// <summary>
    /// 0=name, 1=unlockText, 2=flavorText
    /// </summary>
    public int textIndex;
    public PerkType type;
    public Sprite image;
    [Tooltip("Duration in seconds. 0 == permanent")]
    public float duration;

    [Header("Locked by default?")]
    public bool locked = true;
    [Tooltip("0 == Hide all, 1 == Show Name, 2 == Show how to unlock, 3  == Show effects")]
    public int showLevel = 2;

    [Header("Bonuses / Effects:")]
    public ShipBonus[] shipBonus;
    public ReputationChange[] repChanges;

    public int startingPoints;
    public float startingCredits;
    public bool unlockOnRelaxedMode;
    public int statMode;

    public bool showLockState;
    [TextArea(4, 8)]
    public string unlockTextRef;

    [Tooltip("When On, will unlock achievement when ACQUIRE this perk"), Space]
    public bool isAchievement;
    [TextArea(6, 15)]
    public string text;

    [Tooltip("Remove this quests by refCode")]
    public int[] removeQuests;
    public Perk[] replacePerks;

    /// <summary>
    /// timeRecord is the best time in seconds, read only by GetLockState for feat and karma perks,
    /// and is not saved with the asset.
    /// </summary>
    [NonSerialized]
    public float timeRecord;

    /// <summary>
    ///Return name of perk, accessed via Lang index 
    /// </summary>
    public string Name()
    {
        // Texts come from Lang table 24 at three consecutive entries starting at textIndex.
        return Lang.Get(24, textIndex);
    }

    public string UnlockText
    {
        get
        {
            return Lang.Get(24, textIndex + 1);
        }
    }

    public string FlavorText
    {
        get
        {
            return Lang.Get(24, textIndex + 2);
        }
    }

    public string Type()
    {
        return type.ToString();
    }

    /// <summary>
    /// Only feat and karma perks show a best time and get an extra line in the tooltip.
    /// </summary>
    public bool keepTimeRecord
    {
        get
        {
            return (type == PerkType.Feat || type == PerkType.Karma);
        }
    }

    /// <summary>
    /// Return whole info descriptive text
    /// </summary>
    public string GetString(bool justUnlocked, CharPerk charPerk = null)
    {
        string s = GetName();

        s += GetHowToUnlock(justUnlocked);
        s += GetEffects(charPerk);

        // Flavor text and the extra line for timed perks appear only once the perk is unlocked.
        if (!locked)
        {
            //Add flavor text
            if (FlavorText != string.Empty)
            {
                s += ColorSys.gray + "\n\n<size=11><i>" + FlavorText + "</i></size></color>";
            }

            if (keepTimeRecord)
            {
                s += "\n";
            }
        }

        // A background perk viewed in game names the character's current background when that is a
        // different perk.
        if (type == PerkType.Background && GameManager.instance.inGame)
        {
            Perk bg = PChar.GetBackgroundPerk();

            if (bg != null && bg != this)
            {
                s += "\n\n<size=13>" + ColorSys.neutral + Lang.Get(6, 106, "<b>" + bg.Name() + "</b>") + "</color></size>";
            }
        }

        return s;
    }

    private string GetName()
    {
        // A locked perk with showLevel 0 shows question marks instead of its name.
        if (locked && showLevel < 1)
        {
            return "<b>???</b>\n";
        }
        else { return "<size=16><b>" + Name() + "</b></size>\n"; }

    }

    private string GetEffects(CharPerk charPerk)
    {
        // Effects of a locked perk stay hidden unless showLevel is 3 or more.
        if (locked && showLevel < 3) { return ""; }

        string s = "";

        if (shipBonus != null && shipBonus.Length > 0) { s += "\n"; }
        if (shipBonus != null)
        {
            float mod = 1f;
            // In gameMode 2, the bonus texts show 60 percent strength.
            if (GameData.data.gameMode == 2) { mod = 0.6f; }

            // The static flag is cleared only while these strings are built and set again
            // afterwards, so other bonus texts keep fleet gains hidden.
            ShipBonus.hideFleetShipGainText = false;

            for (int i = 0; i < shipBonus.Length; i++)
            {
                s += "\n" + shipBonus[i].GetStr(1, mod, ColorSys.infoText3);
            }

            ShipBonus.hideFleetShipGainText = true;
        }

        if (duration > 0)
        {
            if (charPerk != null)
            {
                // Remaining minutes round toward zero: acquired at 1000 s with a duration of 1800
                // s and 2500 s played leaves 300 s, which shows 5. Without a CharPerk, the full
                // duration is shown, so 1800 s shows 30.
                int timeRemainingInMinutes = (int)((charPerk.timeAcquired + duration - GameData.timePlayed) / 60f);

                s += "\n\n" + ColorSys.infoText2 + Lang.Get(23, 82, "<b>" + (timeRemainingInMinutes) + "</b>") + "</color>";
            }
            else
            {
                s += "\n\n" + ColorSys.infoText2 + Lang.Get(23, 81, "<b>" + (duration / 60f) + "</b>") + "</color>";
            }
        }

        string s1 = "";

        if (repChanges != null && repChanges.Length > 0)
        {
            string s2 = "";

            // The first pass lists rank settings for each faction, and the second lists plain
            // modifiers of entries that set no rank. An entry therefore appears in at most one
            // list, and one with neither a rank setting nor a modifier appears in none.
            for (int i = 0; i < repChanges.Length; i++)
            {
                if (repChanges[i].setToRank || repChanges[i].setMaxRank)
                {
                    s1 += "\n<b>" + FactionDB.GetFaction((int)repChanges[i].faction).factionName + "</b>";
                }

                if (repChanges[i].setToRank)
                {
                    s1 += " " + Lang.Get(5, 239, FactionDB.GetRelationNameByRank(repChanges[i].setRankValue));
                    if (repChanges[i].setMaxRank) { s1 += ","; }
                }

                if (repChanges[i].setMaxRank)
                {
                    s1 += " " + ColorSys.neutral + Lang.Get(5, 240, "</color><b>" + FactionDB.GetRelationNameByRank(repChanges[i].maxRankValue) + "</b>");
                }
            }

            for (int i = 0; i < repChanges.Length; i++)
            {
                if (!repChanges[i].setToRank && !repChanges[i].setMaxRank && repChanges[i].modifier != 0)
                {
                    s2 += "\n<b>" + FactionDB.GetFaction((int)repChanges[i].faction).factionName + "</b>";

                    // Positive modifiers get a plus sign, while negative ones keep the minus from
                    // the number itself.
                    if (repChanges[i].modifier > 0) { s2 += ": <b>" + ColorSys.infoPos + "+"; } else { s2 += ": <b>" + ColorSys.infoNeg; }

                    s2 += repChanges[i].modifier + "</color></b> " + Lang.Get(5, 33);
                }
            }

            // A newline separates the rank lines from the modifier block whenever there are
            // modifier lines.
            if (s1 != "" && s2 != "") { s1 += "\n"; } else if (s2 != "") { s1 += "\n"; }

            if (s2 != "")
            {
                // Modifier lines get a gray header. With no modifiers, only the rank lines are
                // wrapped in the smaller size.
                s1 = "\n<size=12>" + s1 + ColorSys.mediumGray + Lang.Get(5, 241) + "</color>" + s2 + "</size>";
            }
            else { s1 = "\n<size=12>" + s1 + "</size>"; }
        }

        s += s1;

        if (startingPoints != 0 || startingCredits != 0) { s += "\n"; }

        if (startingPoints != 0)
        {
            s += "<size=12>";

            if (startingPoints != 0)
            {
                string s2 = ColorSys.infoNeg;

                if (startingPoints > 0) { s2 = ColorSys.infoPos + "+"; }

                s += "\n" + Lang.Get(0, 419, "<b>" + s2 + startingPoints + "</color></b>");
            }

            s += "</size>";
        }

        if (startingCredits != 0)
        {
            s += "\n<size=12>" + Lang.Get(0, 268, MarketSystem.GetSimplePriceString(startingCredits)) + "</size>";
        }

        return s;
    }

    private string GetHowToUnlock(bool justUnlocked)
    {
        // Unlock text appears right after unlocking, or while the perk is still locked and its
        // lock state is shown; otherwise nothing is added.
        if (!showLockState || !locked)
        {
            if (!justUnlocked) { return ""; }
        }

        if (UnlockText == "") { return ""; }

        string s = "";

        s += "\n\n";

        if (!justUnlocked) s += "<size=12>To Unlock:</size>\n";

        // A locked perk with showLevel below 2 hides its condition behind question marks.
        if (locked && showLevel < 2)
        {
            s += ColorSys.infoText2 + "???</color>";
        }
        else { s += ColorSys.infoText2 + UnlockText + "</color>"; }

        return s;
    }

    public string GetPerkTypeString()
    {
        return "<size=12>" + ColorSys.white + Type() + " </color></size>";
    }

    public string GetLockState()
    {
        string s = "";

        if (showLockState)
        {
            if (locked)
            {
                return ColorSys.infoNeg + "<b>Locked</b></color>";
            }
            else
            {
                // statMode 1 and 2 pick the unlocked label; other values leave it empty, though
                // the best time can still follow.
                if (statMode == 1) s = ColorSys.infoText3 + "Unlocked</color>";
                if (statMode == 2) s = ColorSys.infoText3 + "Unlocked</color> <b>" + ColorSys.infoNeg + "(Hardcore)</color></b>";
            }

            if (keepTimeRecord)
            {
                string timeText = ColorSys.gray + "<b>-</b></color>";

                if (timeRecord > 0)
                {
                    TimeSpan t = TimeSpan.FromSeconds(timeRecord);
                    // The best time is shown as hours, minutes and seconds, so 3725 s shows
                    // 01:02:05.
                    timeText = ColorSys.silver + t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00") + "</color>";
                }
                s += ColorSys.infoText3 + "\nBest time: <b>" + timeText + "</b></color>";
            }

            return s;
        }

        return "";
    }

    /// <summary>
    /// The four Apply methods differ only in which ShipBonus method they call, and ApplyCharEffects
    /// always passes level 1.
    /// </summary>
    public void ApplyPreEffects(SpaceShip ss, int level, float mod)
    {
        if (shipBonus != null)
        {
            for (int i = 0; i < shipBonus.Length; i++)
            {
                shipBonus[i].ApplyPreBonus(ss, level, mod);
            }
        }
    }

    public void ApplyCharEffects(BaseCharacter character, float mod)
    {
        if (shipBonus != null)
        {
            for (int i = 0; i < shipBonus.Length; i++)
            {
                shipBonus[i].ApplyBonus(character, 1, mod);
            }
        }
    }

    public void ApplyEffects(SpaceShip ss, int level, float mod)
    {
        if (shipBonus != null)
        {
            for (int i = 0; i < shipBonus.Length; i++)
            {
                shipBonus[i].ApplyBonus(ss, level, mod);
            }
        }
    }

    public void ApplyFleetEffects(SpaceShip ss, int level, float mod)
    {
        if (shipBonus != null)
        {
            for (int i = 0; i < shipBonus.Length; i++)
            {
                shipBonus[i].ApplyFleetShipBonus(ss, level, mod);
            }
        }

    }
}
