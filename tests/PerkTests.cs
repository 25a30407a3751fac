using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Perks live in Steam stats: with Steam refusing, the perk database never loads and its panel never opens. Loaded behind
// the check: the new game's background, a perk acquired in game, and the character screen's perks page.
public class PerkTests : GameTest
{
    /// <summary>
    /// With Steam refusing, every entry point of the perk database must fail quietly: false or
    /// null, never an exception, and no panel.
    /// </summary>
    [Fact]
    public void SteamRefusesSoPerksNeitherLoadNorOpen()
    {
        // The holder is tagged as the perks panel looks for it, so its child count at the end
        // shows whether any panel was built.
        var holder = new GameObject("PerkHolder") { tag = "PerkHolder" };

        Assert.False(PerkDB.Open());
        Assert.False(PerkDB.OpenCrewMembers(null));
        Assert.Null(PerkDB.GetAllPerks());                          // nothing loaded, so nothing to unlock
        Assert.Null(PerkDB.Get(1));                                 // and a quest's perk reward is refused, not thrown
        Assert.False(PerkDB.Unlock(1));
        Assert.Equal(0, holder.transform.childCount);               // no perks panel was built
    }

    // what PerkDB.Validate does once Steam has answered (with no stats: every perk unlocked); undone after the test
    internal static void LoadPerksBehindTheCheck(bool load)
    {
        // Both statics are reset either way. A null list means the perks are not loaded, and a
        // panel left from an earlier test must not carry over into the next.
        typeof(PerkDB).GetField("perks", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, load ? new List<Perk>() : null);
        typeof(PerkDB).GetField("perksPanel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Unloading ends here; the sprite and purchase state set below are left as they are.
        if (!load) return;
        // The empty list goes in first and LoadPerks runs after it, then the locked sprite and the
        // purchase check, in the order the comment above gives for Validate.
        typeof(PerkDB).GetMethod("LoadPerks", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        PerkDB.lockedSprite = Resources.Load<Sprite>("Sprites/locked");
        PerkDB.CheckPurchaseDate(false);
    }

    [Fact]
    public void LoadedPerksGiveTheNewGameABackgroundAndTheLevelTenPerkIsAcquired()
    {
        NewGameTests.NoSaves();
        MenuControl menu = MenuTests.Menu();
        menu.tag = "MainMenu";
        // This goes under the tagged main menu, so the panel the slot opens becomes this holder's
        // first child.
        new GameObject("PerkHolder") { tag = "PerkHolder" }.transform.SetParent(menu.transform);   // where UI/PerksPanel opens
        var control = menu.newGamePanelGO.GetComponent<NewGameSetupControl>();
        AddPerkControl slot = control.backgroundPerkGO;                                       // the new-game panel's background slot
        MenuTests.Make(slot.transform, "EmptyPerk/TextAdd EmptyPerk/TextLevel:Text BtnRemove ImgLock");
        slot.types = new[] { PerkType.Background };
        // The slot copies the shipped panel's own perk entry, so the entries it shows match the
        // game's.
        slot.basePerkGO = Resources.Load<GameObject>("UI/PerksPanel").transform.Find("Panel/Perk").gameObject;
        LoadPerksBehindTheCheck(true);
        // The finally unloads the perks again, so no later test starts with them loaded.
        try
        {
            // This is the full database once LoadPerks has run; a different count means the load
            // changed.
            Assert.Equal(48, PerkDB.totalPerks);
            menu.OpenNewGameSetup(0);
            menu.newGamePanelGO.transform.Find("InputField/Text").GetComponent<Text>().text = "Ann";
            control.SetStartingShip(1);                                                        // the shuttle costs no starting points

            slot.CallOpenPerkPanel();                                                          // the slot's button
            // The first child is the panel that CallOpenPerkPanel built.
            Transform panel = menu.transform.Find("PerkHolder").GetChild(0);
            Assert.True(panel.gameObject.activeSelf);
            Transform list = panel.Find("Panel");
            // Only active entries count as offered. With the slot limited to backgrounds they are
            // ids 0 to 7, in that order.
            var shown = Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i)).Where(t => t.gameObject.activeSelf).ToList();
            Assert.Equal(Enumerable.Range(0, 8), shown.Select(t => t.GetComponent<PerkControl>().perk.id));   // the backgrounds
            // Because the shown entries are ids 0 to 7 in order, index 6 is id 6.
            shown[6].GetComponent<PerkControl>().Click();                                      // Tough Lone Wolf
            // Choosing a perk closes the panel it was picked from.
            Assert.False(panel.gameObject.activeSelf);
            Assert.Equal(PerkID.toughLoneWolf, NewGameSetupControl.selectedPerks.Single().id);

            control.CallControllerSelection();                                                 // no default background needed now
            Assert.True(menu.newGamePanelGO.transform.Find("ControlSelection").gameObject.activeSelf);
            control.CreateGame();
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
            Assert.True(PChar.HasPerk(PerkID.toughLoneWolf));
            // the game scene's canvas: the perk holder, the tooltip, the side info and the side panel that announce a new perk
            Transform canvas = MenuTests.Make(new GameObject("MainCanvas") { tag = "MainCanvas" }.transform, "PerkHolder SidePanel SideInfo:Image SideInfo/Slot/Text:Text").transform;
            canvas.Find("SideInfo/Slot").gameObject.AddComponent<SideInfoSlot>();
            canvas.Find("PerkHolder").tag = "PerkHolder";
            var tip = new GameObject("Tooltip");
            tip.SetActive(false);
            tip.transform.SetParent(canvas);
            tip.AddComponent<Tooltip>();
            var side = canvas.Find("SidePanel").gameObject.AddComponent<SidePanelControl>();
            side.sidePanelPerk = MenuTests.Make(new GameObject("SidePanelPerk").transform, "Title:Text BG2 Placement");
            side.perkGO = slot.basePerkGO;

            PerkDB.AcquirePerk(324);                                                           // the perk PChar.LevelUp unlocks at level 10
            Assert.True(PChar.HasPerk(324));
            Assert.Equal(324, canvas.Find("SidePanel").GetChild(0).Find("Placement/Perk(Clone)").GetComponent<PerkControl>().perk.id);   // announced
            Assert.True(PChar.HasPerk(PerkID.toughLoneWolf));                                  // not a background: the background stays
            // This is checked last, so any exception the loop caught during the steps above fails
            // the test.
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally { LoadPerksBehindTheCheck(false); }
    }

    [Fact]
    public void TheCharacterScreenOpensAndItsPerksPageShowsTheCharactersPerks()
    {
        SpaceShip ss = Scene1.Start(1);
        // Perks are loaded only after the scene is built, and unloaded in the finally.
        LoadPerksBehindTheCheck(true);
        try
        {
            Transform canvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;
            MenuTests.Make(canvas, "PerkHolder Cover/Panel:UnityEngine.RectTransform AssignCaptainDialog/Panel/Panel AssignCaptainDialog/Panel/Tittle:Text AssignCaptainDialog/Panel/Warning");   // PerkDB's panel, the window's cover, a dialog the menus close
            canvas.Find("PerkHolder").tag = "PerkHolder";
            canvas.Find("AssignCaptainDialog").gameObject.AddComponent<AssignCaptainDialog>();
            // the character window: its title and counters, the skill trees, the knowledge and stats pages
            Transform window = MenuTests.Make(canvas, "Character/MainPanel/Title:Text Character/MainPanel/LevelText:Text Character/MainPanel/XPText:Text " +
                "Character/MainPanel/SkillPointsText:Text Character/SkillsPanel/ResetPointsText:Text Character/StatsPanel/LabelXp:Text Character/StatsPanel/LabelStats:Text " +
                "Character/StatsPanel/LabelRep:Text Character/KnowledgePanel/FleetCommander/Effect:Text " + string.Join(" ",
                new[] { "TechLevel", "SpacePilot", "Explorer", "Geology", "FleetCommander" }.Select(k => "Character/KnowledgePanel/" + k + "/Points/Text:Text Character/KnowledgePanel/" + k + "/Progress")) + " " +
                string.Join(" ", Enumerable.Range(0, 5).Select(i => "Character/SkillsPanel/Panel" + i + "/Tittle:Text Character/SkillsPanel/Panel" + i + "/Passive/Text:Text"))).transform.Find("Character");
            var screen = window.GetComponent<CharacterScreen>();
            screen.perksPanelRef = Resources.Load<GameObject>("UI/PerksPanel");               // the shipped panel
            screen.enabled = true;
            // The enabled screen gets one frame before any perk is acquired.
            Scene1.Frames(1);
            PerkDB.AcquirePerk(200);                                                           // two perks earned in game
            PerkDB.AcquirePerk(324);

            ss.GetComponent<PlayerControl>().CallOpenCharacter();                              // the character key
            Assert.True(screen.mainPanel.activeSelf && screen.skillsPanel.activeSelf);        // its skills page
            Scene1.Frames(10);                                                                 // kept up to date while open
            // The label is the language entry, then ": <b>", the level and "</b>"; a level 1
            // character reads "<label>: <b>1</b>".
            Assert.Equal(Lang.Get(5, 41) + ": <b>" + PChar.Char.level + "</b>", window.Find("MainPanel/LevelText").GetComponent<Text>().text);
            screen.Open(3);                                                                    // its perks tab
            Assert.False(screen.skillsPanel.activeSelf);
            Assert.True(screen.perksPanel.activeSelf);
            Assert.False(screen.perksPanel.transform.Find("BtnClose").gameObject.activeSelf);   // the window closes it, not its own button
            Transform list = screen.perksPanel.transform.Find("Panel");
            // Only active entries are the character's perks, in the order acquired: 200, then 324.
            Assert.Equal(new[] { 200, 324 }, Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i))
                .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<PerkControl>().perk.id));
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally { LoadPerksBehindTheCheck(false); }
    }
}
