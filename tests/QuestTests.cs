using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Quests: QuestDB reads Resources/Quests, a station generates its copy, the player's quest log carries it to the end.
public class QuestTests : GameTest
{
    /// <summary>
    /// Sets up a bare manager and a fresh GameDataInfo for the tests that need no scene, so quest
    /// state from another test can't carry over.
    /// </summary>
    static void NewGame()
    {
        var manager = new GameObject("GameManager");
        manager.AddComponent<GameData>();
        manager.AddComponent<GameManager>();
        GameData.data = new GameDataInfo();              // as GameData.NewGame starts
        // This must come after GameData.data is replaced. Otherwise PChar.Char keeps the character
        // of the data it replaced, and quests added through PChar land outside GameData.data.
        PChar.Char = GameData.data.character;
    }

    [Fact]
    public void LocalQuestIsGeneratedAcceptedProgressedAndFinished()
    {
        NewGame();
        // a station offers local quest 150 at level 3, twice as hard, for the Miners (as Station.AddStationQuest does)
        Quest quest = QuestDB.GetQuestForStation(150, 3, 0, 2f, 1, -1, new System.Random(1));
        // The seeded Random makes the generated copy the same on every run, so the exact values
        // below hold.
        Assert.Equal(QuestType.LocalQuest, quest.type);
        Assert.Equal(3, quest.level);
        Assert.Equal(TFaction.Miners, quest.faction);

        // accept (QuestControl.AcceptQuest)
        quest = QuestDB.VerifyGeneratedData(quest, -1, null);
        quest.status = 1;
        // AddQuest returns the id that FlushQuest takes at the end. The checks below read the
        // log's entry, activeQuests[0], which is the only one in a new game.
        int id = PChar.Char.AddQuest(quest);
        Assert.True(PChar.Char.HasQuest(150));
        Quest log = PChar.Char.activeQuests[0];

        // objectives: visit two unexplored sectors (GameManager counts the deed), reach level 3
        GameData.data.AddDeed("VisitedUnexploredSector");
        // Adding the same deed twice counts twice rather than once: the first leaves objective 0
        // open and the second closes it.
        Assert.False(QuestDB.IsObjectiveCompleted(log.objectives[0], null, log));
        GameData.data.AddDeed("VisitedUnexploredSector");
        Assert.True(QuestDB.IsObjectiveCompleted(log.objectives[0], null, log));
        // One finished objective is not enough; IsQuestCompleted also waits on the level
        // objective.
        Assert.False(QuestDB.IsQuestCompleted(log, null));
        // Two level-ups take the new character to the level the objective asks for.
        PChar.Char.LevelUP();
        PChar.Char.LevelUP();
        Assert.True(QuestDB.IsQuestCompleted(log, null));

        // rewards scale with level and difficulty; finishing moves it to the completed list (QuestControl.CompleteQuest)
        Assert.Equal((3 * 60 + 100) * 2, QuestDB.GetCreditsReward(quest));
        Assert.Equal((3 * 100 + 150) * 2, QuestDB.GetXpReward(quest));
        Assert.Equal((3 * 5 + 80) * 2, QuestDB.GetReputationReward(quest));
        Assert.Equal(200, quest.rewards[0].par1);
        // The argument is the id from AddQuest, not refCode 150. After this the quest counts as
        // completed and is no longer offered to this character.
        Assert.True(PChar.Char.FlushQuest(id));
        Assert.False(PChar.Char.HasQuest(150));
        Assert.True(PChar.Char.CompletedQuest(150));
        Assert.False(PChar.Char.IsEligibleForQuest(150));
    }

    [Fact]
    public void StationCopiesAndRewardLimits()
    {
        NewGame();
        // an independent station's copy gives no reputation and its objectives are its own
        Quest copy = QuestDB.GetQuestForStation(150, 40, 0, 2f, 0, -1, new System.Random(1));
        Assert.Equal(0f, copy.repRewardMod);
        copy.objectives[0].par1 = 9;                   // as Station fills in a package or target
        // The reference still has par1 2 and level 1 after a copy at level 40 is made and changed,
        // so generating and filling a copy leave the shared definition alone.
        Assert.Equal(2, QuestDB.GetQuestRef(150).objectives[0].par1);
        Assert.Equal(1, QuestDB.GetQuestRef(150).level);

        // xp is capped by the character's level, reputation at 200
        Assert.Equal(PChar.Char.maxQuestXp, QuestDB.GetXpReward(copy));
        // With mod 2 at level 40 the formula gives (200 + 80) * 2 = 560, which is cut to 200.
        copy.repRewardMod = 2f;
        Assert.Equal(200, QuestDB.GetReputationReward(copy));

        // an unknown reference code gives an empty quest (refCode 0), which QuestControl refuses to open
        Assert.Equal(0, QuestDB.GetQuestRef(9999).refCode);
    }

    // The play scene (Scene1) on a new game, with the prefabs the quest window names (objectives, rewards, map icons, arrows).
    internal static QuestControl QuestScreen(int startQuestCode = 0)
    {
        // The prefab fields are filled on the control the scene holds. Each template is left
        // inactive so the template itself is never shown or updated.
        Scene1.Start(1, startQuestCode);
        var control = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("QuestControl").GetComponent<QuestControl>();
        control.fonts = new Font[1];
        control.objectiveGO = MenuTests.Make(new GameObject("Objective").transform, "Hover:Image").AddComponent<Text>().gameObject;
        control.objectiveGO.AddComponent<QuestObjectiveSlot>();
        control.objectiveGO.SetActive(false);
        control.chooseRewardGO = MenuTests.Make(new GameObject("Reward").transform, "Image:Image Quantity:Text HoverImage");
        control.chooseRewardGO.SetActive(false);
        control.chooseRewardGO.AddComponent<Image>();
        control.chooseRewardGO.AddComponent<ChooseRewardSlot>();
        control.minimapIcon = MenuTests.Make(new GameObject("MinimapIcon").transform, "Sprite:UnityEngine.MeshRenderer IconTarget IconWaypoint");
        control.minimapIcon.AddComponent<FollowPosition>();
        control.minimapIcon.transform.Find("Sprite").gameObject.AddComponent<SizeVariation>();
        control.galaxymapIcon = MenuTests.Make(new GameObject("GalaxyIcon").transform, "Sprite:UnityEngine.MeshRenderer");
        control.galaxymapIcon.transform.Find("Sprite").gameObject.AddComponent<SizeVariation>();
        control.waypointArrow = MenuTests.Make(new GameObject("Arrow").transform, "0:Image 1:Image 2:Image 3:Image 4:Image 5:Image");
        control.waypointArrow.AddComponent<WaypointArrowControl>();
        foreach (GameObject g in new[] { control.minimapIcon, control.galaxymapIcon, control.waypointArrow }) g.SetActive(false);
        return control;
    }

    [Fact]
    public void AStationsQuestBoardIsGeneratedAndAQuestFromItAccepted()
    {
        QuestControl control = QuestScreen();
        Station station = StationSystem.GetStation(GameData.data.GetCurrentSector().stationIDs[0]);
        // Seeded before GenerateQuests so the board is the same each run; the test below depends
        // on seed 3 producing a refCode 2 quest.
        station.genRand = new System.Random(3);
        var docking = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("StationDocking").GetComponent<DockingUI>();
        docking.station = station;                                      // docked (DockingControl)
        station.GenerateMarket();                                       // as DockingUI.Open does on docking
        station.GenerateQuests(-1, 0);
        Assert.True(station.quests.Count >= 3);                         // 3-4 asked for; one pass of its loop may add several
        // Every offered quest must have a known reference code, since an unknown one would come
        // back as refCode 0.
        Assert.All(station.quests, sq => Assert.Equal(sq.quest.refCode, QuestDB.GetQuestRef(sq.quest.refCode).refCode));

        CraftingTests.OpenInventory();                                  // the hold the package goes to
        // If the board ever holds no refCode 2 quest, FindIndex gives -1 and the indexer below
        // throws.
        int pick = station.quests.FindIndex(sq => sq.quest.refCode == 2);   // a local delivery
        Quest offered = station.quests[pick].quest;
        // The board's index is passed rather than the quest, so pick must index station.quests.
        docking.OpenStationQuest(pick);                                 // the board's slot
        Assert.True(control.mainPanel.activeSelf);
        control.BtnPositiveClick();                                     // accept
        Assert.False(control.mainPanel.activeSelf);
        Quest taken = PChar.Char.activeQuests.Single();
        Assert.Equal(offered.refCode, taken.refCode);
        QuestObjective load = taken.objectives[0];
        Assert.InRange(load.par2, 55, 56);                              // one of the packages Station names, loaded aboard
        Assert.True(GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>().ExistCargoItem(3, load.par2, 1, -1, new CI_Data_Package(load.par1)) >= 0);
        Assert.Equal(offered.objectives[1].par1, taken.objectives[1].par1);      // delivered to the station it names
        // Taking the quest removes that exact offer from the board. An offer with the same refCode
        // but another package may remain.
        Assert.DoesNotContain(station.quests, sq => sq.quest.refCode == offered.refCode && sq.quest.objectives[0].par1 == load.par1);
        // Exceptions thrown during frames collect in PlayerLoop.exceptions, and this is where they
        // fail the test.
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void ADistressSignalOpensItsQuestWhichIsFinishedAtItsCoordinates()
    {
        QuestControl control = QuestScreen();
        CraftingTests.OpenInventory();                                  // the hold that finishing a quest reloads
        TSector sector = GameData.data.GetCurrentSector();
        var signal = new DistressSignal(new Coordenates(400, 300), 1, sector) { isTrap = false };   // an escape pod's, no trap
        var poi = new GameObject("Signal").AddComponent<POIControl>();
        poi.Setup(signal);
        poi.Discover(false);                                           // the player came close (POIControl.Update)
        Assert.True(signal.discovered);
        Assert.True(control.mainPanel.activeSelf);
        control.BtnPositiveClick();
        Quest quest = PChar.Char.activeQuests.Single();
        Assert.Equal(14, quest.refCode);
        Assert.Equal(new[] { 16 }, quest.nextQuests);                  // the escape pod's continuation
        // par1 holds the sector index, and par3 and par4 hold the map coordinates.
        Assert.Equal((QuestObjectiveType.GoToCoordenates, GameData.data.currentSectorIndex, 400, 300),
            (quest.objectives[0].type, quest.objectives[0].par1, quest.objectives[0].par3, quest.objectives[0].par4));
        Scene1.Frames(30);
        Assert.False(control.mainPanel.activeSelf);                    // far from it

        var cs = GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>();
        // The expected total is taken before arriving, because finishing adds the reward to
        // cs.credits.
        float credits = cs.credits + QuestDB.GetCreditsReward(quest);
        // Map x and y map to world x and z; world y stays 0.
        cs.transform.position = new Vector3(400f, 0f, 300f);           // arrived (PlayerControl.Update verifies location quests)
        Scene1.Frames(30);
        Assert.True(control.mainPanel.activeSelf);
        control.BtnPositiveClick();                                    // finish
        Assert.Equal(credits, cs.credits);                             // its reward
        Assert.False(PChar.Char.HasQuest(14));
        Assert.True(control.mainPanel.activeSelf);                     // the escape pod's quest is offered next
        control.BtnPositiveClick();
        Assert.Equal(16, PChar.Char.activeQuests.Single().refCode);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void TheStartQuestOpensFromItsTrigger()
    {
        QuestControl control = QuestScreen(100);
        Assert.Equal(100, GameData.data.startQuestCode);                      // the tutorial's
        GameData.data.AddQuestTrigger(GameData.data.startQuestCode, 1);       // as GameManager does in the first sector
        GameData.data.VerifyQuestTriggers();
        Assert.False(control.mainPanel.activeSelf);                          // a second later
        // The trigger waits on GameData.timePlayed, so moving that clock by hand is enough and no
        // frames need to run.
        GameData.timePlayed += 1f;
        GameData.data.VerifyQuestTriggers();
        Assert.True(control.mainPanel.activeSelf);
        // A trigger that has fired is removed, so the quest window opens once.
        Assert.Empty(GameData.data.questTrigger);
        control.BtnPositiveClick();
        Assert.True(PChar.Char.HasQuest(100));
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void OnlyALocalQuestCanBeAbandonedFromTheQuestLog()
    {
        QuestControl control = QuestScreen();
        control.questSlot = Scene1.Template("QuestSlot", "Button/QuestName:Text Button/LevelText:Text Button/ImageKind:Image Button/ImageRank1 Button/ImageRank2");
        control.questSlot.AddComponent<QuestSlot>();
        foreach (int code in new[] { 100, 150 })                                 // a story quest, a local quest, accepted
        {
            Quest q = QuestDB.VerifyGeneratedData(QuestDB.GetQuestForStation(code, 1, 0, 1f, 1, -1, new System.Random(1)), -1, null);
            q.status = 1;
            PChar.Char.AddQuest(q);
        }
        GameObject abandon = control.mainPanel.transform.Find("AbandonPanel").gameObject;
        Transform log = control.transform.Find("ListPanel/ScrollView/Panel");
        control.OpenQuestList(false);
        // Slots follow the order of activeQuests, so a quest's index in the log is also its child
        // index.
        log.GetChild(PChar.Char.GetActiveQuestIndexByRefCode(100)).GetComponent<QuestSlot>().SlotClick();   // the story quest's slot
        Assert.False(abandon.activeSelf);
        // For the story quest the abandon panel stays hidden, and calling AbandonQuest anyway
        // leaves it in the log.
        control.AbandonQuest();
        Assert.True(PChar.Char.HasQuest(100));
        log.GetChild(PChar.Char.GetActiveQuestIndexByRefCode(150)).GetComponent<QuestSlot>().SlotClick();   // the local quest's
        Assert.True(abandon.activeSelf);
        control.AbandonQuest();                                                 // the panel's button
        Assert.False(PChar.Char.HasQuest(150));
        Assert.True(PChar.Char.HasQuest(100));
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void AQuestOutOfTimeFailsOrLosesItsRewardsByItsOwnTimeoutAction()
    {
        QuestControl control = QuestScreen();
        foreach (int action in new[] { 0, 1 })                                  // fail when out of time; lose the rewards
        {
            Quest q = QuestDB.VerifyGeneratedData(QuestDB.GetQuestForStation(150, 1, 0, 1f, 1, -1, new System.Random(1)), -1, null);
            q.status = 1;
            q.timeoutAction = action;
            q.deliveryTime = 60f;
            q.deadline = GameData.timePlayed + 60f * action;                    // the first is out of time now, the second in a minute
            PChar.Char.AddQuest(q);
        }
        PChar.Char.activeQuests.Sort((a, b) => a.timeoutAction - b.timeoutAction);
        control.VerifyQuestTimeout(null);
        Quest left = PChar.Char.activeQuests.Single();                          // the first failed
        Assert.Equal(1, left.timeoutAction);
        Assert.NotEmpty(left.rewards);                                          // the second still has its time
        // 61 s passes the second quest's 60 s deadline.
        GameData.timePlayed += 61f;
        control.VerifyQuestTimeout(null);
        // With timeoutAction 1 the quest stays in the log with its rewards emptied; with 0 it is
        // removed.
        Assert.Empty(PChar.Char.activeQuests.Single().rewards);                 // now out of time: kept, without rewards
        Assert.Empty(PlayerLoop.exceptions);
    }
}
