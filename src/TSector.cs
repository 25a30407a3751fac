/*
 * Holds one galaxy-map sector and builds its contents. The constructor rolls the sector's type,
 * size, minerals, population and controlling faction, and places its stations. GenerateSectorData
 * fills in asteroid fields, debris, hideouts, fog-of-war tiles, planets, nebulae and points of
 * interest; for every mode other than 1 it runs later and only once, guarded by the generated
 * flag. Placement helpers pick random positions inside the sector's X/Y ranges and keep spacing by
 * checking the usedMainCoords and usedBGCoords lists, which also act as shared state between
 * calls. The remaining methods answer gameplay queries (destinations, stations, hideouts, display
 * strings) and apply changes such as level adjustment, attacks, jump gates and fog clearing.
 */
using System.Collections.Generic;
using UnityEngine;

// Sector Data
[System.Serializable]
public class TSector{
	/// <summary>
	/// generated is set only at the end of GenerateSectorData, and that method returns at once when
	/// it is already true, so sector contents are built a single time.
	/// </summary>
	public bool spotted = false, discovered = false, generated = false;
	public int x, y;
	/// <summary>
	/// Small random offsets, each within ±0.4, added to the integer grid position to give
	/// realX/realY; they are set once in the constructor.
	/// </summary>
	public float incX = 0, incY = 0;
	[Tooltip ("Usually 0 to 100")] //0 to 100
	public int population;
	/// <summary>
	/// Clamped to GameData.sectorLevelCap in the constructor, and raised to at least 2 by
	/// AdjustLevel.
	/// </summary>
	public int level = 1;
	[Tooltip ("0.0 to 1.0")] //0.0 to 1.0
	public float mineralLevel = 0.1f;
	/// <summary>
	/// Read by nearly every generation step (size, minerals, population, object counts), so it must
	/// be set before them.
	/// </summary>
	public SectorType type;
	[Tooltip ("1 == Very Small, 2 == Small, 3 = Medium, 4 == Large")] //1 == Very Small, 2 == Small, 3 = Medium, 4 == Large
	public int size = 2;

	/// <summary>
	/// Sector display name and player note fields, all starting as empty strings.
	/// </summary>
	public string name = "", userNote = "", noteColor = "";
	/// <summary>
	/// Each entry is an index into GameData.data.stationList, not a position in any list of this
	/// class.
	/// </summary>
	public List<int> stationIDs;

	//other
	public List <PlanetData> planets;
	public List <AsteroidField> asteroidFields;
	public List <AsteroidCluster> asteroidClusters;
	public List <BigAsteroid> bigAsteroids;
	public List <BackgroundAsteroid> backgroundAsteroids;
	public List <NebulaCloud> nebulaClouds;
	public List <DebrisField> debrisFields;
	public List <GeneralPOI> generalPOI;
	/// <summary>
	/// Game time of the last debris-field respawn pass; 0 means UpdateDebrisFields has not run yet
	/// for this sector.
	/// </summary>
	public float timeCountOnLastDebrisFieldRefresh;
	public List <BackgroundDebrisField> backgroundDebrisField;
	public List <JumpGate> jumpGates;
	public List <Hideout> hideouts;
	public List <DriftingObject> driftingObjects;
	/// <summary>
	/// VerifyAddBossShip always assigns an instance, using alive = false when no boss was rolled;
	/// AdjustLevel can set it back to null.
	/// </summary>
	public AIBossCharacter boss; //Can be a null
	[Tooltip ("Randomly created AICharacters only present in this sector, not from the game predefinitions")] //Randomly created AICharacters only present in this sector, not from the game predefinitions
	public List <AICharacter> aiChars;
	[Tooltip ("NPCs (AICharacter) from predefinitions, currently on this sector, possibly multiple times.")] //NPCs (AICharacter) from predefinitions, currently on this sector, possibly multiple times.
	public List <int> NPCs;
	/// <summary>
	/// Upper bound on gates this sector accepts from CreateJumpGateConnections; truncated from a
	/// float tally in the constructor and 0 for AsteroidRush.
	/// </summary>
	public int maxJumpGates;

	//fow = Fog Of War
	public List <FOWTile> fow;

	//factions
	public FactionPresence factions;
	/// <summary>
	/// Holds at most one entry per attacking faction, since AddAttack merges strength into an
	/// existing entry.
	/// </summary>
	public List <AttackOnSector> attackers;
	[Tooltip ("-1 == No control, 0 == independent, 1+ == faction controlled")] //-1 == No control, 0 == independent, 1+ == faction controlled
	public int factionControl;

	//Coordinates
	public Background bg;

	/// <summary>
	/// Positions already taken by foreground objects and by background objects; the placement
	/// helpers read them to keep distance and append their results to them.
	/// </summary>
	public List <Coordenates> usedMainCoords, usedBGCoords;
	[Tooltip ("-750 per size")] //value * size
	public int minXRange; //== -750 * size;
	[Tooltip ("750 per size")] //value * size
	public int maxXRange; //==   750 * size;
	[Tooltip ("-500 per size")] //value * size
	public int minYRange; //== -500 * size;
	[Tooltip ("500 per size")] //value * size
	public int maxYRange; //==  500 * size;

	/// <summary>
	/// Tile counts used to lay out the fog grid; the grid has (fowXtiles+1) × (fowYtiles+1) tiles.
	/// </summary>
	public int fowXtiles, fowYtiles;

	//properties
	public bool isStarterSector{ 
		// Grid cell (25, 14) is treated as the starting sector here and in CreateJumpGate.
		get { 
			return x==25 && y==14;
		}
	}

	/// <summary>
	/// Grid position formatted for display, e.g. x = 3, y = 7 gives "(3, 7)".
	/// </summary>
	public string coords { 
		get { 
			return "("+this.x+", "+this.y+")";
		}
	}

	/// <summary>
	/// Grid position plus jitter, so x = 25 with incX = -0.3 gives 24.7.
	/// </summary>
	public float realX { 
		get { 
			return ((float)this.x + this.incX);
		}
	}

	public float realY { 
		get { 
			return ((float)this.y + this.incY);
		}
	}

	//positions
	public Vector2 posV2 {
		// Integer grid position without the jitter offsets.
		get{
			return new Vector2 ((float)this.x, (float)this.y);
		}
	}

	/// <summary>
	/// Jittered position, used for sensor range checks.
	/// </summary>
	public Vector2 realPosV2 {
		get{ 
			return new Vector2 (realX, realY);
		}
	}

	//size
	public int sizeSqr{
		// Size squared (1, 4, 9 or 16), used as the scale for most object caps.
		get{
			return size * size;
		}
	}

	public float sizeMod{
		get{
			return sizeSqr / 16;
		}
	}

	/// <summary>
	/// Measures between the jittered positions of the sector the player is currently in and this
	/// one; true when within sensorPower galaxy units.
	/// </summary>
	public bool IsInSensorRange (float sensorPower){
		Vector2 pos1 =  GameData.data.GetCurrentSector ().realPosV2;
		Vector2 pos2 = this.realPosV2;
		return (Vector2.Distance (pos1, pos2) <= sensorPower);
	}

	/// <summary>
	/// Uses the unjittered grid position, so results differ slightly from the sensor check.
	/// </summary>
	public float DistanceToPositionInGalaxy (float x, float y){
		return Vector2.Distance (this.posV2, new Vector2 (x, y));
	}

	/// <summary>
	/// Forwards the vector's components to the float overload.
	/// </summary>
	public float DistanceToPositionInGalaxy (Vector2 posV2){
		return DistanceToPositionInGalaxy (posV2.x, posV2.y);
	}

	//============================ SECTOR CREATION ============================

	//New sector creation, especially used by the Starting Sector and the Sector Editor.
	//MODE == 1 is the starting sector.
	public TSector(int mode, int cX, int cY, int newLevel, int newFactionControl){
		// A newLevel of 0 or below rolls a random level from 1 to sectorLevelCap; any result is
		// then clamped to the cap.
		x = cX;
		y = cY;
		// Float Random.Range is inclusive on both ends, giving offsets in [-0.4, 0.4].
		incX = Random.Range (-0.4f, 0.4f);
		incY = Random.Range (-0.4f, 0.4f);
		if (newLevel > 0) {
			this.level = newLevel;
		} else {
			this.level = Random.Range (1, GameData.sectorLevelCap+1);
		}
		if (this.level > GameData.sectorLevelCap){
			this.level = GameData.sectorLevelCap;
		}

		// Lists that generation appends to are created here; the others are created later by
		// GenerateSectorData or on first use.
		this.planets = new List<PlanetData>();
		this.usedMainCoords = new List<Coordenates>();
		this.usedBGCoords = new List<Coordenates>();
		this.jumpGates = new List<JumpGate> ();
		this.hideouts = new List<Hideout> ();
		this.bigAsteroids = new List<BigAsteroid> ();
		this.backgroundAsteroids = new List<BackgroundAsteroid> ();
		this.backgroundDebrisField = new List<BackgroundDebrisField> ();
		this.nebulaClouds = new List<NebulaCloud> ();

		// Reused as a scratch variable for each fixed location in the starter branch.
		Coordenates newCoords = new Coordenates (0, 0);

		this.stationIDs = new List<int> ();
		// Taken as the index this sector's stations record as their sectorIndex.
		int index = GameData.data.sectors.Count; //we don't use the "sectorIndex" var because it may be inside intro cutscene NPCs.cs
		Station newStation;
		// Jump gate budget accumulated as a float through the constructor and truncated at the
		// end; e.g. a center sector with a faction station and two extra stations gets 1 + 0.8 + 1
		// + 0.9 + 0.9 = 4.6, so 4 gates.
		float maxConnectedSectors = 1f;
		int bonusLevel = 0;

		//star
		int totalObjects;
		// Mode 1 lays out the starter sector with fixed positions; any other mode rolls everything
		// randomly.
		if (mode == 1) {
			this.type = SectorType.Normal;
			this.SetSectorSize (1); //Demo = 1, Release = 1

			//Background
			this.bg = new Background (x, y, this.type);

			this.mineralLevel = 0.2f;
			this.population = 50;

			
			// Perk 5 makes faction 3 control the starter sector; otherwise it is independent (0).
			if (PChar.HasPerk ( 5)) {
				this.factionControl = 3;
			} else {
				this.factionControl = 0; //independent
			}

			//Station 1
			newCoords = new Coordenates (200, 200);
			// Important coordinates keep a wider spacing from other important picks in
			// GetMainCoords.
			newCoords.important = true;
			newStation = new Station (1, newCoords, this.factionControl);
			this.usedMainCoords.Add (newCoords);
			newStation.discovered = true;
			newStation.modelIndex = Random.Range (0, 2);
			newStation.sectorIndex = index;
			this.stationIDs.Add (newStation.id);

			//Standard Trader
			newCoords = new Coordenates (-650, -350);
			newCoords.important = true;
			newStation = new Station (4, newCoords, this.factionControl);
			this.usedMainCoords.Add (newCoords);
			newStation.sectorIndex = index;
			this.stationIDs.Add (newStation.id);

			// Starter sector gets a budget of 4 gates and a level bonus of 3; since totalObjects
			// is 0 below, the bonus is never applied here.
			maxConnectedSectors += 3;
			bonusLevel += 3;

			//Don't move.
			this.planets.Add (PlanetSystem.GeneratePlanet (newCoords.x, newCoords.y, 2, true, true, 2, this));
			// The planet shares the trader station's coordinates, so that spot is reserved in the
			// background list as well.
			this.usedBGCoords.Add (newCoords);

			// No extra random stations are added to the starter sector.
			totalObjects = 0;

			//IMPORTANT LOCATIONS: 
			//Avoid these coords when placing stars, stations, planets in CreateObjects.cs.
			//Star
			newCoords= new Coordenates(0, 0);
			// Reserves the center, a second spot and the hideout spot so later random placements
			// keep away from them.
			newCoords.important = true;
			this.usedMainCoords.Add( newCoords );
			//SBX
			newCoords = new Coordenates (-200, -100);
			newCoords.important = true;
			this.usedMainCoords.Add (newCoords);
			//Gate1
			newCoords= new Coordenates(-550, 350);
			// The hideout is built with these coordinates before the important flag is set on
			// them.
			Hideout hideout1 = new Hideout (newCoords, 1, HideoutType.Marauder);
			newCoords.important = true;
			this.usedMainCoords.Add( newCoords );
			this.hideouts.Add ( hideout1 );

		} else {
			// Quadrant (2, 1) is the center quadrant; sectors there are forced to be populated and
			// get extra gate budget.
			Coordenates currQuadrant = Quadrant.GetQuadrantCoordenates (x, y);
			bool isSectorInCenter = (currQuadrant.x == 2 && currQuadrant.y == 1);
			// Order matters: type needs level, Background needs type, size and population read
			// bg.quadrant, and faction control reads population, type and mineral level.
			this.RandomizeSectorType (isSectorInCenter, newFactionControl);

			//Background
			this.bg = new Background (x, y, this.type);
		
			// Must run after bg is created, since it reads bg.quadrant.
			this.RandomizeSectorSize ();

			this.SetMineralLevel ();

			this.SetPopulation (isSectorInCenter);

			// Center sectors ignore the requested faction and cycle through 0 to 4 by the number
			// of existing sectors, e.g. 12 existing sectors gives faction 2.
			if (isSectorInCenter) {
				this.SetFactionControl (GameData.data.sectors.Count % 5);
				maxConnectedSectors += 0.8f;
			} else { 
				this.SetFactionControl (newFactionControl);
			}
		

			//PLANET AND STATION
			newCoords = new Coordenates (0, 0);
			newCoords.important = false;
			this.usedMainCoords.Add (newCoords);

			// Any controlled or independent sector gets one station at the sector's own level,
			// with a planet at the same spot.
			if (this.factionControl >= 0) {
				//station for faction one
				newStation = new Station (this.level, GetMainCoords (true), this.factionControl);
				// The station registers itself under its id, which the sector stores in
				// stationIDs.
				newStation.sectorIndex = index;
				this.stationIDs.Add (newStation.id);
				this.planets.Add (PlanetSystem.GeneratePlanet (newStation.x, newStation.y, -1, false, false, -1, this));//inner world

				maxConnectedSectors++;
				this.usedBGCoords.Add (new Coordenates (newStation.x, newStation.y));
			} 

			// Extra random stations; mode 1 already set this to 0.
			totalObjects = this.GetObjectsQuantity(1);

		}

		// Caps extra stations at the sector size, e.g. at most 2 for size 2.
		if (totalObjects > this.size) {
			totalObjects = this.size;
		}

		// Each pass adds one station with its own faction and level, maybe a planet, and grows the
		// level bonus and gate budget.
		int newFactionNum = 0;
		for (int i=0; i<totalObjects; i++) {
			//FACTION
			newFactionNum = Random.Range (0, 6);
			// Roll of 1..7 out of 1..10 gives a 70% chance the station belongs to the controlling
			// faction.
			if (this.factionControl >= 0) {
				if ( Random.Range (1, 11) <= 7) {
					newFactionNum = this.factionControl;
				}
			}

			// Rerolls until the faction is not hostile to the controller, so hostile stations
			// never share a controlled sector.
			if (this.factionControl != 0 ) { // we cannot Generate Factions when in Neutral sector because there is no enemies
				while ( FactionDB.GetRel (newFactionNum, this.factionControl ) < 0 ) { //avoid neighboring enemies
					newFactionNum = Random.Range (0, 6);
				}
			}

			//LEVEL
			newLevel = Random.Range (level-5, level+1);
			// Base level is level-5..level (integer max is exclusive), floored at 1.
			if (newLevel < 1) {
				newLevel = 1;
			}
			// 20% of stations jump to level+2..level+4; the rest add the running bonus, so later
			// stations tend to be higher.
			if (Random.Range (1, 101) <= 20) {
				newLevel = this.level + Random.Range (2, 5);
			}
			else {
				newLevel += bonusLevel;
			}

			//STATION
			newStation = new Station (newLevel, GetMainCoords (true), newFactionNum);
			// Extra stations are placed as important, so they keep the wider spacing from other
			// important spots.
			newStation.sectorIndex = index;
			this.stationIDs.Add (newStation.id);

			//PLANET
			if (Random.Range (1, 11) <= (1+this.size)) {
				// Planet chance is (1+size) in 10, e.g. 30% for size 2.
				this.planets.Add (PlanetSystem.GeneratePlanet (newStation.x, newStation.y, -1, false, false, -1, this));
				this.usedBGCoords.Add (new Coordenates (newStation.x, newStation.y));
			}

			// Each added station raises the next station's bonus by 1 and the gate budget by 0.9.
			bonusLevel++;
			maxConnectedSectors += 0.9f;
		}


		// AsteroidRush sectors never get a workshop.
		if (this.type != SectorType.AsteroidRush) {
			
			// Chance out of 100 is 5 per size step, plus 5 for PitchBlack or 10 for ShipGraveyard;
			// e.g. size 3 PitchBlack gives 20%.
			int workshopChance = 5 * this.size;
			if (this.type == SectorType.PitchBlack) {
				workshopChance += 5;
			}
			if (this.type == SectorType.ShipGraveyard) {
				workshopChance += 10;
			}
			// The workshop takes the sector level, a main position and faction 6, and is listed in
			// stationIDs like any station.
			if ( Random.Range(1,101) <= workshopChance) {
				Workshop newWorkshop = new Workshop (this.level, GetMainCoords (true), 6); //Bandits are workshops as well, but this is normal workshop.
				newWorkshop.sectorIndex = index;
				this.stationIDs.Add (newWorkshop.id);
			}
		}

		// Cast truncates the accumulated float.
		this.maxJumpGates = (int)maxConnectedSectors;

		if (this.type == SectorType.AsteroidRush) {
			this.maxJumpGates = 0;
		}
	
		// Runs after stations are placed because the boss chance depends on the station count.
		this.VerifyAddBossShip();

		//normal generate, no recreation needed
		if (mode == 1) //mode 1 is for starting sector, where there is no recreation
		GenerateSectorData(mode);
	}


	/// <summary>
	/// Builds every non-station object in a fixed order; several steps subtract counts left by
	/// earlier steps (big asteroids, background asteroids, background debris), so reordering
	/// changes the totals. Mode 1 uses fixed starter counts and positions.
	/// </summary>
	public void GenerateSectorData(int mode){
		// Makes repeat calls, e.g. from AdjustLevel, do nothing.
		if (this.generated) {
			return;
		}
			
		//adding asteroids
		GenerateAsteroidClusters(mode == 1 ? 4 : -1);

		//adding asteroid fields
		int objects = 0;
		Coordenates c = new Coordenates (0, 0);

		// These lists may be missing or already hold entries, so they are created only when null.
		if (this.debrisFields == null) {
			this.debrisFields = new List<DebrisField> ();
		}
		if (this.generalPOI == null) {
			this.generalPOI = new List<GeneralPOI> ();
		}
		if (this.backgroundDebrisField == null) {
			this.backgroundDebrisField = new List<BackgroundDebrisField> ();
		}

		DebrisField debrisField;
		// Starter sector always gets two debris fields.
		if (mode == 1) {
			objects = 2;
		} else {
			objects = this.GetObjectsQuantity (3); //debris field
		}


		// Debris field level is level-2..level+3.
		for (int i = 0; i < objects; i++) {
			debrisField = new DebrisField (this.GetMainCoords (false), Random.Range (this.level-2, this.level+4), this);
			this.debrisFields.Add (debrisField);

			// Each debris field has a 20% chance (10% in ShipGraveyard) of a big asteroid at its
			// center; otherwise a 50% chance, or always in ShipGraveyard, of a background debris
			// field there.
			if (UnityEngine.Random.Range(1,11) <= (this.type == SectorType.ShipGraveyard? 1: 2)){
				this.bigAsteroids.Add (new BigAsteroid (debrisField.centerX, debrisField.centerY));
				this.usedBGCoords.Add (new Coordenates (debrisField.centerX, debrisField.centerY));
			} else if ( UnityEngine.Random.Range(1,11) <= 5 || this.type == SectorType.ShipGraveyard) {
				this.backgroundDebrisField.Add (new BackgroundDebrisField (debrisField.centerX, debrisField.centerY, 150, 400, this));
				this.usedBGCoords.Add (new Coordenates (debrisField.centerX, debrisField.centerY));
			}
		}

		// Asteroid fields are rebuilt from scratch, unlike the lists above.
		this.asteroidFields = new List<AsteroidField>();
		AsteroidField a;
		// Rolled before the mode check, so the starter and miner-sector branches below override
		// it.
		objects = this.GetObjectsQuantity (2); //asteroid field

		// Starter sector gets one fixed 100-size field and a background asteroid at the same spot,
		// then skips the random loop.
		if (mode == 1) {
			//near the station with the spaceship parked
			c = new Coordenates(0, 0);
			c.x = 515;
			c.y = -258;

			a = new AsteroidField (c, 100, mineralLevel);
			this.usedMainCoords.Add (c);
			this.asteroidFields.Add (a);

			this.backgroundAsteroids.Add (new BackgroundAsteroid (c.x, c.y, 300, 800));
			this.usedBGCoords.Add (c);
			objects = 0;

		}else if (this.factionControl == 1 && this.mineralLevel < 0.3f ) { //every miner sector has a field.
			// Faction 1 sectors are lifted to at least 0.3 minerals and given a count of 2.
			this.mineralLevel = 0.3f;
			objects = 2;
		}
			

		// Loop starts at 1, so a count of N yields N-1 fields; the count of 2 above yields one.
		for (int i = 1; i < objects; i++) {
			a = new AsteroidField (this.GetMainCoords (false), 60+Random.Range(1,201), this.mineralLevel);
			this.asteroidFields.Add (a);

			// 40% chance of a big asteroid at the field center.
			if ( UnityEngine.Random.Range(1,11) <= 4){
				this.bigAsteroids.Add (new BigAsteroid (a.centerX, a.centerY));
			}

			// Only rich fields (at least 0.3) can get a background asteroid, at a 50% chance.
			if (this.mineralLevel >= 0.3f && UnityEngine.Random.Range(1,11) <= 5) {
				this.backgroundAsteroids.Add (new BackgroundAsteroid (a.centerX, a.centerY, 250, 800));
				this.usedBGCoords.Add (new Coordenates (a.centerX, a.centerY));
			}
		}


		//HIDEOUTS
		if (mode == 1) {
			// Starter sector has no random marauder hideouts; its one was added by the
			// constructor.
			objects = 0;
		} else {
			objects = this.GetObjectsQuantity (4);//hideout (regular marauder)
		}

		for (int i = 0; i < objects; i++) {
			// Hideout levels are level+1..level+3.
			int newLevel = Random.Range (this.level + 1, this.level + 4);
			Hideout hideout = new Hideout (this.GetMainCoords (false), newLevel, HideoutType.Marauder);
			this.hideouts.Add (hideout);
		}

		// Starter sector gets exactly one mercenary hideout.
		if (mode == 1) {
			objects = 1;
		} else {
			objects = this.GetObjectsQuantity (5);//hideout (mercenary)
		}

		// Level roll is the same as for marauder hideouts.
		for (int i = 0; i < objects; i++) {
			int newLevel = Random.Range (this.level + 1, this.level + 4);
			Hideout hideout = new Hideout (this.GetMainCoords (false), newLevel, HideoutType.Mercenary);
			this.hideouts.Add (hideout);
		}


		//FOW - Fog Of War
		this.fow = new List<FOWTile> ();
		// fowIndex is counted but not read afterwards.
		int fowIndex = 0;
		int xCount = fowXtiles;
		int yCount = fowYtiles;
		// Tile size comes from sector width over the x tile count; size 1 gives 1500 / 8 = 187.
		int tileSize = maxXRange - minXRange;
		tileSize /= xCount;
		// Loops run to yCount and xCount inclusive, giving (xCount+1)(yCount+1) tiles, 63 for size
		// 1.
		for (int y = 0; y <= yCount; y++) {
			for (int x = 0; x <= xCount; x++) {
				// Grid is centered on 0; e.g. size 1 with xCount 8 and x = 3 gives (3-4) × 187 =
				// -187.
				int tileX = (x - xCount / 2) * tileSize;
				// Even rows are shifted half a tile, making a staggered layout.
				if (((y % 2) == 0)) { //intercalar time lapse
					tileX += tileSize / 2;
				}
				// Fixed offsets: -50 for all, another -100 on x for size 3 and -100 on y for size
				// 2.
				tileX -= 50;
				if (this.size == 3) {
					tileX -= 100;
				}
				// For size 1, rows y = 2, 3 and 4 give tileY -187, 0 and 187.
				int tileY = (y - yCount / 2) * tileSize;
				if (this.size == 2) {
					tileY -= 100;
				}
				FOWTile fowTile = new FOWTile (tileX, tileY);
				this.fow.Add (fowTile);
				fowIndex++;
			}
		}

		//destroy some tiles to make the station area visible
		if (mode == 1) {
			// These coordinates match size 1 tiles: row y = 3 gives x -237, -50, 137, 324 and rows
			// 2 and 4 give x -144, 43, 230, clearing the area around the starter stations.
			DestroyFOWTile (-144, -187);
			DestroyFOWTile (43, -187);
			DestroyFOWTile (-237, 0);
			DestroyFOWTile (-50, 0);
			DestroyFOWTile (137, 0);
			DestroyFOWTile (-144, 187);
			DestroyFOWTile (43, 187);
			DestroyFOWTile (230, -187);
			DestroyFOWTile (324, 0);
			DestroyFOWTile (230, 187);
		}

		// Non-starter, non-PitchBlack sectors with fewer than size+1 planets can get extra ones.
		if (mode != 1 && this.planets.Count < (this.size + 1) && this.type != SectorType.PitchBlack ) {
			// Random.Range(0, size-count+2) gives 0..size-count+1; e.g. size 2 with one planet
			// gives 0 to 2 more.
			int planetsToSpawn = Random.Range (0, (this.size - this.planets.Count) + 2);
			if ( planetsToSpawn > 0) {

				// Extra planets use GetPlanetClearCoords, which only keeps distance from other
				// planets.
				for (int i = 0; i < planetsToSpawn; i++) {
					Coordenates coords = this.GetPlanetClearCoords ();
					this.planets.Add (PlanetSystem.GeneratePlanet (coords.x, coords.y, -1, false, false, -1, this)); //level -1 == standard, size -1 == random
				}
			}

		}


		//NEBULA
		if (mode == 1) {
			// Starter sector always gets five clouds.
			objects = 5;
		} else {
			objects = this.GetObjectsQuantity (6); //nebula
		}

		// When clouds outnumber sizeSqr and the background is fairly opaque, its alpha is lowered
		// to 0..0.2.
		if (objects > (this.sizeSqr) && this.bg.bgColor.a > 0.2f) {
			this.bg.bgColor.a = Random.Range (0f, 0.2f);
		}

		int posX, posZ;
		// Cloud positions are plain random points in the sector range, with no spacing checks.
		for (int i = 0; i < objects; i++) {
			posX = Random.Range (this.minXRange, this.maxXRange);
			posZ = Random.Range (this.minYRange, this.maxYRange);

			// The flag is true only in Nebula sectors.
			NebulaCloud cloud = new NebulaCloud (posX, posZ, this.type == SectorType.Nebula ? true:false);
			this.nebulaClouds.Add (cloud);
		}


		//BIG ASTEROIDS (GFX)
		objects = this.GetObjectsQuantity (7);
		// Big asteroids added by debris and asteroid fields count toward the total, so fewer or
		// none may be added here.
		objects -= this.bigAsteroids.Count;
		for (int i = 0; i < objects; i++) {
			Coordenates coords = this.GetMainCoords (false);
			BigAsteroid bigAsteroid = new BigAsteroid (coords.x, coords.y);
			this.bigAsteroids.Add (bigAsteroid);
		}

		//BACKGROUND ASTEROIDS
		if (mode == 1) {
			// Starter sector tops up to four background asteroids in all.
			objects = 4 - backgroundAsteroids.Count;
		} else {
			objects = this.GetObjectsQuantity (8); //asteroids on BG
			objects -= backgroundAsteroids.Count;
		}
		// A negative count makes the loop skip.
		for (int i = 0; i < objects; i++) {
			Coordenates coords = this.GetBGCoords (true);
			this.backgroundAsteroids.Add (new BackgroundAsteroid (coords.x, coords.y, 300, 3000));
		}

		//BACKGROUND DEBRIS FIELD
		if (mode == 1) {
			// Only ShipGraveyard gets a nonzero count from type 10.
			objects = 0;
		} else {
			objects = this.GetObjectsQuantity (10); //debris field on BG
			objects -= backgroundDebrisField.Count;
		}
		// Top-up to the target count, counting fields made earlier from debris.
		for (int i = 0; i < objects; i++) {
			Coordenates coords = this.GetBGCoords (true);
			this.backgroundDebrisField.Add (new BackgroundDebrisField (coords.x, coords.y, 200, 500, this));
		}

		//DRIFTING OBJECTS
		this.CreateDriftingObjects ();
		// Distress signals go into generalPOI, created above if needed.
		this.CreateDistressSignals ();

		// Counts stations per faction index 0..6; a station with an index outside that range would
		// throw.
		int[] presence = new int[7];
		for (int i = 0; i < this.stationIDs.Count; i++) {
			int factionPresence = GameData.data.stationList [this.stationIDs [i]].factionIndex;
			presence [factionPresence]++;
		}

		// Built from the station tallies after all stations exist.
		this.factions = new FactionPresence (this, presence); //verify the quadrant control once 75% of sectors initial infected
		// Set last, so a partly finished run would leave the flag false.
		this.generated = true;
	}




	/// <summary>
	/// Uses the float overload: 1..40+2×level, then divided by 100, e.g. level 20 gives 0.01..0.8.
	/// </summary>
	void SetMineralLevel(){
		// Values above 1 only arise from level 31 upward, then are clamped to 1.
		this.mineralLevel = Random.Range (1f, 40f+(level*2))/100f;
		if (this.mineralLevel > 1) {
			this.mineralLevel = 1;
		}
		// Most ShipGraveyard sectors (80%) are nearly barren.
		if (this.type == SectorType.ShipGraveyard && Random.Range (1, 11) <= 8) {
			this.mineralLevel = 0.01f;
		}
	}


	/// <summary>
	/// Resets the sector to a new level and rerolls levels of everything in it, or removes
	/// stations, hideouts or the boss as asked.
	/// </summary>
	public void AdjustLevel (int newLevel, bool removeStations, bool removeHideouts, bool removeBoss ){
		// Level is floored at 2.
		if (newLevel < 2) {
			newLevel = 2;
		}

		this.level = newLevel;
		// Ensures contents exist before rerolling their levels; mode 2 means non-starter
		// generation.
		if (!this.generated) {
			this.GenerateSectorData (2);
		}

		//STATIONS		
		Station station;
		// Removed stations are only marked destroyed; their ids stay in stationIDs.
		for (int i = 0; i < this.stationIDs.Count; i++) {
			station = GameData.data.stationList [this.stationIDs [i]];
			if (removeStations == true) {
				station.destroyed = true;
			} else {
				station.level = Random.Range (this.level - 1, this.level + 2);
			}
		}

		//debris fields will have same level spread as this sector
		for (int i = 0; i < this.debrisFields.Count; i++) {
			// Integer ranges are max-exclusive, so this gives level-1..level+1.
			this.debrisFields [i].level = Random.Range (this.level - 1, this.level + 2);
		}

		//HIDEOUTS		
		if (removeHideouts == true) {
			// Clearing hideouts drops them with their AI characters.
			this.hideouts.Clear ();
		} else {
			// Hideouts get level-1..level+1 and their characters level-3..level+1.
			for (int i = 0; i < this.hideouts.Count; i++) {
				this.hideouts [i].level = Random.Range (this.level - 1, this.level + 2);
				for (int x = 0; x < this.hideouts [i].aiChars.Count; x++) {
					this.hideouts [i].aiChars [x].level = Random.Range (this.level - 3, this.level + 2);
				}
			}
		}

		//BOSS SPACESHIP
		if (this.boss != null) {
			// Return happens last either way, so it only skips the level reroll.
			if (removeBoss == true) {
				this.boss = null;
				return;
			} 
			// Boss level is level-2..level+1.
			this.boss.level = Random.Range (this.level - 2, this.level + 2);
		}
	}


	//=============================== GET DATA ===============================

	//CLUSTER POINTS
	public void GenerateAsteroidClusters(int totalClusters){
		// Rebuilt each call; AsteroidRush and ShipGraveyard keep an empty list.
		asteroidClusters = new List<AsteroidCluster> ();
		// Clusters use main coordinates, so they also take up space in usedMainCoords.
		if (this.type == SectorType.AsteroidRush || this.type == SectorType.ShipGraveyard) {
			return;
		}
		// Below level 10 the argument is ignored: 1..4 plus (int)(5 × minerals), e.g. minerals 0.5
		// gives 3..6.
		if (this.level < 10) {
			totalClusters = Random.Range (1, 5) + (int)(5*this.mineralLevel);
		}
		// -1 asks for a count from size and minerals; at level 10 and above a positive argument is
		// used as given.
		if (totalClusters == -1) {
			// E.g. size 2, minerals 0.5: 2 + 5 × 2 × 0.5 = 7, so Random.Range(0, 7) plus (int)4
			// gives 4..10.
			int max = (int)( 2 + ( this.sizeSqr + 1 ) * 2 * this.mineralLevel);
			// Poor sectors above level 10 lose the random part, keeping only (int)(8 × minerals).
			if (this.level > 10 && this.mineralLevel <= 0.15f) {
				max = 0;
			}
			totalClusters = Random.Range (0, max ) + (int)(8*this.mineralLevel);
		}

		Coordenates c;
		for (int i = 0; i < totalClusters; i++) {
			// Each cluster holds 4..17 asteroids.
			int count = Random.Range(4, 18);
			c = this.GetMainCoords (false);
			var cluster = new AsteroidCluster (c.x, c.y, count);
			this.asteroidClusters.Add (cluster);
		}
	}


	//factions
	public void AddAttack ( int factionIndex, int atkLevel, int strength){
		// attackers is created lazily on the first attack.
		if (this.attackers == null) {
			this.attackers = new List<AttackOnSector> ();
		}
		int atkIndex = 0;
		// Linear search leaves atkIndex at Count when the faction is not found.
		for (; atkIndex < this.attackers.Count; atkIndex++) {
			if (this.attackers [atkIndex].factionIndex == factionIndex) {
				break;
			}
		}

		// A faction already attacking adds to its strength; its level and position stay.
		if (atkIndex<this.attackers.Count) { //already attacking.
			this.attackers [atkIndex].currStrength += strength;
		} else {
			// A new attacker gets its level and a spawn point away from stations and the center.
			AttackOnSector attack = new AttackOnSector ();
			attack.factionIndex = factionIndex;
			attack.level = atkLevel;
			attack.currStrength = strength;
			attack.currPos = this.GetCoordsForAttackFleet ();
			this.attackers.Add (attack);
		}

		// Asks the galaxy map to redraw.
		GalaxyMap.refreshMapTiles = true;
	}

	/// <summary>
	/// Scans attackers for the given faction, removing null entries while scanning.
	/// </summary>
	public bool IsBeingAttackedBy( int factionIndex){
		if (this.attackers != null) {
			for (int i = 0; i < this.attackers.Count; i++) {
				if (this.attackers [i] == null) { //since the beginning
					Debug.Log ("ERROR: Null attack fleet. Removing from memory.");
					// Step back so the element shifted into slot i is checked next.
					this.attackers.RemoveAt (i);
					i--;
				} else {
					if (this.attackers [i].factionIndex == factionIndex) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Always replaces boss with a fresh AIBossCharacter, which either builds a ship or is marked
	/// dead.
	/// </summary>
	public void VerifyAddBossShip(){

		// type stays 0 and is passed to CreateBossShip.
		int bossChance = 0;
		int type = 0; //assault only
		// Uncontrolled sectors are likeliest, e.g. no stations in PitchBlack gives 60 + 30 = 90.
		if (factionControl == -1) {
			if (stationIDs.Count == 0) {
				bossChance += 60;
			}
			if (stationIDs.Count == 1) {
				bossChance += 20;
			}
			if (this.type == SectorType.PitchBlack) {
				bossChance += 30;
			}
			if (this.type == SectorType.ShipGraveyard) {
				bossChance += 30;
			}
		}

		// Independent sectors get smaller chances, e.g. one station in PitchBlack gives 30.
		if (factionControl == 0) {
			if (stationIDs.Count == 1) {
				bossChance += 20;
			}
			if (stationIDs.Count == 2) {
				bossChance += 5;
			}
			if (this.type == SectorType.PitchBlack) {
				bossChance += 10;
			}
		}

		// Faction-controlled sectors (1+) only get a boss through the ShipGraveyard rule below.
		if (this.type == SectorType.AsteroidRush || this.level == 1) {  //no boss for Asteroid Rush or level 1
			bossChance = 0;
		}
		// Checked after the zeroing rule, so a level 1 ShipGraveyard still gets a boss.
		if (this.type == SectorType.ShipGraveyard && this.level <= 16){
			bossChance =100;
		}

		// Replaces any existing boss.
		this.boss = new AIBossCharacter ();

		// Roll 1..100 against the chance; 100 always succeeds and 0 never does.
		if (UnityEngine.Random.Range (1, 101) <= bossChance) {
			this.boss.CreateBossShip (this, this.GetCoordsForTempObjects (), type);
		} else {
			this.boss.alive = false;
		}
	}


	/// <summary>
	/// Sets size and derives the ranges and fog grid; call before any placement, as all helpers
	/// read these ranges.
	/// </summary>
	public void SetSectorSize(int newSize){
		this.size = newSize;
		// Sector spans 1500 × 1000 units per size step.
		this.minXRange = -this.size * 750;
		this.maxXRange = this.size * 750;
		this.minYRange = -this.size * 500;
		this.maxYRange = this.size * 500;
		// Cast truncates 7.5 × size, e.g. size 3 gives 22.
		this.fowXtiles = (int)((float)this.size * 7.5f);
		this.fowYtiles = this.size * 5;
		// Sizes 1 to 3 get one more tile each way; size 1 ends at 8 × 6 and size 4 stays at 30 ×
		// 20.
		if (this.size < 4) {
			fowXtiles++;
			fowYtiles++;
		}
	}


	/// <summary>
	/// Rolls size 1 to 4 from a 1..100 roll, or a narrowed roll for low or central sectors.
	/// </summary>
	private void RandomizeSectorSize(){
		int newRange = UnityEngine.Random.Range(1,101);
		// ShipGraveyard is always size 1.
		if (this.type == SectorType.ShipGraveyard) {
			this.SetSectorSize (1);
			return;
		}

		// Rolling 1..40 makes 30 of 40 results size 1 and the rest size 2; needs level and bg set
		// first.
		if (this.level <= 10 || (this.bg.quadrant.x == 2 && this.bg.quadrant.y == 1)) {
			newRange = UnityEngine.Random.Range(1,41); //80% Tiny and small chance below star level 10 and for middle quadrant
		}


		//order must be according to the min and max dimensions of a sector
		if (newRange <= 30) { //default 30
			this.SetSectorSize (1);
		}
		// Full roll gives size 1 at 30%, size 2 at 45%, size 3 at 20% and size 4 at 5%.
		if (newRange > 30 && newRange <= 75) {
			this.SetSectorSize (2);
		}
		if (newRange > 75 && newRange <= 95) { //default 20
			this.SetSectorSize (3);
		}
		if (newRange > 95) {
			this.SetSectorSize (4);
		}
			
	}


	/// <summary>
	/// True when any listed station, destroyed or not, belongs to the faction.
	/// </summary>
	public bool HasStationOfFaction(int factionIndex){

		for (int i = 0; i < this.stationIDs.Count; i++) {
			if (GameData.data.stationList [this.stationIDs [i]].factionIndex == factionIndex) {
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Replaces the drifting object list with a new batch sized by type 9.
	/// </summary>
	public void CreateDriftingObjects(){
		//amount
		int total = this.GetObjectsQuantity (9); //driftingObjects

		// Existing drifting objects are discarded.
		this.driftingObjects = new List<DriftingObject> ();
		for (int i = 0; i < total; i++) {
			this.driftingObjects.Add (new DriftingObject (this));
		}
	}


	/// <summary>
	/// Appends distress signals, so repeat calls add more.
	/// </summary>
	public void CreateDistressSignals(){
		if (generalPOI == null) {
			this.generalPOI = new List<GeneralPOI> ();
		}

		int totalDistressSignals = this.GetObjectsQuantity (11);
		Coordenates c;
		for (int i = 0; i < totalDistressSignals; i++) {
			// 80% of signals, and every one in the starter sector, go to the dead zone outside the
			// sector.
			if (UnityEngine.Random.Range (1, 11) <= 8 || this.isStarterSector) {
				c = this.GetCoordsInTheDeadZone ();
			} else {
				c = this.GetCoordsForTempObjects ();
			}
			this.generalPOI.Add ((GeneralPOI)new DistressSignal (c, -1, this));//-1 default level
		}
	}


	/// <summary>
	/// Applies the desired faction when it is 0 or more; otherwise picks one by quadrant presence
	/// weights or leaves the sector uncontrolled (-1).
	/// </summary>
	void SetFactionControl (int desired){
		// Any nonnegative request is used as is.
		if (desired >= 0) {
			this.factionControl = desired;
			return;
		}
		// AsteroidRush and sparse sectors (population 5 or less) are never controlled.
		if (this.type == SectorType.AsteroidRush || this.population <= 5) {
			this.factionControl = -1; //no faction control
			return;
		}

		// 20% of PitchBlack sectors stay uncontrolled.
		if (this.type == SectorType.PitchBlack && desired < 0 && UnityEngine.Random.Range (1, 11) <= 2) {
			this.factionControl = -1; //no faction control
			return;
		}

		// Slot 6 is never filled and stays 0, so faction 6 cannot be picked here.
		int[] weight = new int[7];
		var quadInfo = this.bg.quadrant;

		//Faction = 0 to 6
		weight [0] = quadInfo.factions.presence [0];
		// Faction 1 scales with minerals, e.g. presence 50 and minerals 0.5 gives 25 + 10 = 35.
		weight [1] = (int)(quadInfo.factions.presence [1]  * this.mineralLevel + quadInfo.factions.presence [1]  * 0.2f);
		// Faction 2 scales with population, e.g. presence 40 and population 55 gives 40 × 80 / 100
		// = 32.
		weight [2] = (quadInfo.factions.presence [2] * (this.population + 25) / 100);
		weight [3] = (quadInfo.factions.presence [3]);//not parallel with popullation
		weight [4] = (quadInfo.factions.presence [4]);
		weight [5] = (quadInfo.factions.presence [5]);

		int totalWeight = 0;
		// Negative presence counts as 0.
		for (int i = 0; i < 7; i++) {
			if (weight [i] < 0) {
				weight [i] = 0; //enemies or neutral no longer must have 0%, nor negative values
			}
			totalWeight += weight [i];
		}
		// No weight at all leaves the sector uncontrolled.
		if (totalWeight == 0)
		{
			this.factionControl = -1;
			return;
		}
		// Roll 1..total, then walk the cumulative weights.
		int random = UnityEngine.Random.Range(1, totalWeight + 1);
		int newWeight = 0;

		// E.g. weights 10, 0, 5: faction 0 covers 1..10, faction 1 nothing, faction 2 covers
		// 11..15, so a roll of 12 picks 2.
		for (int i = 0; i < 7; i++) {
			if (random > newWeight && random <= (newWeight + weight [i])) {
				this.factionControl = i;
				return;
			}
			newWeight += weight [i];
		}

		this.factionControl = -1;
	}


	/// <summary>
	/// Rolls 0..sectorDensity, then adjusts by type; the flag means the sector must be populated.
	/// </summary>
	private void SetPopulation(bool populatedOnly){
		int min = 0, max = 0;
		// Integer max is exclusive, so the range is 0..sectorDensity.
		max = min + 1 + this.bg.quadrant.sectorDensity;

		this.population = UnityEngine.Random.Range (min, max);

		// Nebula and PitchBlack halve population, rounding down.
		if (this.type == SectorType.Nebula || this.type == SectorType.PitchBlack) {
			this.population /= 2;
		}

		// ShipGraveyard overrides the roll with 1..5.
		if (this.type == SectorType.ShipGraveyard) {
			this.population = UnityEngine.Random.Range (1, 6);
		}

		// Forced-populated sectors get at least 20.
		if (populatedOnly == true) {
			if (this.population < 20) {
				this.population = 20;
			}
		} else {
			// Otherwise AsteroidRush and a 10% roll empty the sector.
			if ((this.type == SectorType.AsteroidRush || UnityEngine.Random.Range (1, 101) <= 10)) {
				this.population = 0;
			}
		}
	}


	/// <summary>
	/// Links this sector, two-way, with other sectors within 7 grid units; sectorIndex must be this
	/// sector's index in GameData.data.sectors.
	/// </summary>
	public void CreateJumpGateConnections( int sectorIndex)
	{
		// Uses unjittered grid positions.
		float distanceToLink = 7;
		int connectCount = 0;
		TSector sector;
		for (int i = 0; i < GameData.data.sectors.Count; i++) {
			sector = GameData.data.sectors [i];
			// Only the other sector's limit is checked here; this sector's own limit is checked by
			// connectCount below.
			if (sector != this && 
				Vector2.Distance (new Vector2 ((float)this.x, (float)this.y), new Vector2 ((float)sector.x, (float)sector.y)) < distanceToLink &&
				sector.jumpGates.Count < sector.maxJumpGates) 
			{
				// Gates are added on both sides so travel works both ways.
				this.CreateJumpGate (i);
				sector.CreateJumpGate (sectorIndex);
				connectCount++;

			}
			// Stops once this sector has made maxJumpGates links in this call.
			if (connectCount >= this.maxJumpGates) {
				break;
			}
		}
	}


	/// <summary>
	/// Adds one gate to the given sector index; the starter sector's first gate has a fixed spot.
	/// </summary>
	public void CreateJumpGate(int connectedSectorIndex)
	{
		JumpGate jumpGate;
		// Fixed position, visible from the start and turned -40 degrees.
		if (this.jumpGates.Count == 0 && (this.x == 25 && this.y == 14)) { //starting sector
			jumpGate = new JumpGate (new Coordenates (-50, -25), connectedSectorIndex);
			jumpGate.discovered = true;
			jumpGate.yRotation = -40;
			jumpGates.Add (jumpGate);
		} else {
			// Other gates use main coordinates, so they also take up space in usedMainCoords.
			Coordenates jgCoords = GetMainCoords (false);
			jumpGate = new JumpGate (jgCoords, connectedSectorIndex);
			jumpGates.Add (jumpGate);
		}
	}


	/// <summary>
	/// Adds a random AI character to this sector and returns its index in aiChars.
	/// </summary>
	public int CreateAICharacter(int level, int factionIndex, int rank, int stationIndexToSpawn, float travelSpeed){

		AICharacter aiChar = new AICharacter ();
		// AIType 6 is used for every character made here.
		aiChar.AIType = 6; //pirates and outlaws for targetting all except bosses and guardians

		aiChar.level = level;
		// Level is floored at 3.
		if (aiChar.level < 3) {
			aiChar.level = 3;
		}
		aiChar.factionIndex = factionIndex;
		aiChar.rank = rank;
		aiChar.travelSpeed = travelSpeed;
		aiChar.name = "NPC";

		// stationIndexToSpawn is a position in stationIDs, not a station id; the character starts
		// 50 units from that station on x.
		if (stationIndexToSpawn >= 0) {
			var station = StationSystem.GetStation (this.stationIDs [stationIndexToSpawn], true);
			aiChar.posX = station.x+50;
			aiChar.posZ = station.y;
		} 
			
		if (aiChars == null) {
			this.aiChars = new List<AICharacter> ();
		}
		this.aiChars.Add (aiChar);

		// IndexOf finds the entry just added.
		return this.aiChars.IndexOf (aiChar); //AIchar index in the list
	}

	/// <summary>
	/// Stores only the character's Ind; the same one may be added more than once.
	/// </summary>
	public void AddNPC(AICharacter aiChar){
		if (this.NPCs == null) {
			this.NPCs = new List<int> ();
		}
		this.NPCs.Add (aiChar.Ind);
	}


	/// <summary>
	/// List.Remove drops only the first matching Ind.
	/// </summary>
	public void RemoveNPC(AICharacter aiChar){
		if (this.NPCs != null) {
			// A null list means nothing to remove.
			this.NPCs.Remove (aiChar.Ind);
		}
	}


	/// <summary>
	/// Picks a random foreground spot that keeps distance from the center and from every used main
	/// spot, then records it; callers get a new position even when spacing fails.
	/// </summary>
	public Coordenates GetMainCoords(bool important){
		Coordenates coords = new Coordenates (0, 0);
		coords.important = important;
		float dist;
		float distImportant = 700;
		float distNormal = 350;
		bool hasLocation = true;
		int tries = 0;
		// Edge margin: size 1 allows 100 units beyond the range, size 3 none, size 4 keeps 50
		// units inside.
		int distExtra = 150 - (this.size * 50);
		// Gives up after 300 tries and keeps the last point.
		while (hasLocation == true && tries < 300) {
			coords.x = Random.Range (this.minXRange - distExtra, this.maxXRange + distExtra);
			coords.y = Random.Range (this.minYRange - distExtra, this.maxYRange + distExtra);
			hasLocation = false;
			//space gate
			if (Vector2.Distance (new Vector2 (0, 0), new Vector2 (coords.x, coords.y)) < 150) {
				hasLocation = true;
			}
			//near any main coords
			for (int i = 0; i < usedMainCoords.Count && (hasLocation == false); i++) { //add bigger space between important object
				// Important-to-important spacing is 700, else 350, plus 100 per size step above 1;
				// e.g. size 2 gives 800 or 450.
				if (important == true && usedMainCoords [i].important == true) {
					dist = distImportant + ((this.size - 1) * 100);
				} else {
					dist = distNormal + ((this.size - 1) * 100);
				}
				if (Vector2.Distance (new Vector2 (usedMainCoords [i].x, usedMainCoords [i].y), new Vector2 (coords.x, coords.y)) < dist) {
					hasLocation = true;
				}
			}

			tries++;
			// After 50 tries spacing shrinks every try, 10 for important and 5 for normal.
			if (tries > 50) {//too close or even overlap
				distImportant -= 10;
				distNormal -= 5;
			}
		}
		// Only logs; the point is still used.
		if (tries >= 100) {
			Debug.Log ("WARNING: A Sector MAIN Location was hard to find. size: " + this.size);
		}
		if (tries >= 300) {
			Debug.Log ("WARNING: A Sector MAIN Location may be generated too close to another. size: " + this.size);
		}
		// Recorded so later picks avoid it.
		usedMainCoords.Add (coords);
		return coords;
	}


	/// <summary>
	/// Picks a point outside the playable area, used here for most distress signals; it is not
	/// recorded in usedMainCoords.
	/// </summary>
	public Coordenates GetCoordsInTheDeadZone(){
		Coordenates coordenate = new Coordenates (0, 0);
		int tries = 0;

		//distance = max sector distance from cross to outsize ship max distance
		float dist = 200 + (this.maxXRange*1.4f); //1.414f is the square radius from the cross in the center of the sector to the wall)
		// E.g. size 1: dist = 200 + 1050 = 1250 and distExt = 1150, so x is drawn from -1900..1900
		// and y from -1650..1650.
		int distExt = 400 + this.maxXRange;
		bool verifyLoop = true;
		// Repeats until the point is at least dist from the center, up to 300 tries.
		while (verifyLoop == true && tries < 300) {
			coordenate.x = Random.Range (this.minXRange - distExt, this.maxXRange + distExt);
			coordenate.y = Random.Range (this.minYRange - distExt, this.maxYRange + distExt);
			verifyLoop = (Vector2.Distance (Vector2.zero, coordenate.AsVector2) < dist);

			tries++;
			// After 20 tries the draw area grows by 30 each try to reach farther points.
			if (tries > 20) {//too close
				distExt += 30;
			}
		}
		if (tries >= 300) {
			Debug.Log ("WARNING: A Deadzone coordinates extrapolated.");
		}
		// After 300 tries the last point is returned even if still close.
		return coordenate;
	}


	/// <summary>
	/// Picks a point for temporary objects 50 units beyond the range, away from the center and from
	/// main spots; the result is not recorded.
	/// </summary>
	public Coordenates GetCoordsForTempObjects(){
		Coordenates coordenates = new Coordenates(0,0);
		int tries = 0;
		float dist = 200;
		bool verifyLoop = true;
		int distExtra = 50;

		// Same retry pattern as GetMainCoords with a 200-unit spacing.
		while (verifyLoop == true && tries < 300) {
			coordenates.x = Random.Range (this.minXRange - distExtra, this.maxXRange + distExtra);
			coordenates.y = Random.Range (this.minYRange - distExtra, this.maxYRange + distExtra);
			verifyLoop = false; //jump out

			//space gate
			if (Vector2.Distance (new Vector2 (0, 0), new Vector2 (coordenates.x, coordenates.y)) < 200) {
				verifyLoop = true;
			}

			//main items
			for (int i = 0; i < usedMainCoords.Count && (verifyLoop == false); i++) {
				if (Vector2.Distance (new Vector2 (usedMainCoords [i].x, usedMainCoords [i].y), new Vector2 (coordenates.x, coordenates.y)) < dist) {
					verifyLoop = true;
				}
			}

			tries++;
			// After 25 tries spacing shrinks by 5 per try.
			if (tries > 25) {//too close
				dist -= 5;
			}
		}
		if (tries >= 300) {
			Debug.Log ("WARNING: A drifting object may be generated too close to a main object");
		}
		// Callers should not expect later picks to avoid this point.
		return coordenates;
	}


	/// <summary>
	/// Picks a background spot away from other background spots and, if asked, from planets, and
	/// records it.
	/// </summary>
	Coordenates GetBGCoords(bool avoidPlanets){
		Coordenates coords = new Coordenates(0,0);
		// E.g. size 2: 550 from background spots and 650 from planets.
		float dist = 350 + (this.size * 100);
		//changed dist for planets
		float distPlanet = dist + 100;
		
		bool hasLocation = true;
		int tries = 0;
		// Margin is 0 for size 1 and pulls inward by 100 per step above that.
		int distExtra = 100 - (this.size * 100);

		while (hasLocation == true && tries < 300) {
			coords.x = Random.Range (this.minXRange - distExtra, this.maxXRange + distExtra);
			coords.y = Random.Range (this.minYRange - distExtra, this.maxYRange + distExtra);
			hasLocation = false;

			// Stops scanning at the first spot that is too close.
			for (int i = 0; i < usedBGCoords.Count && (hasLocation == false); i++) {
				if (Vector2.Distance (new Vector2 (usedBGCoords [i].x, usedBGCoords [i].y), new Vector2 (coords.x, coords.y)) < dist) {
					hasLocation = true;
				}
			}

			//GET ALL PLANETS
			if (hasLocation == false && avoidPlanets == true) {
				for (int i = 0; i < planets.Count; i++) {
					if (Vector2.Distance (new Vector2 (planets[i].x, planets[i].y), new Vector2 (coords.x, coords.y)) < distPlanet) {
						hasLocation = true;
					}
				}
			}

			tries++;
			// After 80 tries both spacings shrink and the area widens by 3 per try.
			if (tries > 80) {//too close
				dist -= 4;
				distPlanet--;
				distExtra += 3;
			}
		}

		if (tries >= 120) {
			Debug.Log ("WARNING: BG Location was hard to find. size: " + this.size);
		}
		if (tries >= 300) {
			Debug.Log ("WARNING: A Sector BG Location may be generated too close to another. size: " + this.size);
		}
		// Recorded even when spacing failed.
		usedBGCoords.Add (coords);
		return coords;
	}

	/// <summary>
	/// Picks a point well apart from planets only; it does not record the result.
	/// </summary>
	Coordenates GetPlanetClearCoords(){
		//we want to make extra room on the rendered screen around the planet
		//smaller sectors should generate closer planets
		Coordenates coords = new Coordenates(0,0);
		// E.g. size 2: 700 units from every planet.
		float distExtra = 500 + (this.size * 100);

		bool hasLocation = true;
		int tries = 0;
		// Margin: 50 beyond the range for size 1, 0 for size 2, inside for sizes 3 and 4.
		int distSafetyMargin = 100 - (this.size * 50);
		while (hasLocation == true && tries < 300) {
			coords.x = Random.Range (this.minXRange - distSafetyMargin, this.maxXRange + distSafetyMargin);
			coords.y = Random.Range (this.minYRange - distSafetyMargin, this.maxYRange + distSafetyMargin);
			hasLocation = false;

			// Checks all planets even after a hit.
			for (int i = 0; i < planets.Count; i++) {
				if (Vector2.Distance (new Vector2 (planets[i].x, planets[i].y), new Vector2 (coords.x, coords.y)) < distExtra) {
					hasLocation = true;
				}
			}


			tries++;
			// After 100 tries spacing shrinks by 5 per try.
			if (tries > 100) {//too close
				distExtra -= 5;
			}
		}

		if (tries >= 300) {
			Debug.Log ("WARNING: A Planet Location may be generated too close to another. sector size: " + this.size);
		}
		// Planets created here go into planets, so the next call avoids them.
		return coords;
	}


	/// <summary>
	/// Picks an attack fleet spot away from stations and at least 400 from the center, loosening
	/// the station distance on each failure.
	/// </summary>
	public Coordenates GetCoordsForAttackFleet(){
		Coordenates coordinates = new Coordenates (0, 0);
		// System.Random here leaves UnityEngine.Random's sequence untouched.
		System.Random rand = new System.Random ();
		Station station = null;
		float distToStation = 1000;

		bool hasLocation = true;
		// Station distance starts at 1000 and drops by 10 per failed try; once it reaches 100 the
		// loop ends and the last point is returned whatever its spacing.
		while (hasLocation == true && distToStation > 100) {
			coordinates.x = rand.Next (this.minXRange - 100, this.maxXRange + 100);
			coordinates.y = rand.Next (this.minYRange - 100, this.maxYRange + 100);
			hasLocation = false;

			//distance to stations
			for (int i = 0; i < this.stationIDs.Count; i++) {
				station = GameData.data.stationList [this.stationIDs [i]];
				if(Vector2.Distance (new Vector2 (station.x, station.y), coordinates.AsVector2) < distToStation){
					hasLocation = true;
				}
			}

			//distance to the spacegate so the enemy spawn point isn't too close to the hub or anything
			if(Vector2.Distance (Vector2.zero, coordinates.AsVector2) < 400){
				hasLocation = true;
			}

			// Both the station check and the center check lower the station distance.
			if (hasLocation == true) {
				distToStation -= 10;
			}
		}

		return coordinates;
	}



	//cleanCoords is to avoid the center of the sector
	public Vector2 GetCleanCoordenates(bool avoidPosition, Vector3 pos){
		// Picks a point in the sector range, optionally 250 or more from pos.
		Vector2 coords = new Vector2();
		// World z maps to the sector's y axis.
		Vector2 p = new Vector2 (pos.x, pos.z);

		bool isValid = false;
		// Loops without a try limit until a point fits.
		while (isValid == false) {
			coords.x = Random.Range (this.minXRange, this.maxXRange);
			coords.y = Random.Range (this.minYRange, this.maxYRange);
			if (avoidPosition) {

				if (Vector2.Distance (coords, p) < 250) {
					isValid = false;
				} else {					
					isValid = true;
				}
					
			} else {
				isValid = true;
			}
		}


		return coords;
	}


	/// <summary>
	/// Returns the 2D pick as a world point at height 0.
	/// </summary>
	public Vector3 GetCleanCoordenatesV3(bool avoidPosition, Vector3 pos){
		Vector2 coords = GetCleanCoordenates (avoidPosition, pos);
		return new Vector3 (coords.x, 0, coords.y);
	}


		/// <summary>
		/// Picks a random station, not destroyed and not hostile to the faction, and returns a
		/// docking spot or its position; Vector3.zero means none.
		/// </summary>
		public Vector3 GetDestination_Station(int faction){
		//get stations that can serve faction 
		Station station = null;
		List <int> stations = new List<int>();
				
		// Collects positions in stationIDs, not station ids.
		for (int i = 0; i < this.stationIDs.Count; i++) {
			station = GameData.data.stationList [this.stationIDs [i]];
			int stationFaction = station.factionIndex;
			if (FactionDB.GetRel (faction, stationFaction) >= 0 && !station.destroyed) {
				// Relation 0 or more counts as usable.
				stations.Add (i);
			}
		}

		//choose one station
		if (stations.Count > 0) {
			// Maps the chosen list position back to its station.
			int rdStation = stations [UnityEngine.Random.Range (0, stations.Count)];
			station = GameData.data.stationList [this.stationIDs[rdStation]];
			// Uses a docking area when the station's control exists, otherwise the station's map
			// position at height 0.
			if(station.dockingControl != null){
				return station.dockingControl.GetRandomDockingArea ();
			}else{
				return new Vector3 ((float)station.x, 0 ,(float)station.y);
			}
		}
		// Vector3.zero is also the sector center.
		return Vector3.zero;
	}


	/// <summary>
	/// Picks a random debris field center; Vector3.zero means there is none.
	/// </summary>
	public Vector3 GetDestination_DebrisField(){ 
		//get a debris field
		DebrisField debris = null;
				
		// debrisFields may be null before generation.
		if (this.debrisFields != null && this.debrisFields.Count >= 1) {
			debris = this.debrisFields [UnityEngine.Random.Range (0, this.debrisFields.Count)];
		}

		// Reached when the list is null or empty.
		if (debris == null) {
			return Vector3.zero;
		} 
		return new Vector3 ((float)debris.centerX, 0, (float)debris.centerY);
	}


	/// <summary>
	/// Same pick for asteroid fields; this one needs asteroidFields created first.
	/// </summary>
	public Vector3 GetDestination_AsteroidField(){ 
		//get a asteroid field
		AsteroidField asteroid = null;

		// Returns zero below when the list is empty.
		if (this.asteroidFields.Count >= 1) {
			asteroid = this.asteroidFields [UnityEngine.Random.Range (0, this.asteroidFields.Count)];
		}

		if (asteroid == null) {
			return Vector3.zero;
		} 
		return new Vector3 ((float)asteroid.centerX, 0, (float)asteroid.centerY);
	}


	/// <summary>
	/// Makes a target past a random sector edge for ships leaving the sector.
	/// </summary>
	public Vector3 GetDestination_LeavingSector( Vector3 startPos ){ 
		//create a random destination outside the sector
		Vector3 destination = startPos;
				
		// Range 1..4 picks left, right, bottom or top.
		int rdSide = UnityEngine.Random.Range( 1, 5 );
		if (rdSide == 1) { //left
			destination.x -= 6500;
			destination.z =  UnityEngine.Random.Range (this.minYRange, this.maxYRange);
		}
		if (rdSide == 2) { //right
			destination.x += 6500;
			destination.z =  UnityEngine.Random.Range (this.minYRange, this.maxYRange);
		}
		if (rdSide == 3) { //bottom
			destination.x = UnityEngine.Random.Range ( this.minXRange, this.maxXRange );
			destination.z -= 6500;
		}
		if (rdSide == 4) { //top
			destination.x = UnityEngine.Random.Range ( this.minXRange, this.maxXRange );
			destination.z += 6500;
		}
		// The clamp pulls the 6500 step back to at most 500 past the edge, e.g. a size 1 left exit
		// ends at x = -1250.
		destination.x = Mathf.Clamp( destination.x, minXRange - 500, maxXRange + 500 );
		destination.z = Mathf.Clamp( destination.z, minYRange - 500, maxYRange + 500 );

		return destination; 
	}



	/// <summary>
	/// Respawns scavenged debris fields based on play time; fields within 600 units of avoidPlayer
	/// stay scavenged.
	/// </summary>
	public void UpdateDebrisFields (Transform avoidPlayer){
		//Since this is done nowhere in the game before, we dont want some debris field to be avaiable lr
		Vector3 pos = Vector3.zero;
		// Without a player transform every field is a candidate.
		if (avoidPlayer != null) {
			pos = avoidPlayer.position;
		}
		if (this.debrisFields != null) {
			// First call only starts the timer, as no time has passed.
			if (this.timeCountOnLastDebrisFieldRefresh == 0) {//first run, timer
				this.timeCountOnLastDebrisFieldRefresh = GameData.timePlayed;
			}
			// One pass per full 180 seconds, up to 5; e.g. 500 seconds gives 2.
			int qtTries = (int)((GameData.timePlayed - this.timeCountOnLastDebrisFieldRefresh) / 180); //180 is 3 min, 1 try new debris field every 3 min of gameplay
			if (qtTries > 5) {
				qtTries = 5;
			}

			// Each pass gives each scavenged field a 12% chance to return.
			for (int t = 0; t < qtTries; t++) {
				for (int i = 0; i < this.debrisFields.Count; i++) { //not in the loop below since there is "continue" and this is extremelly fast
					var debris = this.debrisFields [i]; //DebrisField
					if (debris.scavenged == true && UnityEngine.Random.Range (1, 101) <= 12) {
						// Fields near the player stay empty so the player does not see them
						// reappear.
						if (avoidPlayer == null || Vector3.Distance (debris.posV3, pos) > 600) {
							debris.scavenged = false;
							if (debris.debrisFieldControl != null) {
								debris.debrisFieldControl.ShowEffects ();
							}
						}
					}
				}
			}

			// Timer moves only after at least one pass, so shorter gaps add up over calls.
			if (qtTries > 0) {
				this.timeCountOnLastDebrisFieldRefresh = GameData.timePlayed;
			}
		}
	}


	/// <summary>
	/// Rolls the sector type; the second parameter is the requested faction, not the field of the
	/// same name.
	/// </summary>
	private void RandomizeSectorType(bool populatedOnly, int factionControl){
		//standard sector generation
		int min = 1;
		int max = 101;
		// Populated sectors roll 15..87, ruling out ShipGraveyard and AsteroidRush.
		if (populatedOnly == true) {
			min = 15;
			max = 88;
		}
		// A requested faction caps the roll at 87, ruling out AsteroidRush.
		if (factionControl >= 0) {
			max = 88;
		}
		int type = UnityEngine.Random.Range (min, max);

		// Full 1..100 roll: ShipGraveyard 14%, Normal 40%, Nebula 15%, PitchBlack 18%,
		// AsteroidRush 13%.
		if (type <= 14) {
			this.type = SectorType.ShipGraveyard;
		} 
		if (type > 14 && type <= 54) { //40%
			this.type = SectorType.Normal;
		} 
		if (type > 54 && type <= 69) { //15%
			this.type = SectorType.Nebula;
		} 
		if (type > 69 && type <= 87) { //18%
			this.type = SectorType.PitchBlack;
		} 
		if (type > 87 ) { //13%
			this.type = SectorType.AsteroidRush;
		}


		//no nebula below lvl 10 (too shocking for a newbie)
		if (this.level <= 10 && this.type == SectorType.Nebula) {
			// Nebula at level 10 or lower becomes Normal, so those sectors are Normal more often.
			this.type = SectorType.Normal;
		}

	}

	//is player at the limit and direction? return Vector2.zero means no, Vector2(1, 0) means right and Vector2(0, -1) means top
	public Vector2 PosChange(Vector3 pos, int plus){
		// Returns -1, 0 or 1 per axis for a position beyond the range plus the margin.
		Vector2 v = new Vector2 (0, 0);
		// x is checked against the X range and z against the Y range.
		if (pos.x < this.minXRange - plus) {
			v.x = -1;
		}
		if (pos.x > this.maxXRange + plus) {
			v.x = 1;
		}
		if (pos.z < this.minYRange - plus) {
			v.y = -1;
		}
		if (pos.z > this.maxYRange + plus) {
			v.y = 1;
		}
		return v;
	}

	//how many ships would be spawned to the sector
	public int GetSectorShipDensity(){
		// E.g. population 50 gives 20 + 1 = 21 ships, 10 in a Nebula.
		int shipsDensity = (int)(population * 0.4f);
		if (population > 3) {
			shipsDensity += 1;
		}
		// Nebula halves and AsteroidRush divides by 5, rounding down.
		if (this.type == SectorType.Nebula) { //nebula sucks some random chars
			shipsDensity /= 2;
		}
		if (this.type == SectorType.AsteroidRush) { //Asteroid Rush has a lot of shutle chars and police only, so lets get those characters
			shipsDensity /=  5;
		}
		return shipsDensity;
	}


	//compares Fog instances.
	public bool DestroyFOWTile( FOWTile fowTile){ 
		// Matches by reference and removes the first match.
		for (int i=0; i<this.fow.Count; i++){
			if (this.fow [i] == fowTile) {
				this.fow.RemoveAt (i);

				// Removing the last tile runs the full-explore reward once, as later calls find
				// nothing.
				if (this.fow.Count == 0) {
					this.ExploreFullSector ();
				}
				return true;
			}
		}
		return false;
	}

	//iterates the FOWTIle.x and FOWTile.y
	public bool DestroyFOWTile(int tileX, int tileY){
		// Matches by tile coordinates, as used for the starter sector's fixed tiles.
		for (int i=0; i<this.fow.Count; i++){
			if (this.fow [i].x == tileX && this.fow [i].y == tileY) {
				this.fow.RemoveAt (i);

				// Same full-explore rule as the other overload.
				if (this.fow.Count == 0) {
					this.ExploreFullSector ();
				}
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Grants exploration deeds, reputation, a sound and XP when the last fog tile is removed.
	/// </summary>
	void ExploreFullSector(){
		float perkBonus = 0;
		GameData.data.AddDeed("FullyExploredSector");
		if (this.size == 1) {
			GameData.data.AddDeed("FullyExploredVerySmallSector");
		}
		if (this.size == 2) {
			GameData.data.AddDeed("FullyExploredSmallSector");
		}
		if (this.size == 3) {
			GameData.data.AddDeed("FullyExploredMediumSector");
		}
		if (this.size == 4) {
			GameData.data.AddDeed("FullyExploredLargeSector");
			//Alpha Contents
			if (this.type == SectorType.Nebula) {
				PerkDB.AcquirePerk (203); //Starfarer
			}
		}

		// Reputation is 2, or 6 for AsteroidRush and 8 for Nebula.
		int rep = 2;


		SoundSys.PlaySound (17, true);//UI DONE

		// Perk bonus adds 50% XP for AsteroidRush and 150% for Nebula.
		if (this.type == SectorType.AsteroidRush) {
			perkBonus = 0.5f;
			rep += 4;
		} else if (this.type == SectorType.Nebula) {
			perkBonus = 1.5f;
			rep += 6;
		}

		PChar.ExplorerUp (this.level+4, rep, 0f);
		SideInfo.AddMsg (ColorSys.cyan + "<b>" + Lang.Get (6, 67) + "</b></color>");

		if (PChar.Char.level < PChar.maxLevel) {
			// E.g. size 2, level 10: 400 + 1300 + 500 = 2200, or 5500 in a Nebula.
			float xpEarned = 400+(325*sizeSqr)+(this.level*50);
			xpEarned = xpEarned + (xpEarned*perkBonus);

			PChar.EarnXP (xpEarned, 2, this.level);
			SideInfo.AddMsg (xpEarned.ToString ("0") + " " + Lang.Get (5, 252));
		}
	} 

	//====
	public void ClearAsteroidField (AsteroidField astField) {
		// Null input is logged and skipped.
		if (astField == null) {
			Debug.Log ("ERROR: Null Asteroid Field");
			return;
		}

		if (astField.asteroidFieldControl != null) {
			astField.asteroidFieldControl.UpdateLabelBar ();
		}

		//CSE
		SoundSys.PlaySound (5, true);
		SideInfo.AddMsg (ColorSys.cyan + "<b>" + Lang.Get (6, 5, Lang.Get (5, 166)) + "</b></color>");
		GameData.data.AddDeed ("ClearedAsteroidField");

		//XP
		if (PChar.Char.level < PChar.maxLevel) {
			// E.g. field size 100 at level 10: 300 + 140 × 5 = 1000.
			float xpEarned = 300 + ((40 + astField.size) * (this.level * 0.5f));
			float xpEarned_original = xpEarned;

			// EarnXP returns the amount given, which is compared with the requested amount.
			xpEarned = PChar.EarnXP (xpEarned, 3, this.level);
			string xpColor = ColorSys.silver;
			// Under 20% of the requested XP is shown in gray.
			if (xpEarned < xpEarned_original * 0.2f) { //20%
				xpColor = ColorSys.mediumGray;
			}

			SideInfo.AddMsg (xpColor + xpEarned.ToString ("0") + "</color> " + Lang.Get (5, 322)); //EXP
		}
	}



	public int GetObjectsQuantity(int objType){
		// Returns how many objects of a kind to make; the type codes are listed per branch, and
		// unknown codes give 0.
		int objectsQt = 0;

		// Population is read as 0..100 here; values above 100 give negative terms in the debris
		// formula.
		int popMod = this.population;

		// Stations: 0..2 plus one per 50 population, fewer in PitchBlack and Nebula, none in
		// AsteroidRush or ShipGraveyard.
		if (objType == 1) { //station (always preserve some space, either MAIN or OTHER space!
			objectsQt = UnityEngine.Random.Range (0, 3) + (popMod / 50);
			if (this.type == SectorType.PitchBlack) {
				objectsQt = UnityEngine.Random.Range (0, 2) + (popMod / 70);
			}
			if (this.type == SectorType.Nebula) {
				objectsQt = UnityEngine.Random.Range (0, 2) + (popMod / 80);
			}
			if (this.type == SectorType.AsteroidRush || this.type == SectorType.ShipGraveyard) {
				objectsQt = 0;
			}

			// When existing stations plus the roll exceed size, the count is set to size itself.
			if (objectsQt + this.stationIDs.Count > this.size) {
				objectsQt = this.size; // one station always already exists
			}

		}

		// Asteroid fields scale with minerals.
		if (objType == 2) { //asteroid field
			objectsQt = UnityEngine.Random.Range (3, 7); //default 3, 7
			// E.g. minerals 0.5 and roll 4: (int)2 + (int)2 = 4.
			objectsQt = (int)((float)objectsQt * this.mineralLevel) + (int)(this.mineralLevel * 4);
			if (this.type == SectorType.AsteroidRush) {
				objectsQt = 0;
			}
			if (this.type == SectorType.ShipGraveyard){
				//info is not available, lets just make something random
				objectsQt = UnityEngine.Random.Range(1, 11) <= 3 ? 1 : 0; 
			}
			// Capped at sizeSqr + 1, e.g. 5 for size 2.
			if (objectsQt > (this.sizeSqr + 1)) {
				objectsQt = this.sizeSqr + 1;
			}

		}

		// Debris fields grow as population falls.
		if (objType == 3) {  // -> debris fields
			// E.g. population 20: 1..3 plus 4, capped to sizeSqr; ShipGraveyard adds 12 with no
			// cap.
			objectsQt = UnityEngine.Random.Range (1, 4) + ((100 - popMod) / 20);
			if (this.type == SectorType.ShipGraveyard){
				objectsQt += 12;
			}else if (objectsQt > this.sizeSqr) {
				objectsQt = this.sizeSqr;
			}
		}


		// Marauder hideouts: 2..3, 2..5 in PitchBlack, 1..3 in Nebula, none in AsteroidRush, 30%
		// for one in ShipGraveyard, capped at sizeSqr.
		if (objType == 4) { // -> hideout (marauder)
			objectsQt = UnityEngine.Random.Range (2, 4); //2 - 3
			if (this.type == SectorType.PitchBlack) {
				objectsQt = UnityEngine.Random.Range (2, 6); //2 - 5 (more hideouts when pitch black)
			}
			if (this.type == SectorType.Nebula) {
				objectsQt = UnityEngine.Random.Range (1, 4); //1 - 3 
			}
			if (this.type == SectorType.AsteroidRush) {
				objectsQt = 0;
			}
			if (this.type == SectorType.ShipGraveyard){
				objectsQt = (UnityEngine.Random.Range(1, 11) <= 3) ? 1 : 0;
			}
			if (objectsQt > this.sizeSqr) {
				objectsQt = this.sizeSqr;
			}
		}

		// Mercenary hideouts follow the same pattern with their own ranges and cap.
		if (objType == 5) { // -> hideout (final mission/merc)
			objectsQt = UnityEngine.Random.Range (0, 3); //0 - 2 
			if (this.type == SectorType.PitchBlack) {
				objectsQt = UnityEngine.Random.Range (2, 5); //2 - 4 (more hideouts when pitch black)
			}
			if (this.type == SectorType.Nebula) {
				objectsQt = UnityEngine.Random.Range (2, 4); //2 - 3 
			}
			if (this.type == SectorType.AsteroidRush) {
				objectsQt = 0;
			}
			if (this.type == SectorType.ShipGraveyard){
				objectsQt = (UnityEngine.Random.Range(1, 11) <= 3) ? 1 : 0;
			}
			if (objectsQt > this.sizeSqr) {
				objectsQt = this.sizeSqr;
			}

		}

		// Nebula clouds: 5..15, none in PitchBlack and 30% none elsewhere except ShipGraveyard,
		// capped at 5 × sizeSqr.
		if (objType == 6) { // clouds
			objectsQt = UnityEngine.Random.Range (5, 16);
			if  (this.type == SectorType.PitchBlack || (UnityEngine.Random.Range(1, 11) <= 3 && this.type != SectorType.ShipGraveyard)) {
				objectsQt = 0;
			}
			if (objectsQt > (this.sizeSqr * 5)) {
				objectsQt = this.sizeSqr * 5;
			}

		}

		// Big asteroids: 5..12, 20% none, +15 in AsteroidRush, halved in ShipGraveyard, capped at
		// sizeSqr + 3.
		if (objType == 7) { 
			//big asteroids
			objectsQt = UnityEngine.Random.Range (5, 13);
			if (UnityEngine.Random.Range (1, 11) <= 2) { //no big asteroids
				objectsQt = 0;
			}
			if (this.type == SectorType.AsteroidRush) {
				objectsQt += 15;
			}
			if (this.type == SectorType.ShipGraveyard){
				objectsQt /= 2;
			}
			if (objectsQt > (this.sizeSqr+3)) {
				objectsQt = this.sizeSqr+3;
			}
		}

		// Background asteroids: a minerals-based factor times a size-based base.
		if (objType == 8) { 
			//background asteroids
			float randMod = this.sizeSqr + 5;
			// AsteroidRush uses 5 × sizeSqr instead of sizeSqr + 5; ShipGraveyard halves the base.
			if (this.type == SectorType.AsteroidRush) { //always some asteroids on the background
				randMod = this.sizeSqr * 5;
			}
			if (this.type == SectorType.ShipGraveyard){
				randMod /= 2f;
			}
			// Float roll minerals..2×minerals times the base, rounded; e.g. size 2, minerals 0.8:
			// base 9 gives 7..14.
			objectsQt = (int)Mathf.RoundToInt ( UnityEngine.Random.Range (this.mineralLevel, this.mineralLevel * 2) * randMod);
			// Minerals of 0.7 or more double the count plus 2, capped at 2.5 × sizeSqr + 5 (15 for
			// size 2).
			if (this.mineralLevel >= 0.7f) { //heavy bg asteroid
				objectsQt = objectsQt * 2 + 2;
				if (objectsQt > (this.sizeSqr * 2.5f + 5)) { 
					objectsQt = (int)(this.sizeSqr * 2.5f + 5);
				}

			} else { //limited bg asteroids
				// Poorer sectors get none below 0.15 minerals or on a 40% roll, and are capped at
				// sizeSqr + 5.
				if (this.mineralLevel < 0.15f || UnityEngine.Random.Range (1, 11) <= 4) { //no bg asteroids
					objectsQt = 0;
				}
				if (objectsQt > this.sizeSqr + 5) {
					objectsQt = this.sizeSqr + 5;
				}
			}
				
		}

		// Drifting objects: size+2..sizeSqr+3, e.g. 3..4 for size 1.
		if (objType == 9) { 
			//drifting objects
			objectsQt =  UnityEngine.Random.Range (this.size + 2, this.sizeSqr + 4);
			// Population under 5 uses 3×size..sizeSqr+9 instead, then AsteroidRush adds 8 and
			// ShipGraveyard 4, capped at 2 × sizeSqr + 5.
			if (population < 5) {
				objectsQt = UnityEngine.Random.Range (this.size * 3, this.sizeSqr + 10);
			}
			if (this.type == SectorType.AsteroidRush) { //lots of dying miners sending distress signals
				objectsQt += 8;
			}
			if (this.type == SectorType.ShipGraveyard){
				objectsQt += 4;
			}
			if (objectsQt > (this.sizeSqr * 2 + 5)) {
				objectsQt = this.sizeSqr * 2 + 5;
			}
		}

		// Background debris fields only in ShipGraveyard, sizeSqr+4..sizeSqr+7.
		if (objType == 10) { 
			//background debris fields
			objectsQt = 0; //default
			if (this.type == SectorType.ShipGraveyard){
				objectsQt = UnityEngine.Random.Range(this.sizeSqr + 4, this.sizeSqr + 8);
			}
		}


		// Distress signals: 0..2×size, plus 1 in ShipGraveyard.
		if (objType == 11) { 
			//distress signal
			objectsQt =  UnityEngine.Random.Range (0, this.size * 2 + 1);
			if (this.type == SectorType.ShipGraveyard){
				objectsQt++;
			}
		}

		// Callers subtract existing counts from some results, so these are targets, not always
		// additions.
		return objectsQt;
	}


	/// <summary>
	/// Builds a colored, localized type label; Normal sectors give an empty string.
	/// </summary>
	public string GetTypeString(){
		string typeString = "";
		if (this.type == SectorType.Nebula) {
			typeString = ColorSys.infoText2 + "<b>" + Lang.Get (5, 77) + "</b></color>\n";
		}
		if (this.type == SectorType.AsteroidRush) {
			typeString = ColorSys.infoNeg + "<b>" + Lang.Get (5, 78) + "</b></color>\n";
		}
		if (this.type == SectorType.PitchBlack) {
			typeString = ColorSys.infoText2 + "<b>" + Lang.Get (5, 79) + "</b></color>\n";
		}
		if (this.type == SectorType.ShipGraveyard) {
			typeString = ColorSys.infoText2 + "<b>" + Lang.Get (5, 168) + "</b></color>\n";
		}

		// Undiscovered sectors show no type.
		if (this.discovered) {
			return typeString;
		}
		return "";
	}

	/// <summary>
	/// Maps minerals to one of five localized bands, or "?" when neither discovered nor in sensor
	/// range.
	/// </summary>
	public string GetMineralString (bool inSensorRange){
		if (!this.discovered && !inSensorRange) {
			return ColorSys.mediumGray + "?</color>";
		}

		// Cast truncates, so 0.209 gives 20, the lowest band.
		int level = (int)(this.mineralLevel * 100);

		if (level <= 20) {
			return ColorSys.mediumGray + Lang.Get (5, 82) + "</color>";
		} else if (level >= 21 && level <= 40) {
			return ColorSys.gray + Lang.Get (5, 83) + "</color>";
		} else if (level >= 41 && level <= 60) {
			return ColorSys.silver + Lang.Get (5, 84) + "</color>";
		} else if (level >= 61 && level <= 80) {
			return ColorSys.infoPos2 + Lang.Get (5, 85) + "</color>";
		} else if (level >= 81) {
			return ColorSys.infoPos + Lang.Get (5, 86) + "</color>";
		} 
		return "ERROR";
	}


	/// <summary>
	/// Share of fog tiles removed, as localized percent text.
	/// </summary>
	public string GetTotalExplored(){
		// Same tile count as the fog grid loop, e.g. 9 × 7 = 63 for size 1.
		float totalTiles = (this.fowXtiles + 1) * (this.fowYtiles + 1);
		float currTiles = 0;
		// Without fog data the sector shows as 0% explored.
		if (this.fow == null) {
			currTiles = totalTiles;
		} else {
			currTiles = (float)this.fow.Count;
		}

		// E.g. 10 of 63 tiles left gives 84.1%.
		return Lang.Get (5, 257, "<b>" + ((1 - (currTiles / totalTiles)) * 100).ToString ("0.#") + "%</b>");
	}

	/// <summary>
	/// Maps population to one of seven localized bands, from 2 or less up to 101 and above.
	/// </summary>
	public string GetPopulationRank(){
		if (this.population <= 2) {
			return ColorSys.darkGray + Lang.Get (5, 87) + "</color>";
		} else if (this.population >= 3 && this.population <= 20) {
			return ColorSys.mediumGray + Lang.Get (5, 88) + "</color>";
		} else if (this.population >= 21 && this.population <= 40) {
			return ColorSys.gray + Lang.Get (5, 89) + "</color>";
		} else if (this.population >= 41 && this.population <= 60) {
			return ColorSys.silver + Lang.Get (5, 90) + "</color>";
		} else if (this.population >= 61 && this.population <= 80) {
			return ColorSys.infoPos2 + Lang.Get (5, 91) + "</color>";
		} else if (this.population >= 81 && this.population <= 100) {
			return ColorSys.infoPos + Lang.Get (5, 92) + "</color>";
		} else if (this.population >= 101) {
			return ColorSys.cyan + Lang.Get (5, 93) + "</color>";
		} 
		return "ERROR";
	}




	//OTHER
	public string GetInfoString(Transform playerTrans){
		// Builds the sector tooltip: discovered stations with level and reputation, then
		// discovered asteroid and debris field counts, then quest text.
		var s = "";
		var c = "";
		Station station;
		int isStationDiscovered = 0;
				
		// Stations missing from StationSystem are skipped.
		for (int i = 0; i < this.stationIDs.Count; i++) {
			station = StationSystem.GetStation (this.stationIDs [i], false);
			if (station != null) {
				if (station.discovered == true) {
					isStationDiscovered++;
					c = c + ColorSys.cyan + "\n"+station.stationName + " [" + station.level + "]</color> - " + PChar.GetRepName (station.factionIndex);
				}
			}
		}
		s = Lang.Get (5, 94) + ": <b>" + isStationDiscovered + "</b>" + c;
		
		// The station counter is reused for asteroid fields and then debris fields.
		isStationDiscovered = 0;

		if (this.asteroidFields != null) {
			for (int i = 0; i < this.asteroidFields.Count; i++) {
				if (this.asteroidFields [i].discovered == true) {
					isStationDiscovered++;
				}
			}
		}
		s = s + "\n" + Lang.Get (5, 95) + ": <b>" + isStationDiscovered + "</b>";


		isStationDiscovered = 0;
		if (this.debrisFields != null) {
			for (int i = 0; i < this.debrisFields.Count; i++) {
				if (this.debrisFields [i].discovered == true) {
					isStationDiscovered++;
				}
			}
		}
		s = s + "\n" + Lang.Get (5, 383) + ": <b>" + isStationDiscovered + "</b>";

		//quests
		s += QuestDB.GetQuestsInSector (this, playerTrans);
				
		// Quest text from QuestDB is appended last.
		return s;
	}

	/// <summary>
	/// True when one of this sector's gates points at otherSector; the other sector must also have
	/// at least one gate.
	/// </summary>
	public bool GetJumpGateConnection (TSector otherSector)
	{
		// Early out when either side has no gates.
		if (this.jumpGates.Count == 0 || otherSector.jumpGates.Count == 0) {
			return false;
		}

		for (int i = 0; i < this.jumpGates.Count; i++) {
			// Reference comparison against the sector stored at the gate's index.
			if (GameData.data.sectors [this.jumpGates[i].connectedSector] == otherSector) {
				return true;
			}
		}
		return false;
	}

	//type: 0 == planet, 1 == asteroid field, 2 == big asteroid, 3 == debris field, 4 == jump gate, 5 == hideout, 6 == ancient ruin
	public Coordenates GetRandomLocationByType(int type, int par, out int index, System.Random rand){
		// index stays -1 except for a found hideout.
		index = -1;
		Coordenates coords = new Coordenates (0, 0);
		// A random point is always drawn first and kept when the chosen kind has no objects, so
		// rand advances the same either way.
		coords.x = rand.Next (this.minXRange, this.maxXRange);
		coords.y = rand.Next (this.minYRange, this.maxYRange);

		if (type == 0 && this.planets.Count > 0) {
			PlanetData planet = this.planets [rand.Next (0, this.planets.Count)];
			coords.x = planet.x;
			coords.y = planet.y;
		}

		if (type == 1 && this.asteroidFields.Count > 0) {
			AsteroidField asteroidField = this.asteroidFields [rand.Next (0, this.asteroidFields.Count)];
			coords.x = asteroidField.centerX;
			coords.y = asteroidField.centerY;
		}

		if (type == 2 && this.bigAsteroids.Count > 0) {
			BigAsteroid bigAsteroid = this.bigAsteroids [rand.Next (0, this.bigAsteroids.Count)];
			coords.x = bigAsteroid.centerX;
			coords.y = bigAsteroid.centerY;
		}

		if (type == 3 && this.debrisFields.Count > 0) {
			DebrisField debris;
			// par 1 takes the field nearest the object tagged "Player"; if none is within 3000,
			// field 0 is used.
			if (par == 1) { //closest to the player
				Vector3 playerPos = GameObject.FindGameObjectWithTag ("Player").transform.position;
				int closestIndex = 0;
				float closestDist = 3000;
				for (int i = 0; i < this.debrisFields.Count; i++) {
					float dist = Vector3.Distance (playerPos, new Vector3 ((float)this.debrisFields [i].centerX, 0, (float)this.debrisFields [i].centerY));
					if (dist < closestDist) {
						closestDist = dist;
						closestIndex = i;
					}
				}
				debris = this.debrisFields [closestIndex];
			} else {
				debris = this.debrisFields [rand.Next (0, this.debrisFields.Count)];
			}
			coords.x = debris.centerX;
			coords.y = debris.centerY;
		}

		if (type == 4 && this.jumpGates.Count > 0) {
			JumpGate jumpGate = this.jumpGates [rand.Next (0, this.jumpGates.Count)];
			coords.x = jumpGate.x;
			coords.y = jumpGate.y;
		}

		if (type == 5 && this.hideouts.Count > 0) {
			Hideout hideout = null;
			// Takes the first hideout of the matching type (par -1 means any) that still has AI
			// characters, not a random one.
			for (int i = 0; i < this.hideouts.Count; i++) {
				if (par == -1 || (int)this.hideouts [i].type == par) {
					if (this.hideouts [i].aiChars.Count > 0) {
						hideout = this.hideouts [i];
						index = i;
						break;
					}
				}
			}
			if (hideout == null) {
				Debug.LogWarning ("ERROR: Can't find hideout");
			} else {
				coords.x = hideout.centerX;
				coords.y = hideout.centerY;
			}
		}

		if (type == 6 && this.generalPOI.Count > 0) {
			// Uses the first AncientRuin in generalPOI.
			GeneralPOI ruin = this.generalPOI.Find (obj => obj is AncientRuin);
			if (ruin != null) {
				coords.x = ruin.centerX;
				coords.y = ruin.centerY;
			}
		}

		return coords;
	}

	//MODE == -2 is stations of factionControl, -1 == all stations, any other int is for a faction.
	public Station GetStation(int faction, Station avoidStation){
		// -2 maps to the controlling faction; -1 matches any faction.
		if (faction == -2) {
			faction = this.factionControl;
		}

		Station station = null;

		// Returns the first matching station in stationIDs order that is neither avoidStation nor
		// destroyed.
		for (int i = 0; i < this.stationIDs.Count; i++) {
			station = GameData.data.stationList [this.stationIDs [i]];
			if ( station.factionIndex == faction || faction == -1) {
				if (station != avoidStation) {
					if (!station.destroyed) {
						return station;
					}
				}
			}
		}
		return null;
	}


	/// <summary>
	/// Counts hideouts of a type; active means at least one AI character remains.
	/// </summary>
	public int GetHideoutQuantity(HideoutType type, bool activeOnly){
		int q = 0;
		for (int i = 0; i < this.hideouts.Count; i++) {
			if (this.hideouts [i].type == type) {
				if (activeOnly == false || this.hideouts [i].aiChars.Count > 0) {
					q++;
				}
			}
		}
		return q;
	}

	//WARNING: RANDOM INDEX 
	public int GetRandomHideoutIndex(HideoutType type, bool activeOnly){
		// Builds a list of matching hideout positions and picks one at random.
		List <int> hideoutList = new List<int> ();
		for (int i = 0; i < this.hideouts.Count; i++) {
			if (this.hideouts [i].type == type) {
				if (activeOnly == false || this.hideouts [i].aiChars.Count > 0) {
					hideoutList.Add (i);
				}
			}
		}

		// -1 means no match.
		if (hideoutList.Count <= 0) {
			return -1;
		}
		return hideoutList [UnityEngine.Random.Range (0, hideoutList.Count)];
	}


	//SED QUESTION
	public bool VerifyFactionControl(){
		// Returns true when control changed: uncontrolled and independent sectors never change
		// here.
		if (this.factionControl <= 0) { //no control (-1) or independent control (0)
			return false;
		}
		Station station = null;
		int newFactionControl = -1;//alien faction


		// Any living station of the controller keeps control; otherwise the last living station in
		// list order decides.
		for (int i = 0; i < this.stationIDs.Count; i++) {
			station = GameData.data.stationList [this.stationIDs [i]];
			if (station != null && station.destroyed == false) {
				if (station.factionIndex == this.factionControl) {
					return false; //still ok
				} 
				newFactionControl = station.factionIndex;
			}
		}
		// With no living stations control falls to -1, and all attacks end because the owner
		// changed.
		this.factionControl = newFactionControl;
		if (this.attackers != null && this.attackers.Count > 0) { //limpa ataques - troca de dono
			this.attackers.Clear ();
		}
		return true;
	}

}
