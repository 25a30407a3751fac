/*
 * Loads localized tutorial titles and bodies from a language text file into two parallel arrays,
 * turns their markup into rich text, and hands entries to the TutorialControl panel. Every public
 * accessor except ChangeLanguage calls Validate first, which loads the file lazily, finds the
 * panel and sizes the player's seen-flags array, so callers need no setup order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using Rewired;

public static class Tutorial
{
    /// <summary>
    /// Capacity of both string arrays and the minimum length of the seen array; entries read from
    /// the file must stay below it.
    /// </summary>
    public const int tutorialSize = 100;
    // tutorial ids for PChar.ShowTutorial
    public const int combat = 1, energyControls = 12, targetDrone = 13, autoSave = 26, galaxyMapQuestLog = 27;

    static string[] text;
    static string[] tittle;

    static TutorialControl tc;
        
    public static void Validate()    //Create tutorial string array if needed
    {
        if (text == null)
        {
            text = new string[tutorialSize];
            tittle = new string[tutorialSize];
            LoadTutorialFile(Lang.current);
        }
        if(tc == null)
        {
            tc = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tutorial").GetComponent<TutorialControl>();
        }
        // A missing or shorter seen array is replaced by a new all-zero one, so flags held in a
        // shorter array are not carried over.
        if(PChar.Char.tutorialSeen == null || PChar.Char.tutorialSeen.Length < tutorialSize)
        {
            PChar.Char.tutorialSeen = new byte[tutorialSize];
        }
    }

    static void LoadTutorialFile(int languageCode)
    {
        string lang = Lang.GetLanguageName(languageCode);

        StreamReader reader = new StreamReader("Language/" + lang + "_tutorial.txt");
        string fileText = reader.ReadToEnd();
        string[] se = fileText.Split(new char[] { '|' });

        for (int i = 1; i <= se.Length - 1; i++)
        {
            if(se[i].Length > 0)
                se[i] = se[i].Remove(0,2);  //Remove the first tabulation
        }

        // id counts only kept entries, so an entry's index is its position among non-'#' segments
        // and the number in its own prefix is discarded.
        int id = 0;

        // The loop stops before the last segment, so text after the final '|' is never parsed;
        // segments starting with '#' are skipped.
        for (int i = 0; i < se.Length - 1; i++)
        {
            if(se[i][0] != '#')
            {
                tittle[id] = se[i].Remove(0, 3).Split(new char[] { '\n' })[0];       //Remove "n: " prefix                                
                // For example, "3: Map\nOpen it.!" gives title "Map" and, after the trim below,
                // text "Open it.".
                text[id] = se[i].Remove(0, 3).Replace(tittle[id] + "\n", "");                                                     

                int l = text[id].Length;

                if(l > 2)
                    text[id] = text[id].Remove(l - 1, 1);      //Remove the last tabulation
                                
                id++;
            }
        }
    }

    public static void ChangeLanguage()
    {
        text = new string[tutorialSize];
        tittle = new string[tutorialSize];
        LoadTutorialFile(Lang.current);
    }

    public static string GetText(int index, string colorStr)
    {
        Validate();
        return colorStr + PrepareText(text[index]) + "</color>";
    }

    public static string GetTitle(int index)
    {
        Validate();
        return tittle[index];
    }

    public static void Show(int index)
    {
        Validate();

        string txt = PrepareText(text[index]);
        tc.Open(index, tittle[index], txt);

        SoundSys.PlaySound(9, true);
    }    

    static string PrepareText(string str)
    {
        // <1> becomes bold text in the tutorial1 colour and <2> bold 14-point text in the
        // tutorial2 colour; each closing tag is replaced on its own, apart from its opener.
        str = str.Replace("<1>", "<b>" + ColorSys.tutorial1);
        str = str.Replace("</1>", "</color></b>");

        str = str.Replace("<2>", "<size=14><b>" + ColorSys.tutorial2);
        str = str.Replace("</2>", "</color></b></size>");

        str = Lang.ReplaceInputKeys(str);

        return str;
    }

    /// <summary>
    /// Returns 38, 39, 40 or 41 for codes 0, 1, 2 and 21 respectively, and any other code
    /// unchanged.
    /// </summary>
    public static int CheckReplaceCodeForController(int code)
    {
        int final = code;

        switch (code)
        {
            case 0:
                final = 38;
                break;
            case 1:
                final = 39;
                break;
            case 2:
                final = 40;
                break;
            case 21:
                final = 41;
                break;
            default:
                break;
        }

        return final;
    }

    
}
