using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Every UI text comes from Lang: Language/<language>_main.txt ('|' ends an entry, CRLF, "[..]" opens a section, "NNN." ids)
// and _lore.txt. The options switch the language with Lang.SetLanguageTo, which re-reads the files and refreshes the texts.
public class LangTests : GameTest
{
    [Fact]
    public void SetLanguageToReadsThatLanguagesFilesAndRefreshesTheTexts()
    {
        // The Portuguese files are written to this copy only.
        string dir = Path.Combine(Path.GetTempPath(), "lang_test");                     // a copy of the folder, the shipped files untouched
        Directory.CreateDirectory(Path.Combine(dir, "Language"));
        // f is relative ("Language/english_…"), so the copy keeps the same layout under dir.
        foreach (string f in Directory.GetFiles("Language", "english_*")) File.Copy(f, Path.Combine(dir, f), true);
        // Lang reads its files relative to the current directory.
        Directory.SetCurrentDirectory(dir);
        string[] files = { "Language/portuguese_main.txt", "Language/portuguese_lore.txt", "Language/portuguese_tutorial.txt" };
        // "[NN …]" opens a section and "NNN." starts a line. "Onda <par1>" with 3 gives "Onda 3".
        // Section 01 has a header but no lines, and there is no section 2.
        File.WriteAllText(files[0], "# teste|\r\n[00 Geral]|\r\n000.Ola|\r\n001.Onda <par1>|\r\n002.<par1> de <par2>|\r\n003.<par1><par2><par3><par4>|\r\n[01 Armas]|\r\n");
        File.WriteAllText(files[1], "# teste|\r\n000.Era uma vez|\r\n");
        File.WriteAllText(files[2], "# teste|\r\n0: Bem-vindo\r\nTexto\r\n|\r\n");
        var gm = new GameObject("GameManager") { tag = "GameManager" };   // the menu's manager objects: a switch renames the stations
        gm.AddComponent<GameManager>();
        gm.AddComponent<GameData>();
        var label = new GameObject("Label").AddComponent<Text>();
        label.gameObject.AddComponent<LangText>();                                           // section 0, line 0
        try
        {
            Lang.SetLanguageTo(1);
            Assert.Equal(1, PlayerPrefs.GetInt("currentLanguage", 0));
            Assert.Equal("Ola", label.text);
            Assert.Equal("Onda 3", Lang.Get(0, 1, 3));
            Assert.Equal("A de B", Lang.Get(0, 2, "A", "B"));
            Assert.Equal("abcd", Lang.Get(0, 3, "a", "b", "c", "d"));
            Assert.Equal("LANG. ERROR on [1] 0", Lang.Get(1, 0, "x"));
            Assert.Equal("LANG. ERROR: no section 2", Lang.Get(2, 0));
            Assert.Equal("Era uma vez", Lang.GetLore(0));
            Assert.Equal("LORE. ERROR on 1", Lang.GetLore(1));
            // -1 is no language: the current one stays at 1.
            Lang.SetLanguageTo(-1);
            Assert.Equal(1, Lang.current);
        }
        finally
        {
            // This runs while the current directory is still the copy, so English is read from the
            // copied files. The folder is deleted only afterwards.
            Lang.SetLanguageTo(0);
            Directory.SetCurrentDirectory(Root);
            Directory.Delete(dir, true);
        }
        // the shipped english file: 25 sections, no lines yet
        Assert.Equal("LANG. ERROR on [0] 0", label.text);
        // 25 sections means the ids run from 0 to 24.
        Assert.Equal("LANG. ERROR on [24] 7", Lang.Get(24, 7));
        Assert.Equal("LANG. ERROR: no section 25", Lang.Get(25, 0));
    }

    [Fact]
    public void EveryLanguageTheOptionsOfferReadsItsOwnFilesAndSwitchesBack()
    {
        var gm = new GameObject("GameManager") { tag = "GameManager" };
        gm.AddComponent<GameManager>();
        gm.AddComponent<GameData>();
        var label = new GameObject("Label").AddComponent<Text>();
        label.gameObject.AddComponent<LangText>();                                           // a menu text, refreshed on each switch
        try
        {
            for (int code = 1; code <= 10; code++)                                   // the options' language list
            {
                Lang.SetLanguageTo(code);                                            // reads <language>_main, _lore and (Tutorial.ChangeLanguage) _tutorial
                Assert.Equal(code, Lang.current);
                Assert.Equal("LANG. ERROR on [0] 0", label.text);                        // all 25 sections read
                Assert.Equal("LANG. ERROR: no section 25", Lang.Get(25, 0));
            }
        }
        finally { Lang.SetLanguageTo(0); }
        // Switching back also saves 0 as the preference.
        Assert.Equal(0, PlayerPrefs.GetInt("currentLanguage", 0));
    }
}
