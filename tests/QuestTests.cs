using System.Linq;
using UnityEngine;
using Xunit;

// Quests: QuestDB reads Resources/Quests, a station generates its copy, the player's quest log carries it to the end.
public class QuestTests : GameTest
{
    static void NewGame()
    {
        var manager = new GameObject("GameManager");
        manager.AddComponent<GameData>();
        manager.AddComponent<GameManager>();
        GameData.data = new GameDataInfo();              // as GameData.NewGame starts
        PChar.Char = GameData.data.character;
    }

    [Fact]
    public void LocalQuestIsGeneratedAcceptedProgressedAndFinished()
    {
        NewGame();
        // a station offers local quest 150 at level 3, twice as hard, for the Miners (as Station.AddStationQuest does)
        Quest quest = QuestDB.GetQuestForStation(150, 3, 0, 2f, 1, -1, new System.Random(1));
        Assert.Equal(QuestType.LocalQuest, quest.type);
        Assert.Equal(3, quest.level);
        Assert.Equal(TFaction.Miners, quest.faction);

        // accept (QuestControl.AcceptQuest)
        quest = QuestDB.VerifyGeneratedData(quest, -1, null);
        quest.status = 1;
        int id = PChar.Char.AddQuest(quest);
        Assert.True(PChar.Char.HasQuest(150));
        Quest log = PChar.Char.activeQuests[0];

        // objectives: visit two unexplored sectors (GameManager counts the deed), reach level 3
        GameData.data.AddDeed("VisitedUnexploredSector");
        Assert.False(QuestDB.IsObjectiveCompleted(log.objectives[0], null, log));
        GameData.data.AddDeed("VisitedUnexploredSector");
        Assert.True(QuestDB.IsObjectiveCompleted(log.objectives[0], null, log));
        Assert.False(QuestDB.IsQuestCompleted(log, null));
        PChar.Char.LevelUP();
        PChar.Char.LevelUP();
        Assert.True(QuestDB.IsQuestCompleted(log, null));

        // rewards scale with level and difficulty; finishing moves it to the completed list (QuestControl.CompleteQuest)
        Assert.Equal((3 * 60 + 100) * 2, QuestDB.GetCreditsReward(quest));
        Assert.Equal((3 * 100 + 150) * 2, QuestDB.GetXpReward(quest));
        Assert.Equal((3 * 5 + 80) * 2, QuestDB.GetReputationReward(quest));
        Assert.Equal(200, quest.rewards[0].par1);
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
        Assert.Equal(2, QuestDB.GetQuestRef(150).objectives[0].par1);
        Assert.Equal(1, QuestDB.GetQuestRef(150).level);

        // xp is capped by the character's level, reputation at 200
        Assert.Equal(PChar.Char.maxQuestXp, QuestDB.GetXpReward(copy));
        copy.repRewardMod = 2f;
        Assert.Equal(200, QuestDB.GetReputationReward(copy));

        // an unknown reference code gives an empty quest (refCode 0), which QuestControl refuses to open
        Assert.Equal(0, QuestDB.GetQuestRef(9999).refCode);
    }

    [Fact]
    public void AStationsQuestBoardIsGeneratedFromTheShippedQuests()
    {
        NewGameTests.NoSaves();
        MenuTests.Menu().NewGame(new NewGameSetup { charName = "Ann", shipID = 1, galaxySize = 10 });
        Station station = StationSystem.GetStation(GameData.data.GetCurrentSector().stationIDs[0]);
        station.genRand = new System.Random(3);
        station.GenerateMarket();                                       // as on docking (DockingUI.Open)
        station.GenerateQuests(-1, 0);
        Assert.InRange(station.quests.Count, 3, 4);
        Assert.All(station.quests, sq => Assert.Equal(sq.quest.refCode, QuestDB.GetQuestRef(sq.quest.refCode).refCode));
        Assert.Empty(PlayerLoop.exceptions);
    }
}
