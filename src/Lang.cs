/*
 * Loads localized text from Language/<name>_main.txt and _lore.txt into per-section string lists.
 * It serves that text by section and index, filling <parN> placeholders. Validate loads lazily on
 * first use, reading the saved language code from PlayerPrefs. SetLanguageTo reloads the files,
 * saves the choice and pushes the new text to LangText objects, the databases and station names.
 * ReplaceInputKeys swaps <key=N> tags for the bound key names.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class Lang
{
    private static int currentLanguage;
    private static bool loaded;

    public static string perSec    //abbreviation
    {
        get { return Get(5, 147); }
    }

    public static int current
    {
        get
        {
            Validate();
            return currentLanguage;
        }
    }

    private static void Validate()
    {
        if (!loaded)
        {
            // Code 0 is used when nothing is saved, and GetLanguageName maps it to english.
            currentLanguage = PlayerPrefs.GetInt("currentLanguage", 0);
            LoadLanguage();
        }
    }

    private static void LoadLanguage()
    {
        LoadFile();
        loaded = true;
    }

    public static void SetLanguageTo(int code)
    {
        // Negative codes are ignored. A code that GetLanguageName does not know loads the english
        // files but is still saved as given.
        if (code < 0) return;

        currentLanguage = code;
        LoadLanguage();

        PlayerPrefs.SetInt("currentLanguage", code);

        //invoke others to method of change text language
        for (int i = 0; i < LangText.objects.Count; i++)
            if (LangText.objects[i] != null)
                LangText.objects[i].Refresh();

        // These run after LoadLanguage so the databases and station names re-read text from the
        // new files.
        EquipmentDB.ApplyLanguage();
        ItemDB.ApplyLanguage();
        SkillDB.ApplyLanguage();
        Crafting.ApplyLanguage();
        GameData.ApplyLanguage();
        FactionDB.ApplyLanguage();
        GameManager.instance.UpdateStationNames();
        Tutorial.ChangeLanguage();
    }

    public static string Get(int sectionIndex, int code)
    {
        Validate();
        // An index past the loaded range returns a visible error text instead of throwing.
        if (sectionIndex > totalSections - 1) return "LANG. ERROR: no section " + sectionIndex;
        if (code > section[sectionIndex].text.Count - 1) return "LANG. ERROR on [" + sectionIndex + "] " + code;
        return section[sectionIndex].text[code];
    }

    public static string Get(int sectionIndex, int code, string par1)
    {
        // Replace changes every occurrence, so a text that uses <par1> twice gets the value in
        // both places.
        return Get(sectionIndex, code).Replace("<par1>", par1);
    }
    public static string Get(int sectionIndex, int code, int par1)
    {
        return Get(sectionIndex, code, par1.ToString());
    }
    public static string Get(int sectionIndex, int code, string par1, string par2)
    {
        return Get(sectionIndex, code).Replace("<par1>", par1).Replace("<par2>", par2);
    }
    public static string Get(int sectionIndex, int code, string par1, int par2)
    {
        return Get(sectionIndex, code, par1, par2.ToString());
    }
    public static string Get(int sectionIndex, int code, string par1, string par2, string par3)
    {
        return Get(sectionIndex, code).Replace("<par1>", par1).Replace("<par2>", par2).Replace("<par3>", par3);
    }
    public static string Get(int sectionIndex, int code, params object[] pars)
    {
        string text = Get(sectionIndex, code);
        // pars[0] fills <par1>, pars[1] fills <par2>, and so on; placeholders without an argument
        // stay in the text.
        for (int i = 0; i < pars.Length; i++) text = text.Replace("<par" + (i + 1) + ">", pars[i].ToString());
        return text;
    }

    public static string GetLore(int code)
    {
        Validate();
        if (code > lore.Count - 1) return "LORE. ERROR on " + code;
        return lore[code];
    }

    //Tags de input no texto
    public static string ReplaceInputKeys(string strSource)
    {
        string result = strSource;
        string str2 = "";
        int position = 0, position2;
        int i;
        // Each pass replaces one tag. The cap of 100 passes ends the scan and logs an error when
        // it is reached.
        for (i = 0; position >= 0 && i < 100; i++)
        {
            position = result.IndexOf("<key=", position);
            if (position >= 0)
            {
                position2 = position;
                position += 5;
                str2 = "";
                while (position < result.Length && result[position] != '>')
                {
                    str2 += result[position].ToString();
                    position++;
                }
                int key;
                // A non-numeric tag stops processing, and the text is returned with only the
                // earlier tags replaced.
                if (!int.TryParse(str2, out key))
                {
                    Debug.Log("ERROR on language");
                    return result;
                }
                // Removes the whole tag: 5 chars for "<key=", the digits, and 1 for ">". For
                // example, "<key=12>" removes 8 chars.
                result = result.Remove(position2, 6 + str2.Length);
                string keyBound = GameManager.instance.GetKeyBound(key);
                result = result.Insert(position2, keyBound);
                // Scanning resumes after the inserted key name, so that name is never read as
                // another tag.
                position = position2 + keyBound.Length;
            }
        }
        if (i >= 100) Debug.Log("ERROR: Too many passes on ReplaceInputKeys()");
        return result;
    }

    //---------------------------------------------------

    public static string GetLanguageName(int code)
    {
        string s = "english";
        switch (code)
        {
            case 1: s = "portuguese"; break;
            case 2: s = "german"; break;
            case 3: s = "spanish"; break;
            case 4: s = "french"; break;
            case 5: s = "russian"; break;
            case 6: s = "chinese"; break;
            case 7: s = "vietnamese"; break;
            case 8: s = "korean"; break;
            case 9: s = "polish"; break;
            case 10: s = "italian"; break;
        }
        return s;
    }

    private static LanguageTextStruct[] section;
    private static int totalSections;
    private static List<string> lore;

    private static void LoadFile()
    {
        string language = GetLanguageName(currentLanguage);
        // The path is relative to the working directory, and the file is split on '|' into pieces.
        StreamReader read = new StreamReader("Language/" + language + "_main.txt");
        string[] str = read.ReadToEnd().Split('|');

        totalSections = 0;
        int currSection;

        // Sections are counted first so the array can be sized. A trimmed piece that starts with
        // '[' opens a section.
        for (int i = 1; i <= str.Length - 1; i++)
        {
            if (str[i].Length > 0)
            {
                str[i] = str[i].Remove(0, 2);   //take out first # and \r\n
                if (str[i].Length > 0 && str[i][0] == '[') totalSections++;
            }
        }
        section = new LanguageTextStruct[totalSections];

        currSection = -1;
        // The last piece is never read as an entry, and '#' pieces are skipped. Entries are
        // appended in order, so an entry's position in its section is the code Get uses.
        for (int i = 0; i < str.Length - 1; i++)
        {
            if (str[i][0] != '#')
            {
                if (str[i][0] == '[')
                {
                    currSection++;
                    section[currSection].text = new List<string>();
                }
                else section[currSection].text.Add(str[i].Remove(0, 4));  //take off "id.  "     000.  \r\n
            }
        }

        read.Close();

        lore = new List<string>();
        read = new StreamReader("Language/" + language + "_lore.txt");
        str = read.ReadToEnd().Split('|');

        for (int i = 1; i <= str.Length - 1; i++)
        {
            if (str[i].Length > 0)
            {
                str[i] = str[i].Remove(0, 2);
            }
        }

        for (int i = 0; i < str.Length - 1; i++)
        {
            // Lore has no sections: every kept piece goes into one list indexed by GetLore.
            if (str[i][0] != '#') lore.Add(str[i].Remove(0, 4));
        }
    }
}
