using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Hailing an NPC: the target panel's hail button (PlayerControl.HailTarget) asks the ship for a dialog, which opens after its
// answer (NPCDialog.Open) with its actions: extort (reputation lost; it pays or turns on the player) and, from a mercenary,
// an escort for hire (the price paid, it guards the player; no deal without the credits).
public class HailTests : GameTest
{
    // the dialog window of the canvas, with its action button prefab
    static NPCDialog Dialog()
    {
        // Make reuses children that already exist, so the dialog gets only the parts it lacks, at
        // the paths NPCDialog looks for.
        Transform canvas = GameObject.FindGameObjectWithTag("MainCanvas").transform;
        MenuTests.Make(canvas, "Dialog/Panel/ActionsPanel Dialog/Panel/NPCName:Text Dialog/Panel/MainText:Text Dialog/Panel/BtnClose/Text:Text");
        var dialog = canvas.Find("Dialog").GetComponent<NPCDialog>();
        // Each dialog action is a copy of this button, and it needs a DialogAction so Actions can
        // find the copies.
        dialog.baseDialogAction = CraftingTests.Prefab("DialogAction", "Button/Text:Text");
        dialog.baseDialogAction.AddComponent<DialogAction>();
        canvas.Find("Dialog").gameObject.SetActive(true);                           // its Start closes the panel
        // Start runs on the next frame. Without this frame it would run after the hail and close
        // the panel that had just opened.
        Scene1.Frames(1);
        return dialog;
    }

    static void Hail(Transform npc)
    {
        // HailTarget hails the player's current target, so the target is set first.
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>().SetTarget(npc);
        GameObject.FindGameObjectWithTag("PlayerUI").GetComponent<PlayerUIControl>().HailTarget();
        Scene1.Frames(90);                                                          // the NPC answers
    }

    static DialogAction[] Actions(NPCDialog dialog)
    {
        // These are only the action buttons under ActionsPanel, in child order. The mercenary test
        // relies on that order (First is hire).
        return dialog.mainPanel.transform.Find("ActionsPanel").GetComponentsInChildren<DialogAction>();
    }

    [Fact]
    public void ExtortingLosesReputationAndTheNpcPaysOrTurnsOnThePlayer()
    {
        SpaceShip ss = Scene1.Start(1);
        PChar.Char.showTutorial = false;
        // A one-item loot table, so an NPC that pays drops a Collectible the test can find.
        GameManager.instance.gameObject.AddComponent<LootSystem>().enemyItemLootTable = new[] { ItemDB.GetItem(23) };
        CraftingTests.OpenInventory();                                              // set up when first opened (the ship's regeneration reads it)
        NPCDialog dialog = Dialog();
        // A fixed seed makes the weak one's roll the same on every run. Another seed may have it
        // refuse.
        UnityEngine.Random.InitState(4);                                            // a draw on which the weak one pays
        // The 3 matches PChar.GetRep(3) below: both extortions are measured on that one
        // reputation.
        AIControl weak = Combat.NPC(3, Combat.Data(new int[0], 14)).GetComponent<AIControl>();   // level 1, as the player
        AIControl veteran = Combat.NPC(3, Combat.Data(new int[0], 14)).GetComponent<AIControl>();
        veteran.Char.level = 30;                                                    // audacity: 5 a level above the player's
        weak.transform.position = new Vector3(50, 0, 0);
        veteran.transform.position = new Vector3(-50, 0, 0);
        // These are baselines from before any hail. rep is taken again after the first extortion,
        // so the second loss is measured on its own.
        int rep = PChar.GetRep(3);
        float xp = PChar.Char.currXP;

        Hail(weak.transform);
        Assert.True(dialog.mainPanel.activeSelf);
        Assert.Same(weak, NPCDialog.aic);
        // Single throws if a hire action shows up as well.
        DialogAction extort = Actions(dialog).Single();                             // no escort from a plain ship
        Assert.Equal(1, extort.dialogCode);
        extort.Execute();
        Assert.True(PChar.GetRep(3) < rep);
        Assert.Equal(1, weak.Char.timesExtorted);                                   // it paid: loot dropped, XP earned
        Assert.True(PChar.Char.currXP > xp);
        Assert.NotNull(GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Collectibles").GetComponentInChildren<Collectible>());
        // A ship that pays keeps no target, unlike the veteran, which targets the player.
        Assert.Null(weak.target);
        rep = PChar.GetRep(3);
        // This waits out the answer so the panel is shut before the veteran is hailed.
        Scene1.Frames(150);
        Assert.False(dialog.mainPanel.activeSelf);                                  // it closes after its answer

        Hail(veteran.transform);
        // The label ends with the odds. At level 30 against the player's 1, it shows Lang.Get(11,
        // 2) in the negative colour.
        Assert.EndsWith("(<b>" + ColorSys.infoNeg + Lang.Get(11, 2) + "</color></b>)", Actions(dialog).Single().transform.GetComponentInChildren<Text>().text);   // no chance
        Actions(dialog).Single().Execute();
        Assert.True(PChar.GetRep(3) < rep);
        // A refusal is not counted as an extortion.
        Assert.Equal(0, veteran.Char.timesExtorted);
        Assert.Same(ss.transform, veteran.target);                                  // it attacks
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void AMercenaryHiredAsEscortTakesItsPriceAndGuardsThePlayerButNotWithoutTheCredits()
    {
        SpaceShip ss = Scene1.Start(1);
        PChar.Char.showTutorial = false;
        CraftingTests.OpenInventory();
        NPCDialog dialog = Dialog();
        GameManager gm = GameManager.instance;
        // The spawned ship must carry an AIMercenary, so GetComponentInChildren<AIMercenary> can
        // find it under Spaceships.
        gm.mercenaryBaseObj = ShipModelTests.Base<AIMercenary>();
        UnityEngine.Random.InitState(4);
        // Its level sets the price: 50 + 50 × 1 = 100 credits.
        var merc = new AIMercenaryCharacter { name = "Merc", level = 1, factionIndex = 6, leaveWhenNoBoss = false, behavior = new FleetMemberBehavior() };   // a hideout's, for hire
        Transform ships = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Spaceships");
        gm.SpawnArenaMercenary(new Vector3(50, 0, 0), merc, ships, false);
        AIMercenary ai = ships.GetComponentInChildren<AIMercenary>();
        var fleetSlot = MenuTests.Make(new GameObject("FleetMemberSlot").transform, "Name:UnityEngine.RectTransform:Text Status:Text BtnLaunchDock/ImgDock BtnLaunchDock/ImgLaunch Level:Text ShipPortrait/Mask/Image:Image BtnRole/0 BtnRole/1 BtnRole/2 " +
            "BtnRefit SilverStar GoldStar CargoIndicator:Image CargoIndicatorBG:Image Bars/HPBar Bars/HPBg Bars/HPText:Text Bars/SPBar Bars/SPText:Text " +
            "Bars/ENBar Bars/ENText:Text HintPanel/Text:Text Tooltip/Text:Text");         // the fleet panel's slot, where the escort shows
        fleetSlot.transform.SetParent(dialog.baseDialogAction.transform.parent);
        fleetSlot.AddComponent<FleetMemberSlot>();
        // FleetControl shows the hired escort in a copy of this slot.
        FleetControl.instance.slotObj = fleetSlot;
        MenuTests.Make(FleetControl.instance.transform, "Panel/Panel/Content:UnityEngine.RectTransform");   // a UI object, as in the scene:
        // Awake is private and is reached by reflection. It runs only after Content exists, as it
        // would on the scene object.
        typeof(FleetControl).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(FleetControl.instance, null);   // the panel wakes on it
        Text text = dialog.mainPanel.transform.Find("MainText").GetComponent<Text>();

        ss.cs.credits = 0;
        Hail(ai.transform);
        // These are dialog codes: 2 is hire and 1 is extort, the same code the first test's
        // extortion uses.
        Assert.Equal(new[] { 2, 1 }, Actions(dialog).Select(a => a.dialogCode));     // hire, extort
        Actions(dialog).First().Execute();                                          // its price and cut
        // Destroy takes effect at the end of the frame. Without this frame the old action buttons
        // would still be counted next to the new ones.
        Scene1.Frames(1);
        Assert.StartsWith(ColorSys.infoPos + Lang.Get(6, 26), text.text);
        // This checks part, not dialogCode: these are the price step's own buttons.
        Assert.Equal(new[] { 3 }, Actions(dialog).Select(a => a.part));             // only cancel: no credits for it
        Actions(dialog).Single().Execute();
        Assert.False(dialog.mainPanel.activeSelf);

        ss.cs.credits = 100000;
        Hail(ai.transform);
        Actions(dialog).First().Execute();
        Scene1.Frames(1);
        // This is the confirming button of the price step. Cancel is part 3.
        Actions(dialog).Single(a => a.part == 2).Execute();                         // Ok
        Assert.Equal(ColorSys.infoPos + Lang.Get(6, 28) + "</color>", text.text);
        Assert.Equal(100000 - 100, ss.cs.credits);                                  // its price: 50 + 50 a level, 100 at least
        Assert.Same(ss.transform, ai.guardTarget);                                  // it guards the player
        // Both the live ship and its character are recorded as the player's.
        Assert.Contains(ai.transform, ss.GetComponent<PlayerControl>().mercenaries);
        Assert.Contains(merc, PChar.Char.mercenaries);
        Assert.Empty(PlayerLoop.exceptions);
    }
}
