/*
 * Models one station in the galaxy. The constructor registers the station in
 * StationSystem.stationList and fixes its position, model and turret weapons. It also seeds a
 * per-station genRand from the shared base random, so later rolls draw from that one sequence.
 * UpdateData is the periodic driver: it compares GameData.timePlayed with stored timestamps and
 * replays market, quest and crew refreshes a capped number of times. GenerateQuests fills the
 * quest board from the faction's quest chances, while GenerateRecursiveQuests and
 * GenerateDynamicQuests add faction-specific and level-gated quests. Contacts come from the
 * station's sector, and repair prices depend on the player's reputation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Station
{
	/// <summary>
	/// Set in the constructor to the stationList count before this station is appended, so the
	/// first station gets 0, the next 1, and so on.
	/// </summary>
	public int id = -1;
	public int factionIndex;
	public bool discovered;
	public string description = "-";
	public int modelIndex;
	public int sectorIndex;
	public int nameIndex;
	public int x;
	public int y;
	public float yRotation;
	public int level;
	/// <summary>
	/// Stays 0 for non-military factions; otherwise the constructor sets 1 to 3 from level, and the
	/// value feeds nameIndex and weapon strength.
	/// </summary>
	public sbyte militaryLevel;
	/// <summary>
	/// These timestamps are in GameData.timePlayed units. A value of 0 means not yet set, and
	/// UpdateData seeds it with the current time instead of treating the whole played time as
	/// elapsed.
	/// </summary>
	public float timeCountOnLastUpdate;
	public float timeCountOnLastMarketUpdate;
	public float timeCountOnLastRefresh;
	public List<EquipedWeapon> weapons = new List<EquipedWeapon>();

	public List<MarketItem> market;

	//Will list all things that this station says about itself
	public List<StationContact> contacts;

	public List<StationQuest> quests;

	public bool hasMarket = true;

	public bool hasContacts = true;

	public bool hasQuests = true;

	public bool hasCrewForHire = true;

	/// <summary>
	/// IDs into CrewDB. The list is null until the first GenerateCrewForHire call, which seeds the
	/// initial roster; the oldest entry sits at index 0.
	/// </summary>
	public List<int> crewForHireIDs;

	public System.Random genRand;

	/// <summary>
	/// Runtime-only link, excluded from serialization.
	/// </summary>
	[NonSerialized] public DockingControl dockingControl;

	public bool destroyed;

	public virtual string stationName
	{
		get
		{
			return FactionDB.GetStationName(factionIndex, nameIndex);
		}
	}

	public CraftingBonuses craftingBonuses;

	public Vector3 posV3
	{
		get
		{
			// Grid x and y map onto the XZ plane at height 0.
			return new Vector3(this.x, 0f, this.y);
		}
	}

	public float DistanceToPosition(Vector3 pos)
	{
		return Vector3.Distance(pos, posV3);
	}

	public Station(int level, Coordenates coords, int newFactionIndex)
	{
		if (StationSystem.stationList == null)
		{
			StationSystem.stationList = new List<Station>();
		}
		// Taken before the Add at the end of the constructor, so the id equals this station's
		// index at insertion.
		this.id = StationSystem.numberOfStations;
		this.factionIndex = newFactionIndex;
		this.nameIndex = 0;
		if (factionIndex == 4)
		{
			hasCrewForHire = false;
		}
		// Military stations get level / 10 clamped to 1..3. For example, level 25 gives 2 and
		// nameIndex 1, level 5 gives 1, and level 45 gives 3.
		if (factionIndex > 0 && FactionDB.GetFaction(factionIndex).military)
		{
			this.militaryLevel = (sbyte)(level / 10);
			if (this.militaryLevel < 1)
			{
				this.militaryLevel = 1;
			}
			if (this.militaryLevel > 3)
			{
				this.militaryLevel = 3;
			}
			this.nameIndex = this.militaryLevel - 1;
		}

		// Seeded from the shared baseRand, so every later genRand roll for this station (quests,
		// crew, market) depends on the base sequence.
		genRand = new System.Random(GameData.data.baseRand.Next());

		this.description = "";
		// The field keeps the full level; only the local copy used below for model and weapon
		// choice is capped at 50.
		this.level = level;

		if (level > 50)
		{
			level = 50;
		}
		this.x = coords.x;
		this.y = coords.y;
		this.yRotation = genRand.Next(1, 360);

		//model
		if (level >= 10 || factionIndex == 0)
		{
			// modelIndex is 0 or 1 when level is at least 10 or faction is 0, is forced to 1 above
			// level 20, and otherwise keeps its default 0.
			this.modelIndex = genRand.Next(0, 2);
		}
		if (level > 20)	//new approach
		{
			this.modelIndex = 1;
		}

		// Must run after militaryLevel and modelIndex are set, because the weapon tier and the
		// turret count both read them.
		GenerateWeapons(level);
		StationSystem.stationList.Add(this);
	}

	public void UpdateData() {

		// Each block turns elapsed time into a number of update steps, caps it at 5, then resets
		// its timestamp to now. Any leftover fraction of an interval is discarded.
		int times;
		if (hasMarket)
		{
			//Market update timer:
			if (timeCountOnLastMarketUpdate == 0)
			{
				timeCountOnLastMarketUpdate = GameData.timePlayed;
			}
			// For example, 2000 units elapsed gives 2 market updates; anything beyond 4500 units
			// still gives only 5.
			times = (int)((GameData.timePlayed - timeCountOnLastMarketUpdate) / 900f);
			if (times > 5)
			{
				// really big time passed
				times = 5;
			}
			if (times > 0)
			{
				for (int i = 0; i < times; i++)
				{
					UpdateMarket();
				}
				timeCountOnLastMarketUpdate = GameData.timePlayed;
				MarketSystem.SortMarket(market);
			}
		}

		//---------------------
		//Refresh Timer:
		if (timeCountOnLastRefresh == 0)
		{
			timeCountOnLastRefresh = GameData.timePlayed;
		}
		// Quests and crew refresh once per 600 units, with the same cap of 5.
		times = (int)((GameData.timePlayed - timeCountOnLastRefresh) / 600f);
		if (times > 0)
		{
			if (times > 5)
			{
				// really big time passed
				times = 5;
			}

			if (hasQuests && quests != null)
			{
				int questCount = quests.Count;

				int newQuests = 0;
				int validTimeoutQuests = 0;

				//a variable amount of 1/10 - 10/10 chance to add a quest per 10 minutes (modified by current quest count)
				//a variable amount of 0/10 - 10/10 chance to remove a quest per 10 minutes (modified by current quest count)
				for (int i = 0; i < times; i++)
				{
					// Next(1, 11) yields 1..10. With 3 quests, each interval has an 8/10 chance to
					// add and a 2/10 chance to remove. At 10 quests adding drops to 1/10, and
					// above 10 it is impossible. With 1 quest nothing is removed.
					if (genRand.Next(1, 11) <= 11 - questCount)
					{
						newQuests++;
					}
					if (genRand.Next(1, 11) <= questCount - 1)
					{
						validTimeoutQuests++;
					}
				}
				//never remove more than half of the station quests in a refresh
				if (validTimeoutQuests > questCount / 2)
				{
					// For example, 5 quests allow at most 2 removals.
					validTimeoutQuests = questCount / 2;
				}
				GenerateQuests(newQuests, validTimeoutQuests);
			}

			if (hasCrewForHire)
			{
				// One crew roll per elapsed interval.
				for (int i = 0; i < times; i++)
				{
					GenerateCrewForHire();
				}
			}
			timeCountOnLastRefresh = GameData.timePlayed;
		}
	}

	void UpdateMarket()
	{
		if (!hasMarket)
			return;
		for (int i = 0; i < market.Count; i++)
		{
		}
	}

	public virtual void GenerateMarket()
	{
		if (!hasMarket)
			return;

		// Difficulty is level or level + 1, with a floor of 5.
		int dificulty = genRand.Next(this.level, this.level + 2);
		if (dificulty < 5)
		{
			dificulty = 5;
		}

		market = MarketSystem.GenerateMarket(dificulty, GameData.data.weaponList, factionIndex, genRand);
	}

	public void GenerateContacts(TSector sector)
	{
		if (!hasContacts)
			return;
		// The list is rebuilt on every call. These rolls use UnityEngine.Random, not genRand, so
		// the contact set does not follow the station seed.
		contacts = new List<StationContact>();

		float dist = 200f;
		//Stations
		Station station;
		for (int i = 0; i < sector.stationIDs.Count; i++)
		{
			if (id != sector.stationIDs[i])
			{
				station = StationSystem.GetStation(sector.stationIDs[i], false);
				if (station != null)
				{
					if (!(station is Workshop))
					{
						// The price rises with the target's level; a level 3 station costs
						// 300..450.
						dist = UnityEngine.Random.Range(150, 301) + station.level * 50;
						AddStationContact(0, sector.stationIDs[i], dist, 0);
					}
				}
			}
		}
		//Jumpgates
		for (int i = 0; i < sector.jumpGates.Count; i++)
		{
			// Gate 0 always qualifies, gate 1 has a 60% chance, gate 2 a 20% chance, and gates
			// from index 3 on never qualify.
			if (UnityEngine.Random.Range(1, 11) <= 10 - i * 4) //100%, then 60%
			{
				dist = UnityEngine.Random.Range(80, 121) + sector.level * 10;
				AddStationContact(1, i, dist, 0);
			}
		}
		//ast field
		for (int i = 0; i < sector.asteroidFields.Count; i++)
		{
			if (UnityEngine.Random.Range(1, 11) <= 5)
			{
				dist = UnityEngine.Random.Range(200, 301) + sector.level * 40;
				AddStationContact(2, i, dist, 0);
			}
		}
		//debris field
		if (sector.debrisFields != null)
		{
			for (int i = 0; i < sector.debrisFields.Count; i++)
			{
				// Special debris fields never become contacts.
				if (!sector.debrisFields[i].special && UnityEngine.Random.Range(1, 11) <= 5)
				{
					dist = UnityEngine.Random.Range(100, 151) + sector.level * 20;
					AddStationContact(3, i, dist, 0);
				}
			}
		}
		//hideouts
		for (int i = 0; i < sector.hideouts.Count; i++)
		{
			// The 50% roll happens before the type check, and only marauder hideouts qualify.
			if (UnityEngine.Random.Range(1, 11) <= 5 && sector.hideouts[i].type == HideoutType.Marauder)
			{
				dist = UnityEngine.Random.Range(100, 151) + sector.level * 25;
				AddStationContact(4, i, dist, 0);
			}
		}
	}

	//Type: 0=station, 1=Jumpgates, 2=Asteroid Field, 3=Debris Field, 4=Marauder Hideout
	void AddStationContact(int type, int index, float price, int requiredRep)
	{
		// The list is capped at 16 entries. Later candidates are dropped, so the category order
		// (stations first, hideouts last) decides which contacts survive.
		if (contacts.Count >= 16)
			return;

		StationContact contact = new StationContact();
		contact.type = type;
		contact.index = index;
		contact.price = price;
		contact.requiredRep = requiredRep;
		contacts.Add(contact);
	}

	void AddBasicCrewForHire()
	{
		// Builds the first roster, then guarantees at least one engineer and one pilot.
		if (!hasCrewForHire) return;

		bool pilotAdded = false;
		bool engiAdded = false;

		CrewMember crew;

		// For example, population 63 rounds to 6. The result is clamped to 4..13, or to 9..13 for
		// faction 5.
		int max = UnityEngine.Mathf.RoundToInt(GameData.data.GetCurrentSector().population / 10f);
		// To facilitate having decently complete crews at start
		// Force a minimum number of crew members at Comercial and goverment stations (can never be an empty station)
		max = Mathf.Clamp(max, 4 + ((factionIndex == 5) ? 5 : 0), 13);

		for (int i = 0; i < max; i++)
		{
			int rarity;
			// Half the time rarity is uniform in 1..level; otherwise it is 1.
			if (genRand.Next(1, 11) <= 5)
			{
				rarity = genRand.Next(1, level + 1);
			}
			else
			{
				rarity = 1;
			}
			crew = CrewDB.CreateCrewMember(rarity, 1, 3, factionIndex, false, genRand);

			// Because of the else-if, a member with both skills counts only as an engineer.
			if (crew.GetSkillRank(CrewPosition.Engineer) >= 0)
			{
				engiAdded = true;
			}
			else if (crew.GetSkillRank(CrewPosition.Pilot) >= 0)
			{
				pilotAdded = true;
			}
			crewForHireIDs.Add(crew.id);
		}

		// Each missing role is filled by a new member of rarity level / 2 whose skill list is
		// replaced with that single skill.
		if (!engiAdded)
		{
			crew = CrewDB.CreateCrewMember(level / 2, 1, 1, factionIndex, false, genRand);
			crew.skills = new List<CrewSkill>();
			CrewSkill cs = new CrewSkill((int)CrewPosition.Engineer, 0, level, crew.rarity, crew, false, genRand);
			crew.skills.Add(cs);
			crewForHireIDs.Add(crew.id);
		}
		if (!pilotAdded)
		{
			crew = CrewDB.CreateCrewMember(level / 2, 1, 1, factionIndex, false, genRand);
			crew.skills = new List<CrewSkill>();
			CrewSkill cs = new CrewSkill((int)CrewPosition.Pilot, 0, level, crew.rarity, crew, false, genRand);
			crew.skills.Add(cs);
			crewForHireIDs.Add(crew.id);
		}
	}

	public void GenerateCrewForHire()
	{
		if (!hasCrewForHire)
			return;
		// Faction 4 never gets crew, even when hasCrewForHire is true.
		if (factionIndex == 4)
			return;
		if (crewForHireIDs == null)
		{
			crewForHireIDs = new List<int>();
			AddBasicCrewForHire();
			return;
		}
		//Remove a crew member with a weight towards leaving the station based on presence time
		CrewMember crew;
		int qnt = crewForHireIDs.Count;
		// qnt is read before any removal, so both rolls use the starting count. Removal needs more
		// than 8 members, with chance (qnt - 6) / 10: 9 gives 30% and 12 gives 60%. The oldest ID
		// is dropped from both CrewDB and the list.
		if (qnt > 8 && genRand.Next(1, 11) <= qnt - 6)
		{
			CrewDB.RemoveCrewMember(crewForHireIDs[0]);
			crewForHireIDs.RemoveAt(0);
		}
		//Add a new crew member based on a quantity
		if (qnt < 13 && genRand.Next(1, 11) <= 12 - qnt)
		{
			// Adding needs fewer than 13 members, with chance (12 - qnt) / 10: 8 gives 40%, and 12
			// gives none.
			int rarity;
			if (genRand.Next(1, 11) <= 5)
			{
				rarity = genRand.Next(1, level + 1);
			}
			else
			{
				rarity = 1;
			}
			crew = CrewDB.CreateCrewMember(rarity, 1, 3, factionIndex, false, genRand);
			crewForHireIDs.Add(crew.id);
		}
	}

	//Auto add and remove newly accepted and finished quests from the station
	public void GenerateRecursiveQuests()
	{
		// Only faction 1 gets these recruitment quests (refCode 10).
		if (!hasQuests)
			return;

		StationQuest sq;
		//+: Recruitment is hot and active
		if (factionIndex == 1)
		{
			Quest quest;
			bool canBeCreated;
			// There are three tiers: i sets objective par2 to 2, 3 or 4 and difficulty to 1, 2 or
			// 4. A tier is skipped if the player holds a refCode 10 quest for this station at that
			// tier, or if the board already shows one.
			for (int i = 0; i < 3; i++)
			{
				canBeCreated = true;
				//only one of each quest type per station
				for (int a = 0; a < PChar.Char.activeQuests.Count; a++)
				{
					quest = PChar.Char.activeQuests[a];
					if (quest.refCode == 10 && quest.objectives[1].par1 == this.id && quest.objectives[0].par2 == (2 + i))
					{
						canBeCreated = false;
					}
				}
				for (int a = 0; a < quests.Count; a++)
				{
					quest = quests[a].quest;
					if (quest.refCode == 10 && quest.objectives[0].par2 == (2 + i))
					{
						canBeCreated = false;
					}
				}
				if (canBeCreated)
				{
					float diff = 1;
					if (i == 1)
					{
						diff = 2;
					}
					if (i == 2)
					{
						diff = 4;
					}
					sq = AddStationQuest(10, 0, diff, false);
					sq.quest.objectives[0].par2 = (2 + i);
					sq.quest.objectives[0].par4 = 2;
					sq.quest.objectives[1].par1 = this.id;
				}
			}
		}
	}

	int HasQuest(int refCode)
	{
		// Returns how many board quests have the refCode rather than a bool, and 0 when the list
		// is null.
		int count = 0;
		if (quests != null)
		{
			for (int i = 0; i < quests.Count; i++)
			{
				if (quests[i].quest.refCode == refCode)
				{
					count++;
				}
			}
		}
		return count;
	}

	public void GenerateQuests(int qntToAdd, int qntToRemove)
	{
		if (!hasQuests)
			return;

		if (quests == null)
		{
			quests = new List<StationQuest>();
		}
		if (genRand == null)
		{
			genRand = new System.Random();
		}
		// Passing -1 means a fresh board of 3 or 4 quests.
		if (qntToAdd == -1)
		{
			qntToAdd = genRand.Next(3, 5);
		}

		StationQuest sq;
		// Removes from the front; new quests are appended, so the oldest go first.
		for (int i = 0; i < qntToRemove; i++)
		{
			if (quests.Count > 0)
			{
				quests.RemoveAt(0);
			}
		}

		//Local cache alters
		TSector sector = GameData.data.sectors[sectorIndex];
		TSector currSector = GameData.data.GetCurrentSector();
		QuestChances qC = GameManager.predefinitions.factions[factionIndex].questChances;
		Station toStation = null;

		// The target is capped at 10. The while loop checks it only between passes, and one pass
		// can add several quests of different types, so the board can end above maxQuests. After
		// 10 passes the loop stops even if the board is short.
		int maxQuests = this.quests.Count + qntToAdd;
		if (maxQuests > 10)
		{
			maxQuests = 10;
		}

		int chanceTries = 0;
		int toStationID = 0;
		int extra = 0;
		while (quests.Count < maxQuests && chanceTries < 10)
		{
			chanceTries++;

			//Local Delivery
			if (HasQuest(2) == 0 && !(sector.stationIDs.Count <= 1 || sector.GetStation(-1, this) == null))
			{
				// A local delivery is offered only when none is on the board and the sector has
				// another station to deliver to.
				toStation = sector.GetStation(-1, this);
				toStationID = toStation.id;
				// Skipped if the player already carries a refCode 2 quest to that same station.
				if (PChar.Char.GetActiveQuestWithObjective(2, QuestObjectiveType.GoToStation, toStationID) == -1 &&
					genRand.Next(1, 101) <= qC.localDelivery)
				{
					//add quest
					extra = genRand.Next(0, 2);
					sq = AddStationQuest(2, 0, 0.5f + extra * 0.2f, false);

					CI_Data_Package package3 = new CI_Data_Package();
					sq.quest.objectives[0].par1 = package3.packageID;
					sq.quest.objectives[0].par2 = 55 + extra;
					sq.quest.objectives[1].par1 = toStationID;
					// For example, at level 10 with stations 600 apart: 5 + 600 / 30 = 25.
					int time = 5 + (int)(this.DistanceToPosition(toStation.posV3) / (25f + level * 0.5f));
					sq.quest.deliveryTime = time;
					sq.quest.timeoutAction = 1;
					//---
				}
			}
			//Regional Delivery - use special remote generation system
			if (HasQuest(3) < 2 && factionIndex < 5 && genRand.Next(1, 101) <= qC.regionalDelivery)
			{
				//add quest
				extra = genRand.Next(0, 3);
				int rank = 0;
				// A roll of 82 or more gives rank 2 (19%), 50..81 gives rank 1 (32%), and anything
				// lower gives rank 0 (49%).
				int rankRand = genRand.Next(1, 101);
				if (rankRand >= 82)
				{
					rank = 2;
				}
				else if (rankRand >= 50)
				{
					rank = 1;
				}
				// Sector distance windows are 2..10 for rank 0, 10..15 for rank 1 and 15..30 for
				// rank 2. Ranks above 0 also require a sector size of at least 2.
				int fromDist = (rank == 1 ? 10 : (rank == 0 ? 2 : 15));
				int maxDist = (rank == 1 ? 15 : (rank == 0 ? 10 : 30));
				toStation = StationSystem.GetRandomStation(factionIndex, -1, fromDist, maxDist, (rank > 0 ? 2 : 1), sector, false, 10);

				sq = AddStationQuest(3, 0, 0.6f + rank*0.5f, false, rank);
				sq.quest.rank = rank;
				CI_Data_Package package4 = new CI_Data_Package();
				sq.quest.objectives[0].par1 = package4.packageID;
				sq.quest.objectives[0].par2 = 55 + extra;
				sq.quest.objectives[1].par1 = toStation.id;

				//35 is the guess-timated travel speed based on my present experience
				int time = (rank == 1 ? 100: (rank == 0 ? 720 : 40));
				// Base time is 720, 100 or 40 for rank 0, 1 or 2. It then adds twice the galaxy
				// distance between the sectors, plus the target station's distance from the origin
				// divided by 35 + 0.6 × level.
				TSector toSector = GameData.data.sectors[toStation.sectorIndex];
				time += (int)sector.DistanceToPositionInGalaxy(toSector.posV2) * 2;
				time += (int)(toStation.DistanceToPosition(Vector3.zero) / (35f + level * 0.6f));
				sq.quest.deliveryTime = time;
				sq.quest.timeoutAction = 1;
				// Applies only to rewards whose type sorts at or below ItemRarity. Rank 2 rerolls
				// rarity through ItemDB; lower ranks get a fixed rarity of 2 + rank.
				if (sq.quest.rank == 2)
				{
					//Randomize itemsin this quest, so its worth
					if (sq.quest.rewards[0].type <= QuestRewardType.ItemRarity)
					{
						sq.quest.rewards[0].par2 = ItemDB.RandomizeRarity(300, false, 5 - 1);
					}
					if (sq.quest.rewards[1].type <= QuestRewardType.ItemRarity)
					{
						sq.quest.rewards[1].par2 = ItemDB.RandomizeRarity(300, false, 5 - 1);
					}
					if (sq.quest.rewards[2].type <= QuestRewardType.ItemRarity)
					{
						sq.quest.rewards[2].par2 = ItemDB.RandomizeRarity(300, false, 5 - 1);
					}
				}
				else
				{
					int rarity = (2 + sq.quest.rank);

					if (sq.quest.rewards[0].type <= QuestRewardType.ItemRarity)
					{
						sq.quest.rewards[0].par2 = rarity;
					}
					if (sq.quest.rewards[1].type <= QuestRewardType.ItemRarity)
					{
						sq.quest.rewards[1].par2 = rarity;
					}
					if (sq.quest.rewards[2].type <= QuestRewardType.ItemRarity)
					{
						sq.quest.rewards[2].par2 = rarity;
					}
				}
			}
			//Clean Hideout
			if (id > 1 && HasQuest(5) == 0 && sector.GetHideoutQuantity(HideoutType.Marauder, true) > 0)
			{
				// The returned index is checked for a negative value before use.
				toStationID = sector.GetRandomHideoutIndex(HideoutType.Marauder, true);

				if (toStationID >= 0 && genRand.Next(1, 101) <= qC.clearHideout &&
					PChar.Char.GetActiveQuestWithObjective(5, QuestObjectiveType.Clear_Eliminate, toStationID) == -1)
				{
					//add quest
					sq = AddStationQuest(5, 0, 2f, false);
					if (sq.quest.objectives[0].type == QuestObjectiveType.Clear_Eliminate)
					{
						sq.quest.objectives[0].par3 = toStationID;
					}

					// The follow-up refCode 6 quest has its first objective pointing back to this
					// station and is kept on the StationQuest.
					Quest chainQuest = QuestDB.GetQuestForStation(6, sq.quest.level, 0, 2f, factionIndex, -1, genRand);
					chainQuest.objectives[0].par1 = this.id;
					sq.chainQuests.Add(chainQuest);
				}
			}
			//Cargo in Storage
			bool rollQuest = false;
			for (int type = 0; type < 2; type++)		//Easy, Med
			{
				if (type == 0)
				{
					rollQuest = genRand.Next(1, 101) <= qC.freightEasy;
				}
				if (type == 1)
				{
					rollQuest = genRand.Next(1, 101) <= qC.freightMedium;
				}
				if (!rollQuest || HasQuest(7 + type) >= 2)
				{
					continue;
				}

				// For example, at level 5 the easy type gives 180 and the medium type gives 1180.
				int fiability = 80 + level * 20 + type * level * 200;	//Based on diff
				Item item = MarketSystem.GetItemForQuest(1 + type, fiability, market, genRand);
				if (item == null)
				{
					continue;
				}

				//add quest
				sq = AddStationQuest(7 + type, genRand.Next(0, 2), 1f, false);
				// For example, quest level 6 gives a budget of 400, and a basePrice of 10 gives 40
				// units. Next(32, 44) yields 32..43, and anything over 20 is halved to 16..21.
				// Rarity above 1 halves the count before the random spread. The final count never
				// drops below 1.
				int qtd = (int)((sq.quest.level * 50 + 100) / item.basePrice);
				if (item.rarity > 1)
				{
					qtd /= 2;
				}
				qtd = genRand.Next((int)(qtd * 0.8f), (int)(qtd * 1.1f));
				if (qtd > 60)
				{
					qtd /= 3;
				}
				else if (qtd > 20)
				{
					qtd /= 2;
				}
				if (qtd < 1)
				{
					qtd = 1;
				}

				sq.quest.objectives[0].par2 = item.id;
				sq.quest.objectives[0].par4 = qtd;
				sq.quest.objectives[1].par1 = id;
			}

			//Eliminate Traffic Threat
			TSector eliTarget = null;
			rollQuest = false;
			for (int diff = 0; diff < 3; diff++)       //Easy, Med, Hard
			{
				if (diff == 0)
				{
					rollQuest = genRand.Next(1, 101) <= qC.eliminateEasy;
				}
				if (diff == 1)
				{
					rollQuest = genRand.Next(1, 101) <= qC.eliminateMedium;
				}
				if (diff == 2)
				{
					rollQuest = genRand.Next(1, 101) <= qC.eliminateHard;
				}
				// Each tier rolls independently, so one pass can add up to three of these quests,
				// with at most 4 on the board before a tier is added.
				if (rollQuest && HasQuest(11) < 4)
				{
					int fac = FactionDB.GetHostileFactionForQuest(factionIndex);
					//add quest
					sq = AddStationQuest(11, 0, 1 + diff, false);

					if (diff == 0)              //EASY - Stronger right at this sector or around it
					{
						eliTarget = GameData.data.GetRandomSector(-1, 0, 3, false, currSector, -1, genRand);
					}
					if (diff == 1)              //MED - Extra target area size and allow enemy sectors
					{
						eliTarget = GameData.data.GetRandomSector(fac, 0, 10, false, currSector, -1, genRand);
					}
					if (diff == 2)              //HARD - Even more target area size and prioritize enemy sectors
					{
						eliTarget = GameData.data.GetRandomSector(fac, 0, 20, false, currSector, -1, genRand);
					}
					sq.quest.faction = (TFaction)factionIndex;
					// The quest level is replaced by the target sector's level, overriding the
					// station-based level roll.
					sq.quest.level = eliTarget.level;
					sq.quest.rank = diff;
					sq.quest.par1 = fac;
					sq.quest.startNPC = GameManager.predefinitions.factions[factionIndex].characterIndex;
					sq.quest.finishNPC = GameManager.predefinitions.factions[factionIndex].characterIndex;
					// Sets textIndex for factions up to 5; any other faction keeps the value from
					// QuestDB.
					if (factionIndex <= 2)
					{
						sq.quest.textIndex = 13;
					}
					else if (factionIndex == 3)
					{
						sq.quest.textIndex = 16;
					}
					else if (factionIndex == 4)
					{
						sq.quest.textIndex = 19;
					}
					else if (factionIndex == 5)
					{
						sq.quest.textIndex = 22;
					}
					
					sq.quest.objectives[0].par1 = eliTarget.x;
					sq.quest.objectives[0].par2 = eliTarget.y;

					// Ties the quest's first generate event to this station.
					sq.quest.generateEvents[0].par2 = this.id;
				}
			}

			//Blueprint delivery
			if (this is Workshop && HasQuest(30) < 2)
			{
				//rank: 0 = easy, 1 = medium
				int rank = 0;
				int random = genRand.Next(1, 101);
				// Medium rank has a 25% chance.
				if (random <= 25)
				{
					//medium
					rank = 1;
				}
				else
				{
					//easy
					rank = 0;
				}

				// The window applies to adjusted rarity: easy accepts 1..2 and medium accepts
				// 3..4. Models from non-Independent manufacturers count 2 higher.
				int rarity1cap = 1;
				int rarity2cap = 2;
				if (rank == 1)
				{
					rarity1cap = 3;
					rarity2cap = 4;
				}

				//add quest
				sq = AddStationQuest(30, 0, 0.6f + rank, false);
				sq.quest.rank = rank;
				sq.quest.level = this.level;
				sq.quest.objectives[1].par1 = this.id;

				//get blueprints
				int mostPower = 0;
				sq.quest.rewards = new QuestReward[2 + rank];
				int[] models = new int[2 + rank];
				for (int i = 0; i < sq.quest.rewards.Length; i++)
				{
					int cont = 0;
					int randomRarity = 0;
					//prevent bp repetition
					int difficulty = (rank == 0 || i == 0 ? 0 : -1);	//first bp is guaranteed a common
					Blueprint bp;
					do
					{
						// Redraws up to 30 times until the blueprint is not already chosen and
						// fits the window; after 30 tries the last draw is kept.
						bp = Blueprint.GetRandomBlueprint(4, this.level, DropLevel.Normal, difficulty, 20, genRand);
						ShipModelData model = ShipDB.GetModel(bp.itemID);
						randomRarity = model.rarity;
						if (model.manufacturer != TFaction.Independent)
						{
							randomRarity += 2;
						}
						cont++;
					} while (cont < 30 && (models.Contains(bp.itemID) || randomRarity < rarity1cap || randomRarity > rarity2cap));

					QuestReward qr = sq.quest.rewards[i];
					qr.type = QuestRewardType.Item;
					qr.par1 = (int)ItemType.Blueprint;
					qr.par2 = bp.itemType;
					qr.par3 = bp.itemID;
					sq.quest.rewards[i] = qr;
					models[i] = bp.itemID;

					mostPower += ShipDB.GetModel(bp.itemID).sortPower;
				}

				//get price
				int price = 5 + (mostPower / sq.quest.rewards.Length) * ((int)(rank == 0 ? 2.5f : 6f));
				// (int)2.5f is 2, and the sortPower average uses integer division. For example, an
				// average of 100 prices easy at 5 + 200 = 205 and medium at 605.
				sq.quest.objectives[0].par4 = price;

				//add timer
				sq.quest.objectives[2].par2 = 1 + rank;
			}
		}
	}

	public void GenerateDynamicQuests()
	{
		// Story quests and those with refCode 1600 or higher are rebuilt on every call; the i--
		// keeps the loop from skipping the entry that shifts into the removed slot.
		if (!hasQuests)
			return;

		Quest quest;
		for (int i = 0; i < quests.Count; i++)
		{
			quest = quests[i].quest;
			if (quest.type == QuestType.StoryQuest || quest.refCode >= 1600)
			{
				quests.RemoveAt(i);
				i--;
			}
		}
		if (level >= 2 && level < 6 && PChar.Char.IsEligibleForQuest(1600))
		{
			AddStationQuest(1600, 0, 1f, true);
		}

		//sort special quests to appear on top
		StationQuest temp;
		// For each position i, any later special or story quest is swapped into i, which moves
		// them toward the front of the board.
		for (int i = 0; i < (quests.Count - 1); i++)
		{
			for (int j = (i+1); j < quests.Count; j++)
			{
				if (quests[j].quest.type == QuestType.SpecialQuest || quests[j].quest.type == QuestType.StoryQuest)
				{
					temp = quests[i];
					quests[i] = quests[j];
					quests[j] = temp;
				}
			}
		}
	}

	StationQuest AddStationQuest(int refCode, int variation, float difficulty, bool fixedLevel)
	{
		// Uses a rank override of -1, meaning no override.
		return AddStationQuest(refCode, variation, difficulty, fixedLevel, -1);
	}
	StationQuest AddStationQuest(int refCode, int variation, float difficulty, bool fixedLevel, int rankOverride)
	{
		StationQuest sq = new StationQuest();
		// The quest level is picked from this.level - 2 to this.level + 2 with a floor of 1;
		// fixedLevel sends -1 to QuestDB instead.
		int level = genRand.Next(this.level - 2, this.level + 3);
		//prevent lvl 0
		if (level < 1)
		{
			level = 1;
		}
		if (fixedLevel)
		{
			level = -1;
		}
		sq.quest = QuestDB.GetQuestForStation(refCode, level, variation, difficulty, factionIndex, rankOverride, genRand);
		quests.Add(sq);
		return sq;
	}

	void GenerateWeapons(int dificulty)
	{
		TWeapon wp = null;
		// For example, difficulty 20 with militaryLevel 2 gives 31. The floor is 10.
		int lowerBound = 5 + dificulty + this.militaryLevel * 3;
		if (lowerBound < 10)
		{
			lowerBound = 10;
		}
		int upperBound = lowerBound;
		bool valid = false;
		while (valid == false)
		{
			wp = GameData.data.GetRandomWeaponForAI(50f, upperBound, lowerBound, false, false, false, false, false, false, factionIndex);
			valid = true;

			// Each rejected draw (anti-projectile weapons or index 0) lowers upperBound, but not
			// below 10, and raises lowerBound before the next try.
			if (wp.canHitProjectiles || wp.index == 0)
			{
				valid = false;
				if (upperBound > 10)
				{
					upperBound--;
				}
				lowerBound++;
			}
		}

		// Every turret slot gets the same weapon, and the slot count comes from the model.
		int qntWeapons = GetTurretNumber();
		EquipedWeapon eq;
		for (sbyte i = 0; i < qntWeapons; i++)
		{
			eq = new EquipedWeapon();
			eq.weaponIndex = wp.index;
			eq.slotIndex = i;
			weapons.Add(eq);
		}
	}

	public float GetRepairPrice(bool full, SpaceShip spaceShip)
	{
		float repPercOff = 0;
		float finalPrice = 0;
		// Each reputation rank gives a 10% discount.
		repPercOff = PChar.GetRepRank(factionIndex) * 0.10f;
		// Above 90% HP the full remaining damage is always charged. Otherwise a partial repair
		// costs 10% of baseHP. For example, baseHP 1000, currHP 500, rank 2 and repairCost 1 give
		// a full price of 1.5 × 500 × 0.8 = 600 and a partial price of 120.
		if (spaceShip.currHP > spaceShip.baseHP*0.9f)
		{
			full = true;
		}

		if (full)
		{
			finalPrice = 1.5f * (spaceShip.baseHP - spaceShip.currHP) * (1 - repPercOff) * spaceShip.stats.repairCost;
		}
		else
		{
			finalPrice = 1.5f * (spaceShip.baseHP / 10f) * (1 - repPercOff) * spaceShip.stats.repairCost;
		}
		// The price would go negative with a reputation rank above 10 or currHP above baseHP.
		if (finalPrice < 0)
		{
			finalPrice = 0;
		}

		return finalPrice;
	}

	int GetTurretNumber()
	{
		// Falls back to 1 slot when there is no GameManager instance.
		if(GameManager.instance == null)
		{
			return 1;
		}
		int givenFactionIndex = (int)factionIndex;
		int givenModelIndex = (int)modelIndex;
		// Counts the children under "WeaponSlots" in the model selected by factionIndex and
		// modelIndex.
		return GameManager.instance.stationModel[givenFactionIndex].model[givenModelIndex].transform.Find("WeaponSlots").childCount;
	}
}
