/*
 * Holds the saved state of one game and the operations that read and grow it: ship, crew, towed
 * objects, weapons, sectors, stations, quadrants, faction data, deeds, quest triggers and ship
 * loadouts. UpdatesAsync is an endless loop that, under GameData.threadSaveLock, grows each
 * faction's attack power from its stations, adds attack pressure to nearby enemy sectors, launches
 * attacks once pressure passes 100, and advances battles in sectors other than the current one.
 * Faction entries are created lazily by UpdateFactionData, which the faction queries call first,
 * so factionsData has one entry per FactionDB faction. Galaxy building runs CreateFullQuadrant,
 * then GetQuadrant and ValidateSectorPosition, then GetSectorIndex, which creates any sector it
 * cannot find. The weapon pickers scan the first 60 entries of weaponList and widen their filters
 * until they find enough candidates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading;

/// <summary>
/// Fields marked NonSerialized (tmpTowedObjects, lastSector) are left out of the saved data and
/// start as null after a load.
/// </summary>
[System.Serializable] 
public class GameDataInfo 
{

	//Public
	public System.Random baseRand; //Used everywhere where values need to be the same between sessions (not very often)
	public System.Random blueprintRand; //Used to create the bp price. It's a separated Random so values are independent
	/// <summary>
	/// May be null after a load; ScavengersWitRandom rebuilds it on demand.
	/// </summary>
	public System.Random scavengersWitRand; //Used to find the money or items given by the scavengers perk

	public int gameMode; //0 surv, 1 org, 2 storymode
	public int difficulty; //0 easy, 1 nor, 2 hard
	public bool permadeath;
	public ArenaPlayerData arenaData;
	public bool levelUnlocks;
	public bool perkUnlocks;
	public float credits;
	public float playerPosX;
	public float playerPosZ;
	public float playerYrotation;
	public float totalTimePlayed;
	public bool lightsOn;
	public bool fixedSize;

	public Galaxy galaxy;

	public SpaceShipData spaceShipData;
	/// <summary>
	/// Not created by the constructor; NewShipLoadout creates it on first use, and the other
	/// loadout methods treat null as empty.
	/// </summary>
	public List<ShipLoadout> shipLoadouts;

	public PlayerCharacter character;
	public List<BaseCharacter> NPCs;

	public List<CrewMember> crew;
	public List<int> specialCrewUsed; //used to check if a prologue npc was used or not
    public List<TowedObject> towedObjects;
    /// <summary>
    /// Staging list for objects picked for towing; AddTempTowedObject fills it and
    /// CommitTowedObjects copies the ones that fit into towedObjects.
    /// </summary>
    [NonSerialized] public List<TowedObject> tmpTowedObjects;

    public List<TWeapon> weaponList; //(it is separated because afterwards adding new weap is more complicated)
    /// <summary>
    /// Position in this list is a sector's identity for currentSectorIndex, nearestSectorIndex and
    /// Station.sectorIndex, so sectors are only ever appended here.
    /// </summary>
    public List<TSector> sectors;
    public List<Station> stationList;
    public List<Quadrant> quadrants;
    public FactionRelations relations;
    /// <summary>
    /// Indexed by FactionDB faction index; UpdateFactionData pads it so every faction has an entry.
    /// </summary>
    public List<FactionData> factionsData;
    public PlayerDeeds deeds;
    public List<QuestTriggerData> questTrigger;
    [NonSerialized] public TSector lastSector; //when set to null doesn't allow combat to resume (usefull when new sector is loaded)
    
    //Private
	int packageID;

	/// <summary>
	/// Zero means no ID has been issued yet, so the first call returns 100 and each later call
	/// returns one more (100, 101, 102...).
	/// </summary>
	public int NextPackageID()
	{
		if (packageID == 0)
			packageID = 100;
		else
			packageID++;

		return packageID;
	}

	//Settings
	public string GameName = "SaveGameData_01";
	/// <summary>
	/// Set once when the object is constructed, so a loaded save keeps the version it was created
	/// with.
	/// </summary>
	public float savedVersion = GameData.currVersion;
	public float bumpDamage = 0.4f;
	/// <summary>
	/// The constructor sets this to 0 after the field initializer has run, so a new game starts on
	/// sector 0.
	/// </summary>
	public int currentSectorIndex = -1;
	public int nearestSectorIndex = -1;

	/// <summary>
	/// The int overload of UnityEngine.Random.Range excludes its maximum, so the seed falls in
	/// 100001 to 999998.
	/// </summary>
	public int junkTreasureSeed = UnityEngine.Random.Range(100001,999999);

	public int startQuestCode = 1;

	public int zoomLevel = 1;
	public bool fleetControlPanel = true;
	public int fleetDistanceFromBoss = 40;

 
/// <summary>
/// Creates the lists and objects a new game needs at once; crew, factionsData, shipLoadouts, deeds
/// and questTrigger stay null and are created by the methods that use them.
/// </summary>
public GameDataInfo()
{
	baseRand = new System.Random ();
	blueprintRand = new System.Random ();
	scavengersWitRand = new System.Random ();
	spaceShipData = new SpaceShipData();
	spaceShipData.isPlayerCharacter = true;
	character = new PlayerCharacter("Player");
	NPCs = new List<BaseCharacter>();
	weaponList = new List<TWeapon>();
	towedObjects = new List<TowedObject>();
	currentSectorIndex = 0;
	sectors = new List<TSector>();
    stationList = new List<Station>();
    quadrants = new List<Quadrant>();
	galaxy = new Galaxy();
}

/// <summary>
/// Returns the shared scavenger generator, creating a new unseeded one if it is null.
/// </summary>
public System.Random ScavengersWitRandom()
{
    if (scavengersWitRand == null)
    {
        scavengersWitRand = new System.Random();
    }
    return scavengersWitRand;
}

    /// <summary>
    /// Never returns, so the caller must run it on a thread of its own. Each pass holds
    /// GameData.threadSaveLock for all its work and releases it before sleeping.
    /// </summary>
    public void UpdatesAsync()
	{
		System.Random rand = new System.Random ();
		// Starting four seconds back means the five-second attack check below first passes after
		// about one second of play instead of five.
		float lastStationUpdate = GameData.timePlayed - 4f;
		// Number of quick 100 ms passes still to run before falling back to the normal 5 s sleep.
		int threadSpeedUp = 0;
		List<TSector> list1 = new List<TSector>();
		List<TSector> list2 = new List<TSector>();
		int popExtraPower;

		//Increases the update speed when the load screen show for the fist time. 
		//It needs to happen because we need to wait the first Update to load the player 
		//before this thread can work with the player data
		int[] maxResourceByStations = new int[FactionDB.count];
		// Each faction's maxResourceByStation is cached once, indexed by faction, before the loop
		// starts; later changes to FactionDB are not seen by a running loop.
		for (int i=0; i<maxResourceByStations.Length; i++)
		{
			maxResourceByStations [i] = FactionDB.GetFaction (i).maxResourceByStation;
		}
        while (true)
		{
			lock(GameData.threadSaveLock)
			{
				//Update Stations
				for (int i=0; i<stationList.Count; i++)
				{
					if (stationList [i].destroyed == true)
						continue;
					Station stt = stationList [i];
					TSector sec = sectors [stt.sectorIndex];

					// A zero timestamp means the station was never updated in this session. It is
					// stamped now and 30 quick passes (about 3 s) are queued so every station
					// updates on each of those passes.
					if (stt.timeCountOnLastUpdate == 0) {// if it was not set and the game was re-loaded, update the station right away
						stt.timeCountOnLastUpdate = GameData.timePlayed;
						threadSpeedUp = 30;
					}
					//---- This is to update without long load time
					if (threadSpeedUp > 0 || GameData.timePlayed - stt.timeCountOnLastUpdate >= 60f) 
					{
						// AttackPower
						factionsData [stt.factionIndex].attackPower += rand.Next (0, 1 + maxResourceByStations [stt.factionIndex]);
						// Each station update adds a random 0 to maxResourceByStation (inclusive)
						// to its faction's pool, capped at 2500; with a maximum of 20, each update
						// adds between 0 and 20.
						if (factionsData [stt.factionIndex].attackPower > 2500)
							factionsData [stt.factionIndex].attackPower = 2500;

                        // A second pool with the same growth and cap pays for attacks on sectors
                        // of level 50 or more.
                        factionsData [stt.factionIndex].attackPowerHighLevel += rand.Next (0, 1 + maxResourceByStations [stt.factionIndex]);
						if (factionsData [stt.factionIndex].attackPowerHighLevel > 2500)
							factionsData [stt.factionIndex].attackPowerHighLevel = 2500;

						//Attack Pressure
						if (stt.factionIndex > 0) {
							//Attack close sector
							list1.Clear ();
							list2.Clear ();
							// Nearby targets: any other sector within 10 units of the station's
							// sector (by realPosV2), level 10 or more and at most 5 above the
							// station's level, held by a faction whose relation is Low or worse,
							// and not already attacked by this faction. One is chosen at random
							// and gets 10 pressure. Stations of faction 0 skip this step.
							for (int j = 0; j < sectors.Count; j++) {
								if (sec != sectors [j] &&
								    Vector2.Distance (sec.realPosV2, sectors [j].realPosV2) <= 10 &&
								    sectors [j].level >= 10 &&
								    stt.level+5 >= sectors [j].level &&
								    FactionDB.GetRel (stt.factionIndex, sectors [j].factionControl) <= (int)SectorFeature.Low &&
								    !sectors [j].IsBeingAttackedBy (stt.factionIndex))  //checking if it's level 10 to avoid new player massacre
								{
									list1.Add (sectors [j]);
								}
							}
							if (list1.Count > 0) {
								int randIndex1 = rand.Next (0, list1.Count);
								AddPressureToAttackSector (stt.factionIndex, list1 [randIndex1], 10);
							}

							//Attack distant sector
							for (int j = 0; j < sectors.Count; j++) {
								if (sec != sectors [j] &&
								    Vector2.Distance (sec.realPosV2, sectors [j].realPosV2) <= 30 &&
								    sectors [j].level >= 50 &&
								    stt.level >= sectors [j].level &&
								    FactionDB.GetRel (stt.factionIndex, sectors [j].factionControl) <= (int)SectorFeature.Low &&
								    !sectors [j].IsBeingAttackedBy (stt.factionIndex))
								{
									list2.Add (sectors [j]);
								}
							}
							if (list2.Count > 0) {
								int randIndex2 = rand.Next (0, list2.Count);
								AddPressureToAttackSector (stt.factionIndex, list2 [randIndex2], 10);
							}
						}
						// Restarts this station's 60 s interval; outside a quick-pass burst a
						// station updates at most once per 60 s of played time.
						stt.timeCountOnLastUpdate = GameData.timePlayed;
					}
				}

				//Activate Attacks if possible
				if (GameData.timePlayed - lastStationUpdate >= 5 && GameData.data.stationList.Count > 0) {

					// Runs at most once per 5 s of played time. Any pressure entry above 100
					// starts an attack whose cost is 500 + 10 × sector level, e.g. 800 for level
					// 30 from attackPower, or 1100 for level 60 from attackPowerHighLevel.
					int faclevel = 0;
					for (int i=0; i<factionsData.Count; i++) {
						if (factionsData [i].attackPressure != null) {
							for (int j=0; j < factionsData [i].attackPressure.Count; j++) {
								if (factionsData [i].attackPressure [j].intensity > 100) { //attacking intense sectors
									faclevel = factionsData [i].attackPressure [j].sector.level;
									popExtraPower = 500 + faclevel * 10;
									if ((faclevel < 50 && factionsData [i].attackPower >= popExtraPower)
										|| (faclevel >= 50 && factionsData [i].attackPowerHighLevel >= popExtraPower)) {
										factionsData [i].attackPressure [j].sector.AddAttack (i, faclevel, popExtraPower);
										// Resets the pressure to -150 after a launch, so it has to
										// climb back past 100 before that sector can be attacked
										// again.
										factionsData [i].attackPressure [j].intensity = -150;
										if (faclevel < 50)
											factionsData [i].attackPower -= popExtraPower;
										else
											factionsData [i].attackPowerHighLevel -= popExtraPower;
									}
								}
							}
						}
					}
					lastStationUpdate = GameData.timePlayed;
				}
				
				//Stablish Battle timeCount
				bool wasUpdated = false;
				// Battles in the current sector are skipped here. A battle whose UpdateBattle
				// returns true is removed, and the galaxy map is flagged for a redraw.
				for (int i=0; i<GameData.data.sectors.Count; i++) {
					TSector sect = GameData.data.sectors [i];
					if (sect.attackers != null && sect != GameData.data.GetCurrentSector())
					{
						for (int j = 0; j < sect.attackers.Count; j++)
						{
							if (sect.attackers [j].UpdateBattle () == true) {
								sect.attackers.RemoveAt (j);
								wasUpdated = true;
							}
						}	
					}
				}
				
				if (wasUpdated)
					GalaxyMap.refreshMapTiles = true;
			}

			// Burst passes sleep 100 ms and use up one count each; otherwise the loop waits 5 s.
			if (threadSpeedUp > 0)
            {
				System.Threading.Thread.Sleep (100);
				threadSpeedUp -= 1;
			}else
				System.Threading.Thread.Sleep (5000);// This limits the thread to run once every 5 seconds
		}
	}

    /// <summary>
    /// Uses posV2 (realPosV2 is used by the attack logic). If no other sector is closer than 9999
    /// units, the result stays at index 0.
    /// </summary>
    public void FindNearestSector()
    {
        TSector currSect = GetCurrentSector();

        int idAux = 0;
        float minDist = 9999;

        float dist;
        for (int i = 0; i < sectors.Count; i++)
        {
            dist = Vector2.Distance(sectors[i].posV2, currSect.posV2);
            if (sectors[i] != currSect && dist < minDist)
            {
                minDist = dist;
                idAux = i;
            }
        }

        nearestSectorIndex = idAux;
    }
    
	//The higher the value, more influence the faction has (Max 1, min 0)
	public float[] GetFactionStrengthByQuadrant(Vector2 coords)
	{
		// One value per faction index, each between 0 and 1.
		float[] values = new float[FactionDB.count]; 
		UpdateFactionData ();
		int populationRange = galaxy.GetPopulationReach (fixedSize);
		float distValue = 0;

		for (int i=0; i<FactionDB.count; i++)
		{
			distValue = Vector2.Distance (coords, factionsData [i].mainQuadrant.AsVector2);

			// Lerp clamps its factor, so strength falls from 1 at the faction's main quadrant to
			// 0.02 at populationRange and stays 0.02 out to 1.75 × range. With range 10: distance
			// 5 gives 0.51, distance 15 gives 0.02, and distance 18 gives 0.
			values [i] = Mathf.Lerp (1, 0.02f, distValue / populationRange);
			if (distValue > populationRange * 1.75f)
			{
				values [i] = 0;
			}
		}

		return values;
	}

	/// <summary>
	/// Sorts crew in place by ascending id by swapping pairs, which takes O(n²) comparisons; crew
	/// must not be null.
	/// </summary>
	public void SortCrew()
	{
		CrewMember aux = null;

		for (int i = 0; i < crew.Count - 1; i++) {
			for (int j = i + 1; j < crew.Count; j++)
			{
				if (crew [i].id > crew [j].id) {			
					aux = crew [i];
					crew [i] = crew [j];
					crew [j] = aux;
				}
			}
		}
	}

	/// <summary>
	/// Marks every sector held by a faction at Ally reputation or better as discovered and spotted;
	/// it never clears those flags.
	/// </summary>
	public void UpdateAlliedSectors()
	{
		for (int i=0; i<sectors.Count; i++)
		{
			if (PChar.GetRep (sectors [i].factionControl) >= (int)SectorFeature.Ally)
			{
				sectors [i].discovered = true;
				sectors [i].spotted = true;
			}
		}
	}

    /// <summary>
    /// Adds entries only at the end, one for each faction index the list does not reach yet, and
    /// leaves existing entries alone. For example, a save with 3 entries and a FactionDB of 5 gains
    /// entries 3 and 4, each given a main quadrant not already used by an earlier entry.
    /// </summary>
    public void UpdateFactionData()
	{
		if (factionsData == null)
			factionsData = new List<FactionData> ();

		if (galaxy == null)
			galaxy = new Galaxy ();
		
		// A zero size becomes 10 so that SetMainQuadrantForFaction does not reject the galaxy.
		if (galaxy.size == 0)
			galaxy.size = 10;
	
			
		FactionData facData = null;

		for (int i = 0; i < FactionDB.count; i++) {
			if (i == factionsData.Count) {
				Faction fac = FactionDB.GetFaction (i);
				facData = new FactionData ();
				Vector2 quad =  SetMainQuadrantForFaction (i);
				facData.mainQuadrant.x = (int)quad.x;
				facData.mainQuadrant.y = (int)quad.y;
				factionsData.Add (facData);
			}
		}
	}
	
	/// <summary>
	/// Does not call UpdateFactionData, so factionIndex must already have an entry in factionsData.
	/// </summary>
	public void AddPressureToAttackSector(int factionIndex, TSector sector, int intens)
	{
		if (factionsData == null) {
			Debug.Log ("Can't update Attack Pressure because FactionsData is not set");
			return;
		}
		factionsData [factionIndex].AddAttackPressure (sector, intens, factionIndex);
	}
	
	public Vector2 GetMainFactionQuadrant (int factionIndex)
	{
		UpdateFactionData ();
		return factionsData [factionIndex].mainQuadrant.AsVector2;
	}

	/// <summary>
	/// Returns false when the faction has no main sector yet.
	/// </summary>
	public bool IsThisTheMainSector(int factionIndex, int x, int y)
	{
		UpdateFactionData ();
		if (factionsData [factionIndex].mainSector == null)
			return false;
		return factionsData [factionIndex].mainSector.x == x && factionsData [factionIndex].mainSector.y == y;
	}
	
	/// <summary>
	/// Sets the main sector only once; a second call logs an error and keeps the first value.
	/// </summary>
	public void SetMainSectorForFaction(int factionIndex, int x, int y)
	{
		UpdateFactionData ();
		if (factionsData [factionIndex].mainSector == null) {
			factionsData [factionIndex].mainSector = new Coordenates (0,0);
			factionsData [factionIndex].mainSector.x = x;
			factionsData [factionIndex].mainSector.y = y;
		} else {
			Debug.Log ("ERROR: Faction " + factionIndex + " already has main Sector");
		}
	}

	/// <summary>
	/// Faction 0 gets the population center. Every other faction picks a random quadrant within
	/// ±popRange of the center and retries until the shape check is nonzero and no faction already
	/// owns that quadrant. For example, a reach of 14 gives 7, which is capped to 5, so offsets run
	/// from -5 to 5.
	/// </summary>
	Vector2 SetMainQuadrantForFaction(int factionIndex)
	{
        if (galaxy.size < 2)
        {
            Debug.Log("ERROR: Galaxy too small (< 2)");
            return Vector2.zero;
        }
        
		//Central faction main quadrant is the population center. 
		//Other faction main quadrant is generated anywhere that is a certain distance from the population center
		if (factionIndex == 0)
			return new Vector2 (galaxy.popCenterX, galaxy.popCenterY);
		
		int popRange = galaxy.GetPopulationReach (fixedSize) / 2;
		if (popRange > 5)
			popRange = 5; 
		
		Vector2 randMainRadiusQuadrant = new Vector2 (UnityEngine.Random.Range (-popRange, popRange+ 1) + galaxy.popCenterX, 
		                                             UnityEngine.Random.Range (-popRange, popRange+ 1) + galaxy.popCenterY);
		
		while (IsQuadrantInsideGalaxyShape ((int)randMainRadiusQuadrant.x, (int)randMainRadiusQuadrant.y) == 0 ||
		       IsQuadrantTheMainOfAFaction (randMainRadiusQuadrant))
		{
			randMainRadiusQuadrant.x = UnityEngine.Random.Range (-popRange, popRange+ 1) + galaxy.popCenterX;
			randMainRadiusQuadrant.y = UnityEngine.Random.Range (-popRange, popRange+ 1) + galaxy.popCenterY;
		}
		
		return randMainRadiusQuadrant;
	}
	
	bool IsQuadrantTheMainOfAFaction(Vector2 quad)
	{
		if (factionsData == null)
			return false;
		for (int i=0; i< factionsData.Count; i++) {
			if (factionsData [i].mainQuadrant.AsVector2 == quad)
				return true; 
		}
		
		return false;
	}


	/// <summary>
	/// In non-fixed mode this returns a random value from 0.4 to 1, which is never 0. Otherwise it
	/// measures distance from the origin, not from the population center. With size 10: distance 2
	/// gives 1, distance 5 gives 0.55, and distance 11 gives 0. Shapes other than 0 always return
	/// 0.
	/// </summary>
	public float IsQuadrantInsideGalaxyShape(int quadX, int quadY)
	{
		if (fixedSize == false)
			return UnityEngine.Random.Range (0.4f,1);
		
		int size = galaxy.size;
		float dist = Vector2.Distance (new Vector2 (quadX, quadY), Vector2.zero);
		float value;
		if (dist/size < 0.25f)
			value = 1;
		else
			value = Mathf.Lerp (1, 0.1f, dist/size);
		
		if ((int)galaxy.shape == 0)
		{		
			if (dist > size)
				return 0;
			
			return value;
		}
		return 0;
	}

	/// <summary>
	/// The new id is the last entry's id + 1, or 0 for an empty list, and it is returned. Because
	/// the last entry is used and not the maximum, deleting the last loadout lets its id be issued
	/// again.
	/// </summary>
	public int NewShipLoadout(CargoItem ci)
	{
		if (shipLoadouts == null)
			shipLoadouts = new List<ShipLoadout>();

		int index = 0;
		if (shipLoadouts.Count > 0) {
			index = shipLoadouts [shipLoadouts.Count - 1].id + 1;
		}

		ShipLoadout shipLdt;
		if(ci != null)
			shipLdt = new ShipLoadout (ci, index);
		else
			shipLdt = new ShipLoadout (index);

		shipLoadouts.Add (shipLdt);

		return index;
	}

	/// <summary>
	/// Refreshes the loadout with UpdateShipInfo before handing back its data; returns null if the
	/// list is missing or the id is not found.
	/// </summary>
	public SpaceShipData GetShipLoadout(int loadoutID)
	{
		if (shipLoadouts == null) 
			return null;

		for (int i = 0; i < shipLoadouts.Count; i++) {
			if (shipLoadouts [i].id == loadoutID)
			{
                shipLoadouts[i].UpdateShipInfo();
				return shipLoadouts [i].data;
			}
		}
		return null;
	}

	//Return true if Ok
	public bool SetShipLoadout(SpaceShipData shipData, int loadoutID)
	{
		if (shipLoadouts == null) 
			return false;
			
		for (int i = 0; i < shipLoadouts.Count; i++) {
			if (shipLoadouts [i].id == loadoutID)
			{
				// Stores the given reference as the loadout's data; it is not copied here.
				shipLoadouts [i].data = shipData;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Refreshes every entry with this id; an unknown id does nothing.
	/// </summary>
	public void UpdateShipLoadout(int loadoutID)
	{
		if (shipLoadouts == null) 
			return;
			
		for (int i = 0; i < shipLoadouts.Count; i++) {
			if (shipLoadouts [i].id == loadoutID)
			{
				shipLoadouts [i].UpdateShipInfo();
			}
		}
	}

	//Return true if Ok
	public bool DeleteShipLoadout(int loadoutID)
	{
		if (shipLoadouts == null)
			return false;

		for (int i = 0; i < shipLoadouts.Count; i++)
		{
			if (shipLoadouts[i].id == loadoutID)
			{ 
				shipLoadouts.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	public void AddTempTowedObject(TowedObject towObj)
	{
		if (tmpTowedObjects == null)
			tmpTowedObjects = new List<TowedObject>();

		tmpTowedObjects.Add (towObj);
	}

	public bool ExistTempTowedObject(DriftingObject driftingObject)
	{
		if (tmpTowedObjects == null)
			return false;

		for (int i = 0; i < tmpTowedObjects.Count; i++)
		{
			if (tmpTowedObjects[i].driftingObject == driftingObject)
				return true;
		}
		return false;
	}

	public void RemoveTempTowedObject(TowedObject towObj)
	{
		if (tmpTowedObjects == null)
			return;

		tmpTowedObjects.Remove (towObj);
	}

	/// <summary>
	/// Fills space greedily in list order: an object that does not fit is skipped, but a smaller
	/// one after it can still fit. With capacity 10 and sizes 6, 5, 3, the 6 and the 3 are
	/// committed. Each committed object's drifting object is removed from the scene.
	/// tmpTowedObjects is not cleared here.
	/// </summary>
	public void CommitTowedObjects(float towageCapacity)
	{
		if (tmpTowedObjects == null)
			return;

		if (towedObjects == null)
			towedObjects = new List<TowedObject>();

		float availableTowageSpace = towageCapacity;
		for (int i = 0; i < tmpTowedObjects.Count; i++)
		{
			if (availableTowageSpace >= tmpTowedObjects [i].spaceOccupied) {
				towedObjects.Add (tmpTowedObjects [i]);
				GameManager.instance.RemoveDriftingObject (tmpTowedObjects [i].driftingObject);
				availableTowageSpace -= tmpTowedObjects [i].spaceOccupied;
			}
		}
	}

	/// <summary>
	/// Moves every item whose stockStationID is not -1 into listTo as a clone, and leaves the
	/// others in listFrom.
	/// </summary>
	public void TransferStationAndBankItems(List<CargoItem> listFrom, List<CargoItem> listTo)
	{
		if (listFrom == listTo) {
			Debug.Log ("ERROR: ListFrom == ListTo.");
			return;
		}

		int i = 0;
		int maxPasses = 0;
		//pass through the whole listFrom and move the stockStation items, 
		while (i < listFrom.Count && maxPasses < 3000) 
		{
			// After a removal, i stays where it is, because the next item has shifted into
			// position i.
			if (listFrom [i].stockStationID != -1)
			{
				listTo.Add (listFrom [i].Clone()); 
				listFrom.RemoveAt (i);
			}
			else {
				i++;
			}
			// Every visit counts as a pass whether or not it moves an item, so a listFrom of more
			// than 3000 entries stops partway and shows the error.
			maxPasses++;
		}
		if (maxPasses >= 3000)
		{
			Debug.Log ("ERROR, over 3000 passes");
			SideInfo.AddMsg (ColorSys.infoNeg+"ERROR: To many unique items in the bank or station (3000+).</color>");
		}

	}

	/// <summary>
	/// Asteroid hits in an AsteroidRush sector deal 0.5; any other hit uses bumpDamage (0.4 by
	/// default).
	/// </summary>
	public float GetCollisionDamage(bool againstAsteroid)
	{
		if(againstAsteroid && GetCurrentSector().type == SectorType.AsteroidRush)
			return 0.50f;
		
		return bumpDamage;
	}

	public void AddQuestTrigger(int refCode, int delay)
	{
		if (questTrigger == null)
			questTrigger = new List<QuestTriggerData>();

		// Stores an absolute trigger time: the current played time plus the delay.
		questTrigger.Add (new QuestTriggerData (refCode, delay + GameData.timePlayed));
	}

	public void VerifyQuestTriggers()
	{
		if(questTrigger != null)
		{
			for (int i=0; i<questTrigger.Count; i++)
			{
				if (questTrigger [i].VerifyQuestTrigger ())
				{//Verifies if its time to trigger and remove it form list if it is
					questTrigger.RemoveAt (i);
					// Steps back after a removal so the entry that shifted into this index is
					// checked too.
					i--;
				}
			}
		}
	}


    /// <summary>
    /// The returned index is what EquipedWeapon.weaponIndex and the space checks use to look the
    /// weapon up.
    /// </summary>
    public int AddWeaponData(TWeapon weapon)
    {
        weaponList.Add(weapon);
        return weaponList.Count - 1;
    }
	
	public void AddDeed(string deedName)
	{
		if (deeds == null)
			deeds = new PlayerDeeds ();
		
		deeds.Add (deedName);
	}
	
	/// <summary>
	/// Adds the deed once per repetition; zero or a negative count adds nothing.
	/// </summary>
	public void AddDeed(string deedName, int times)
	{
		if (deeds == null)
			deeds = new PlayerDeeds ();

		for (int i = 0; i < times; i++) {	
			deeds.Add (deedName);
		}
	}
	
	public void SetDeed(string deedName, int value)
	{
		if (deeds == null)
			deeds = new PlayerDeeds ();

		deeds.Set (deedName, value);
	}
	
	public void SubDeed(string deedName)
	{
		if (deeds == null)
			deeds = new PlayerDeeds ();
		
		deeds.Sub (deedName);
	}

	public void RemoveDeed(string deedName)
	{
		if (deeds == null)
			deeds = new PlayerDeeds ();
		
		deeds.Remove (deedName);
	}
	
	/// <summary>
	/// Returns 0 when the deed has never been recorded.
	/// </summary>
	public int GetDeedCount(string deedName)
	{
		if (deeds == null)
			deeds = new PlayerDeeds ();
	
		TDeed tD = deeds.Get(deedName);

		if (tD == null)
			return 0;
		
		return tD.count;
	}	

	/// <summary>
	/// Reads weaponList[0] to [59], so the list needs at least 60 entries. A weapon qualifies by
	/// drop level, space, type, level range and faction (0 or below means any faction). Each
	/// faction weapon is added factionExtraChance more times, which raises its odds in the final
	/// random pick.
	/// </summary>
	public TWeapon GetRandomWeapon(float maxSpace, int minPower, int maxPower, WeaponType ignoreType, 
	                               DropLevel maxDropLevel, int faction, int factionExtraChance, System.Random rand)
	{
		// Equal bounds are widened by one downward, e.g. 5 to 5 becomes 4 to 5.
		if (minPower == maxPower)
			minPower = maxPower -1;
		if (maxSpace < 1)
			maxSpace = 1;
		
		int safetyPass = 0;
		List <TWeapon> tempWeaponList = new List<TWeapon> ();
		while (tempWeaponList.Count < 10 && safetyPass < 20)
		{	
			for (int i = 0; i < 60; i++) //Wont check mod lasers (The ones after)
			{ 
                TWeapon wp = weaponList[i];
				if (wp.dropLevel <= maxDropLevel && 
				    wp.space <= maxSpace &&
				    wp.type != ignoreType &&
				    wp.itemLevel >= minPower &&
				    wp.itemLevel <= maxPower)
				{
					if (wp.repReq.factionIndex <= 0 || wp.repReq.factionIndex == faction)
					{
						tempWeaponList.Add (wp);
						
						if (factionExtraChance > 0 && wp.repReq.factionIndex > 0)
						{
							for (int j = 0; j < factionExtraChance; j++)
							{
								tempWeaponList.Add (wp);
							}
						}
					}
				}
			}
			// With fewer than 10 candidates the list is cleared and the limits widened: level
			// floor −2, ceiling +1 + 3 × drop level (+7 at drop level 2), and space +1. This
			// repeats for up to 20 passes, so ending the last pass with under 10 candidates leaves
			// the list empty and weaponList[0] is returned.
			if (tempWeaponList.Count < 10)
			{
				minPower -= 2;
				maxPower += 1 + (int)maxDropLevel*3;
				maxSpace += 1;
				tempWeaponList.Clear ();
			}
			safetyPass++;
		}
		if (tempWeaponList.Count == 0)
		{
			//Shouldn't happend 
			Debug.Log ("ERROR finding weapon, power: " + minPower + " to " + maxPower + 
                ", space: " + maxSpace + ". Returning Light Laser. Drop level " + maxDropLevel + 
                ", faction: "+faction+", extra chance: "+factionExtraChance +", ignoreType: "+ignoreType);
			return weaponList[0];
		}

		return tempWeaponList [rand.Next (0, tempWeaponList.Count)];
	}

	//Returns a repair weapon close to the power range
	public TWeapon GetRandomRepairWeapon(int powerRange)
	{
		
		int powerS = powerRange - 5;
		int powerP = powerRange + 10;
		int safetyPass = 0;
		List <TWeapon> tempWeaponList = new List<TWeapon> ();
		while (tempWeaponList.Count < 1 && safetyPass < 10){
			for (int i = 0; i < 60; i++) { 
				if (weaponList[i].damageType == DamageType.Repair
				    && weaponList[i].itemLevel >= powerS
				    && weaponList[i].itemLevel <= powerP)
				{
					tempWeaponList.Add (weaponList [i]);
				}
			}
			if (tempWeaponList.Count == 0)
			{
				powerS -= 5;
				powerP += 5;
			}
			safetyPass++;
		}

		if (tempWeaponList.Count == 0)
			return weaponList[21];
		
		return tempWeaponList [UnityEngine.Random.Range (0, tempWeaponList.Count)];
	}

	/// <summary>
	/// Space under 0.5 returns weaponList[5] at once. Otherwise only weapons that can hit
	/// projectiles qualify, searched within ±5 levels and widened by 5 per empty pass for up to 10
	/// passes, with the same fallback.
	/// </summary>
	public TWeapon GetRandomPDWeapon(float maxSpace, int powerRange, int faction)
	{

		if (maxSpace < 0.5f) 
			return weaponList [5];
		
		int powerS = powerRange - 5;
		int powerP = powerRange + 5;
		int safetyPass = 0;
		List <TWeapon> tempWeaponList = new List<TWeapon> ();
		while (tempWeaponList.Count < 1 && safetyPass < 10){
			for (int i = 0; i < 60; i++) { 
				TWeapon wp = weaponList[i];
				if (wp.space <= maxSpace
					&& wp.canHitProjectiles == true
				    && wp.itemLevel >= powerS
				    && wp.itemLevel <= powerP)
				{
					if (wp.repReq.factionIndex <= 0 || wp.repReq.factionIndex == faction)
						tempWeaponList.Add (wp);
				}
			}
			if (tempWeaponList.Count == 0)
			{
				powerS -= 5;
				powerP += 5;
			}
			safetyPass++;
		}

		if (tempWeaponList.Count == 0)
			return weaponList[5];
		
		return tempWeaponList [UnityEngine.Random.Range (0, tempWeaponList.Count)];
	}

	/// <summary>
	/// Makes a single pass with no widening and returns weaponList[0] if nothing qualifies.
	/// </summary>
	public TWeapon GetRandomWeaponForAI(float maxSpace, int minP, int maxP, 
		bool allowMining, bool allowIon, bool allowMine, bool allowRepair, bool allowAmmo, bool allowTorpedo, int faction)
	{
		if (maxSpace < 1)
			maxSpace = 1; 
		
		if (minP < 0)
			minP = 0;
		
		if (maxP < 2)
			maxP = 2; 
		
		// A maximum below the minimum is moved to minimum + 1; with minP 10 and maxP 5, maxP
		// becomes 11.
		if (maxP < minP)
			maxP = minP + 1;

		List <TWeapon> tempWeaponList = new List<TWeapon> ();
		TWeapon wp;
		bool goThrough = true;
		for (int i = 0; i < 60; i++) 
		{
			wp = weaponList[i];
			if (wp.space <= maxSpace
			    && wp.itemLevel >= minP
			    && wp.itemLevel <= maxP) 
			{
				if (wp.repReq.factionIndex <= 0 || wp.repReq.factionIndex == faction) 
				{
					// Checks run in order and the last one that matches decides, so a torpedo that
					// uses ammo is kept only if allowTorpedo is set, whatever allowAmmo says.
					goThrough = true;
					if (wp.damageType == DamageType.ShieldsOnly)
						goThrough = allowIon;
					if (wp.damageType == DamageType.Repair)
						goThrough = allowRepair;
					if (wp.type == WeaponType.MiningLaser)
						goThrough = allowMining;
					if (wp.ammo.qnt > 0)
						goThrough = allowAmmo;
					if (wp.type == WeaponType.Mine)
						goThrough = allowMine;
					if (wp.type == WeaponType.Torpedo)
						goThrough = allowTorpedo;
					if (goThrough)
						tempWeaponList.Add (wp);
				
				}
			 }
		}

		if (tempWeaponList.Count < 1)
			return weaponList [0];
		
		return tempWeaponList [UnityEngine.Random.Range (0, tempWeaponList.Count)];
	}

	/// <summary>
	/// A fixed-slot weapon (slot 0) moves to slot 1 when slot 0 has no free space. Any index of 0
	/// or more is equipped and returns true.
	/// </summary>
	public bool EquipWeapon(int weaponIndex, sbyte slotIndex, KeyCode key, int rarity)
	{
		if (weaponIndex < 0)
			return false;

        //If youre installing a fixed weapon and spacehip has no space, change to rear
        if (slotIndex == 0 && spaceShipData.GetFreeSpaceOnWeaponsOnSlot(slotIndex) <= 0)
        {
            slotIndex = 1;
        }

        EquipedWeapon eq = new EquipedWeapon();
        eq.weaponIndex = weaponIndex;
        eq.slotIndex = slotIndex;
        eq.key = key;
        eq.rarity = rarity;
        spaceShipData.weapons.Add(eq);
        
		return true;
	}
	
	//Calculates the weapons space available. (can be negative)
	public float CheckWeaponSpace()
	{
		float value = spaceShipData.weaponSpace;
		
		foreach (EquipedWeapon eW in spaceShipData.weapons)
		{
			value -= weaponList [eW.weaponIndex].space;
		}
		return value;
	}
	
	//Calculates the weapons space occupied.
	public float CheckWeaponSpaceOcupied()
	{
		float value = 0;
		
		foreach (EquipedWeapon eW in spaceShipData.weapons)
		{
			value += weaponList [eW.weaponIndex].space;
		}

		return value;
	}
	
	/// <summary>
	/// Equipment with the same id and rarity is stacked by raising qnt, and the new entry, with its
	/// key, is discarded.
	/// </summary>
	public bool InstallEquipment(Equipment equipment, int rarity, KeyCode key)
	{
		if (equipment == null)
		{
			return false;
		}
		
		InstalledEquipment iE = new InstalledEquipment ();
		iE.equipmentID = equipment.id;
		iE.rarity = rarity;
		iE.buttonCode = key;
		iE.qnt = 1;

        //if already exists an equipment of same
        int eIndex = spaceShipData.FindInstalledEquipment(equipment.id, rarity); 
        if (eIndex >= 0)
        {
            spaceShipData.equipments[eIndex].qnt += 1;
        }
        else
        {
            spaceShipData.equipments.Add(iE);
        }
        
		return true;
	}
	
	//Calculates the equip space available. (can be negative)
	public float CheckEquipmentSpace(InstalledEquipment ignoreIE, ShipModelData modelData, bool installingDrone)
	{
      
		float value = spaceShipData.equipmentSpace;
		
		float dronesOccupedySpace = 0;
		float hangarDroneSpace = modelData.hangarDroneSpace;
		foreach (InstalledEquipment eH in spaceShipData.equipments)
		{
			Equipment eE = EquipmentDB.GetEquipment( eH.equipmentID);
            if (ignoreIE == null || eH != ignoreIE)  
			    value -= eH.qnt * eE.space; // ignore  IE (for instance, if you click on it, it wont count it self)
			
			if (eE.IsDrone == true) // counts the drones space occupied, but it wont add to the occupied space if any hidden space is vailable
				dronesOccupedySpace += eH.qnt * eE.space;
		}
		
		
		if (hangarDroneSpace > 0) // It is a ship with the drone ability
		{
			// occupiedDroneHangarSpace holds the part of the hangar drones do not fill (hangar
			// minus drone space, floored at 0), and freeDroneHangarSpace the part they do fill.
			// Adding the latter refunds drone space up to the hangar size. With hangar 4 and
			// drones 3: 3 is refunded, and installing another drone adds the remaining 1. With
			// drones 6 the refund is 4.
			float occupiedDroneHangarSpace = hangarDroneSpace - dronesOccupedySpace;
			if (occupiedDroneHangarSpace < 0) // Occupied space can't be higher than drone space (fixes drone only ships, such as LC-03
				occupiedDroneHangarSpace = 0;
			
			float freeDroneHangarSpace = hangarDroneSpace - occupiedDroneHangarSpace; // this is how much of the drone space is empty
			
			value += freeDroneHangarSpace; // adds the empty space, it doesn't add space that is allready occupied
			
			if (installingDrone == true) // used when installing a drone, the drone space can be counted if not occupied
				value += occupiedDroneHangarSpace;
		}
		
		return value;
	}

	/// <summary>
	/// Formats as name (x,y), a localized label, then the sector's background quadrant in
	/// parentheses.
	/// </summary>
	public string GetSectorString(int index)
	{
		return sectors [index].name + " (" + sectors [index].x + "," + sectors [index].y + ") - " + 
            Lang.Get(5, 97) + " (" + sectors[index].bg.quadrant.x + ", " + sectors[index].bg.quadrant.y + 
			")";
	}

	public string GetCurrentSectorString()
	{
		return GetSectorString (currentSectorIndex);
	}
	
	//Returns current sector
	public TSector GetCurrentSector()
	{
		if (sectors.Count > 0)
			return sectors [currentSectorIndex];
		
		return null;
    }

    //Obs: No faction is 0, faction null = -1
	public int GetSectorIndex(int cX, int cY, int desiredFactionControl)
	{
       
		// Scans every sector, so if two share the coordinates, the later one's index is returned.
		int indexAux = -1;
		foreach (TSector sect in sectors)
		{
			if (sect.x == cX && sect.y == cY)
				indexAux = sectors.IndexOf(sect);
		}
		
		if (indexAux < 0)
        { //Level grows with the distance to 25, 14
			// A missing sector is created with a level based on its distance from (25,14), capped
			// at 50: a random value from 0.9 × d to 1.5 × d + 1, truncated and clamped to 2 to 55.
			// At (35,14), d is 10 and the level falls between 9 and 16.
			int distance = (int)Vector2.Distance (new Vector2(25,14), new Vector2(cX, cY));
			if (distance > 50)
				distance = 50;

            float minLevelCoef = 0.9f;
            float maxLevelCoef = 1.5f;
            int level = (int)UnityEngine.Random.Range(distance * minLevelCoef, distance * maxLevelCoef + 1f);
            level = UnityEngine.Mathf.Clamp(level, 2, 55);
			
			TSector newSect = new TSector (2, cX, cY, level, desiredFactionControl);
			sectors.Add (newSect);
			return sectors.IndexOf( newSect );
		}
		
		return indexAux;
	}
	
	/// <summary>
	/// Unlike GetSectorIndex, this never creates a sector; it returns the first match or null.
	/// </summary>
	public TSector GetExistingSector(int cX, int cY)
	{
		foreach (TSector sect in sectors)
		{
			if (sect.x == cX && sect.y == cY)
				return sect;
		}
		return null;
	}

	//Can return null
	public TSector GetSectorForQuest( int refCode)
	{
		TSector currSector = GetCurrentSector ();
	
		// Looks for undiscovered, uncontrolled sectors with population 1 or less, size 3 or more
		// and Normal or ShipGraveyard type. Each of up to 50 rounds lowers the minimum distance
		// and level by 1 and raises the maximum distance by 2 and the maximum level by 1, so after
		// 10 rounds the distance runs 15 to 55. The first match in list order is returned, not a
		// random one.
		if (refCode == 1)
		{// Unpopulated and uncontrolled, 25 to 35 sectors away
			float distance;
		
			float minDist = 25;
			float maxDist = 35;
			float minLevelDistance = 25;
			float maxLevelDistance = 35;
			
			for (int j = 0; j < 50; j++) {
				for (int i = 0; i < sectors.Count; i++) {
					if (sectors [i].factionControl == -1 && sectors [i].population <= 1 && sectors [i].size >= 3 && sectors [i].discovered == false) // avoids sectors with big population
					{
						if(sectors [i].type == SectorType.Normal || sectors[i].type == SectorType.ShipGraveyard) // only normal ones - no ast rush or nebula for example
						if (sectors [i].level >= minLevelDistance && sectors [i].level <= maxLevelDistance && sectors [i] != currSector) 
						{
							distance = Vector2.Distance (currSector.posV2, sectors [i].posV2);

							if (distance >= minDist && distance<= maxDist)
								return sectors [i];
						}
					}
				}	
				minDist --;
				maxDist += 2;
				minLevelDistance --;
				maxLevelDistance ++;
			}
			Debug.LogError("Failed to get an unpopulated and uncontrolled sector.");
		}
		else if (refCode == 2) {//Closest sector with ancient ruins
			// Picks the nearest sector other than the current one, of Normal or ShipGraveyard
			// type, that has an AncientRuin among its general POIs.
			TSector selSector = null;
			float minDist = 9999;
			for (int i = 0; i < sectors.Count; i++){
				if (sectors [i] != currSector)
				{
					if(sectors[i].type == SectorType.Normal || sectors[i].type == SectorType.ShipGraveyard)
					{
						if(sectors[i].generalPOI != null)
						{ 
							if(sectors[i].generalPOI.Find(poi => poi is AncientRuin) != null)
							{
								float distance = Vector2.Distance(currSector.posV2, sectors[i].posV2);
								if(distance < minDist)
								{
									minDist = distance;
									selSector = sectors[i];
								}
							}
						}
					}
				}
			}
			if(selSector != null)
				return selSector;
			else
				Debug.LogError("Failed to get unpop and uncontrolled sector with an ancient ruin.");
		}
		
		// Reached by any other refCode, or when the searches above fail: a sector of any faction,
		// within one level of the current one, about 10 units away.
		return GetRandomSector(-1, 0, 10, false, currSector, -1, new System.Random()); // this is here in case it cant find an uncontrolled and unpopulated sector
	}

	//Faction = -1 for any faction, levelPlus = -1 for any level, distance = -1 for any distance (up to 50), 
    // distace -2 for the closest. SectorType = -1 for all
	public TSector GetRandomSector(int faction, int levelPlus, int distance, 
                                    bool allowCurrentSector, TSector currSector, int sectorType, System.Random rand)
	{
		List<TSector> validSectors = new List<TSector>();
	
		int minNumSecQtt = 10; // How many sectors it needs to find when looking for them
		Vector2 currSecPos = new Vector2 (currSector.x, currSector.y);
		int safetyNet = 0;
		int minLevel = currSector.level + levelPlus - 1;
        int maxLevel = currSector.level + levelPlus + 1;
        if(levelPlus == -1)
        {
            minLevel = 1;
            maxLevel = 100;
        }
		float minDist = distance - 0.5f;
		float maxDist = distance + 1;
        
        bool jgVerify = false; 
        // For -1, the first round accepts only sectors with a jump gate to the current one. If
        // that round fails, the jump-gate filter is dropped and the distance window restarts at 1
        // to 5.
        if( distance == -1)
        {
             jgVerify = true;
             minDist = 1;
             maxDist = 100;    
             minNumSecQtt = 1;       
        }

        bool closestSectVerify = false;
        // For -2, sectors within 1 to 25 are gathered and the nearest by posV2 is returned.
        if (distance == -2)
        {
            closestSectVerify = true;
            minDist = 1;
            maxDist = 25;
            minNumSecQtt = 1;
        }

        if (faction == 5)
        {
            minNumSecQtt = 1;
            minDist = 1;
            maxDist = 200;        
        }

        if(faction == 6)
            minNumSecQtt = 1;
        
		while(validSectors.Count < minNumSecQtt && safetyNet < 100)
		{
			validSectors.Clear();
			for (int i= 0; i < sectors.Count; i++)
			{
				bool jgCond = false;
				if(jgVerify) //if there is a jumpGate;
					jgCond = sectors[i].GetJumpGateConnection(currSector);
				
				if( !jgVerify || jgCond)
				{
                    if (sectorType == -1 || (int)sectors[i].type == sectorType) {
                        if (sectors[i].factionControl == faction || faction == -1) {
                            if (sectors[i] != currSector || allowCurrentSector == true)// current sector
                            {
                                if (sectors[i].level >= minLevel && sectors[i].level <= maxLevel) // level
                                {
                                    float sectDist = Vector2.Distance(currSecPos, new Vector2(sectors[i].x, sectors[i].y));
                                    if (sectDist >= minDist && sectDist <= maxDist) // distance
                                        validSectors.Add(sectors[i]);
                                }
                            }
                        }
                    }
				}
			}
			// Each failed round lowers the minimum distance by 0.4 and raises the maximum by 1;
			// after round 30 the level window also widens by 1 each way. With distance 10 the
			// window 9.5–11 becomes 7.5–16 after five failures. The loop stops after 100 rounds
			// and keeps whatever the last round found, even if short of the target.
			if (validSectors.Count < minNumSecQtt)
			{
				minDist -= 0.4f;
				maxDist += 1;
				if (safetyNet > 30) {
					minLevel -= 1;
					maxLevel += 1;
				}
				safetyNet++;
				if (jgVerify == true) {
					jgVerify = false;
					minDist = 1f;
					maxDist = 5f;
				}
			}
		}
		if (safetyNet >= 100)
		{
			Debug.Log ("ERROR Finding sector for quest. Faction: "+faction+", distance: "+distance);
		}
		
		// If nothing was found for a specific faction, it falls back to the sector of one of that
		// faction's stations.
		if (validSectors.Count == 0 && faction >= 0) //if faction active in sector
		{
            Station station = StationSystem.GetRandomStation(faction, -1, 0, 200, 0, null, false, 1);
			if(station != null)
            {
                validSectors.Add(GameData.data.sectors[station.sectorIndex]);
            }
		}
		
		if(validSectors.Count > 0)
        {
            if(closestSectVerify)
            {
                validSectors = validSectors.OrderBy(c => (currSector.posV2 - c.posV2).sqrMagnitude).ToList();
                return validSectors[0];
            }
			return validSectors[rand.Next(0, validSectors.Count)];
        }
		
		return null; // This is handled in the function
	}

	/// <summary>
	/// Sector count is the quadrant's sectorDensity / 10 clamped to 1 to 15, then scaled by
	/// density; 85 with density 0.5 gives 4. Quadrant (2,1) skips the scaling and gets one fewer,
	/// which can reach 0.
	/// </summary>
	public void CreateFullQuadrant(int x, int y, float density)
	{

		Quadrant quadrant = GetQuadrant (x, y);
		//Sets sectors amount from the density of the quadrant
		int secQtd = quadrant.sectorDensity/10;
		secQtd = UnityEngine.Mathf.Clamp (secQtd,1, 15);

		//Fix initial sector surroundings to have 1 less sector
		if (x == 2 && 
		    y == 1)
			secQtd -= 1;
		else
			secQtd = (int)(secQtd * density);
		
		int facIndex = -1;
		int mainSectorAmount = 3;
		bool hasFaction = false;
		bool isMainSector = false;
		//Defines if sector has faction. if its the faction main sector, defines how many main faction sectors from the faction will be created
		for (int i=1; i<FactionDB.count; i++)
		{
			// If this quadrant is the main quadrant of a faction other than 0, the count becomes a
			// random 2 to 6 and that faction's sectors are created here; if several factions
			// match, the last one wins.
			if (GetMainFactionQuadrant (i) == new Vector2 (x, y))
			{
				secQtd = UnityEngine.Random.Range (2,7);
				hasFaction = true; 
				isMainSector = true;
				facIndex = i;
				mainSectorAmount = FactionDB.GetFaction(i).visibleMainSectors;
			}
		}
		
		int sectIndex; // sector index for jumpgate generation
		
		Coordenates coords = new Coordenates (0, 0);
		
		for (int i = 0; i < secQtd; i++) // Creates the sectors
		{
			coords = quadrant.GenerateSectorPosition (); // generates a valid position
			
			while (!ValidateSectorPosition(coords)) // if position is invalid, generate another
				coords = quadrant.GenerateSectorPosition ();
			
			// The first sector becomes the faction's main sector. Counting down mainSectorAmount
			// gives the faction the first visibleMainSectors sectors and faction 0 the rest.
			// Without a faction, facIndex stays -1, which marks the sector uncontrolled.
			if (hasFaction)// if quadrant has faction
			{
				if (isMainSector) // the first sector created becomes the faction main sector
				{
					SetMainSectorForFaction (facIndex, coords.x, coords.y);
					isMainSector = false;
				}
				
				if (mainSectorAmount <= 0) // once the faction sectors are created the rest have no faction
					facIndex = 0;
				else
					mainSectorAmount--;
			}
			
			// ValidateSectorPosition has already rejected occupied cells, so this call creates the
			// new sector.
			sectIndex = GetSectorIndex (coords.x, coords.y, facIndex); // get sector index between created or non created
			
			TSector sector = sectors [sectIndex];
			if (sector.maxJumpGates > 0) {
				sector.CreateJumpGateConnections (sectIndex); // attaches the jumpgate if its possible
			}
		}
	}
	
	/// <summary>
	/// Rejects a position if any sector lies in the 3×3 block around it, so no two sectors are
	/// adjacent, diagonals included.
	/// </summary>
	private bool ValidateSectorPosition(Coordenates crd)
	{// Verifies if sectors are to close to each other
		for (int i = 0; i < sectors.Count; i++)
		{
			if (sectors [i].x >= crd.x - 1 && sectors [i].x <= crd.x + 1 &&
			    sectors [i].y >= crd.y - 1 && sectors [i].y <= crd.y + 1)
				return false;
		}
		
		return true;
	}

	/// <summary>
	/// Returns the quadrant at x,y, creating it and adding it to the list if it does not exist.
	/// </summary>
	public Quadrant GetQuadrant(int x, int y)
	{
		Quadrant quadrant = GetExistingQuadrant (x, y);
		
		if (quadrant == null) 
		{
			quadrant = new Quadrant (x, y);
			quadrants.Add (quadrant);
		}
		
		return quadrant;
	}
	
	public Quadrant GetExistingQuadrant (int x, int y)
	{
		// Makes sure quadrants exists, which a save without quadrant data needs.
		ValidateDB ();
		for (int i = 0; i < quadrants.Count; i++) {
			if (quadrants [i].x == x && quadrants [i].y == y)
				return quadrants [i];
		}	
		return null;
	}
	
	/// <summary>
	/// Converts sector coordinates to quadrant coordinates and creates the quadrant if it is
	/// missing.
	/// </summary>
	public Quadrant GetQuadrantBySectorCoords (int sectorX, int sectorY)
	{
		Coordenates quadCoord = Quadrant.GetQuadrantCoordenates (sectorX, sectorY);
		return GetQuadrant (quadCoord.x, quadCoord.y);
	}
	
	public void ValidateDB()
	{
		if (quadrants == null)
			quadrants = new List<Quadrant> ();
	}
}
