/*
 * Turns an AsteroidData record into a live asteroid, with HP, scale and mass set from its size
 * multiplier at Start. Every 0.2 seconds it checks the player's distance to show the minimap icon
 * and to enable or disable its visuals, or to destroy itself in rush mode. On death it reports to
 * its field or cluster, grants XP and loot, and spawns effects. AsteroidField keeps a count of
 * remaining asteroids that refills over play time, and AsteroidData rolls its type and lazily
 * generates loot for GetLootString.
 */
using UnityEngine;
using System.Collections.Generic;

public class Asteroid : Entity {

	public AsteroidData asteroidData;
	public int level = 1;
	public int asteroidFieldIndex = -1;
	public bool asteroidRush;
	public bool soloMode = true;
	public AsteroidCluster cluster;

	private bool active;

	private Transform tf;
	private Transform Player;
	private float timeCount = 0;
	private GameObject minimapIcon;
	private SpaceShip playerSS; //space-ship
	private Vector3 angularVel;
	private CameraControl cameraControl;
	public const int baseAsteroidBonus = 6;

	// Use this for initialization
	protected override void Start () {
		tf = transform;
		base.Start();

		// HP grows with level and then scales with size; for example, level 2 gives 470, and a
		// multiplier of 1.5 makes it 705.
		baseHP = 400 + level * 35;
		baseHP = (int)((float)baseHP * asteroidData.sizeMultiplier);

		this.transform.localScale *= asteroidData.sizeMultiplier;

		rb.mass = asteroidData.sizeMultiplier * 1.8f;

		currHP = baseHP;

		if (minimapIcon == null)
			CreateMinimapIcon();

		
        Player = GameObject.FindGameObjectWithTag("Player").transform;
		this.playerSS = Player.GetComponent<SpaceShip>();
		this.cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraControl>();

		this.angularVel = Random.insideUnitSphere * 0.5f;
		// Enable does its work here because active is still false, so the child visual is shown
		// and the random spin applied once.
		Enable();
		this.active = true;
	}




	
	// Update is called once per frame
	void Update () {
		
		if (Player != null) {
			timeCount += Time.deltaTime;
			if (timeCount >= 0.2f) { //Every X seconds
				
				float dist = Vector3.Distance(tf.position, Player.position);
				// The icon shows within the scanner range or within 80 units, whichever is larger.
				if (dist < playerSS.stats.scannerPower * 1.0f || dist < 80) {
					
					ShowMapIcon(true);
				}
				else
					ShowMapIcon(false);

				if (!this.asteroidRush) {
					// Zooming out widens the range; zoomLevel 2 gives 450 units.
					if (dist < 250 + this.cameraControl.zoomLevel * 100) //Enable things if close
						Enable();
					else
						Disable();
				}
				else {
					// Rush asteroids are never disabled, only destroyed once they are beyond 1100
					// units.
					if (dist > 1100)
						Destroy(this.gameObject);
				}
				
				timeCount = 0;
			}
		}
	}

	public void ShowMapIcon(bool condition) {
		if (minimapIcon != null)
			minimapIcon.SetActive(condition);
	}

	public override void Apply_Damage(float dmg, TDamage tDmg, DamageType dmgType, Vector3 point, Transform dmgDealer, WeaponImpact impact) {

        // Bonus damage is multiplied by the player's asteroid bonus, or by the constant 6 for any
        // other dealer.
        if (dmgType == DamageType.AsteroidBonus && dmgDealer != null) {
            if (dmgDealer.CompareTag("Player")) {
                dmg *= PChar.asteroidBonus;
            } else {
                dmg *= baseAsteroidBonus;
            }
        }

		base.Apply_Damage (dmg, tDmg, dmgType, point, dmgDealer, impact);
	}


	private void CreateMinimapIcon() {
		GameObject minimap_obj;
		
		minimap_obj = (GameObject) Instantiate(ObjManager.GetObj("Icons/MinimapIcon"), tf.position, new Quaternion(0,0,0,0));
		minimap_obj.transform.SetParent(tf);
		minimap_obj.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_TintColor", new Color(0.1f, 0.1f, 0.1f));
		minimap_obj.transform.GetChild(0).localScale = new Vector3(8,8,1);
		minimap_obj.transform.GetChild(0).localPosition = new Vector3(0,-2,0);

		if(this.tf.localScale.x > 1) {
			// A larger asteroid gets a larger icon; localScale.x of 3 doubles it.
			minimap_obj.transform.localScale *= (1 + (this.tf.localScale.x/3));
		}


		
		minimapIcon = minimap_obj;
		minimapIcon.SetActive(false);
	}


	
	public void Enable(){
		if (!this.active) {
			this.tf.GetChild(0).gameObject.SetActive(true);

			// The stored spin is reapplied each time the asteroid is re-enabled.
			rb.angularVelocity = angularVel;
			
			this.active = true;
		}
	}

	public void Disable(){
		if (this.active) {
			this.tf.GetChild(0).gameObject.SetActive(false);
			
			this.active = false;
		}
	}

	public override void Die() {

		// Only asteroids that belong to a field or a cluster update GameManager's counts.
		if(asteroidFieldIndex >= 0 || cluster != null)
			GameManager.instance.DestroyAsteroid(this.asteroidFieldIndex, this.cluster);

		// This is the player's share of total HP; at 0.6 the player gets 60% of the XP value, and
		// under 0.2 nothing is granted.
		float shotsToDestroy = this.dmgByPlayer / base.baseHP;
		if(shotsToDestroy >= 0.2f) {
			PChar.EarnXP(shotsToDestroy * this.GetXPValue(), 3, level);
			GameManager.instance.GetComponent<LootSystem>().DropMiningLoot(transform.position, asteroidData, level);
		}

		if(destroyFX != null) {
			GameObject dfx = (GameObject) Instantiate(destroyFX, transform.position + new Vector3(0, 2, 0), new Quaternion(0,0,0,0));
			dfx.transform.localScale *= 0.5f + transform.lossyScale.x;
			dfx.GetComponent<AudioSource>().volume = SoundSys.SFXvolume;
			dfx.GetComponent<AudioSource>().enabled = SoundSys.SFXvolume > 0.0f;
		}
		
		base.Die();
	}

	public float GetXPValue() {
		// Level 5 with a multiplier of 1 gives 40 × 1.2 = 48.
		return 40 * this.asteroidData.sizeMultiplier * (1.0f + level * 0.04f);
	}

	/// <summary>
	/// Empty override, so collisions trigger no base handling.
	/// </summary>
	public override void OnCollisionEnter(Collision collision) {}

	protected override void ShowFX(Vector3 point, int impactMode, bool soundEnabled) {
		if (impactMode == 2) {
			// The effect is turned toward the asteroid, pushed 0.5 along that direction, then
			// flipped to face outward.
			Transform fx = GameManager.instance.SpawnFX(ObjectType.AsteroidHitFX, point, soundEnabled);
			fx.localScale = Vector3.one;
			fx.LookAt(this.transform);
			fx.Translate(0, 0, 0.5f);
			fx.Rotate(0, 180, 0);
		}
		else
			base.ShowFX(point, impactMode, soundEnabled);
		
	}
}

[System.Serializable]
public class AsteroidField {
	public int centerX;
	public int centerY;
	[Tooltip ("70 to 270")]
	public int size;
	public int asteroidsLeft;
	public bool discovered;
	public bool cleared;

	public List<CrystalData> crystals;
	public int fieldGroupIndex;

	public float timeCountOnLastRefresh;

	[System.NonSerialized]
	public AsteroidFieldControl asteroidFieldControl;
	
	public AsteroidField(Coordenates coords, int size, float mineralLevel) {
		this.centerX = coords.x;
		this.centerY = coords.y;
		this.size = size;
		// The starting count is half the field size, and that is also the cap used by refresh.
		this.asteroidsLeft = size / 2;
		this.crystals = new List<CrystalData>();

		// Rolls 1 to 3 crystals, since the integer upper bound is exclusive, each placed within a
		// radius of size around the center.
		int c = Random.Range(1, 4);
		Vector2 randPosV2;
		CrystalData crystalData;
		for(int i = 0; i < c; ++i) {
			crystalData = new CrystalData();
			crystalData.id = i;
			randPosV2 = Random.insideUnitCircle * size;
			crystalData.x = (int)(randPosV2.x + centerX);
			crystalData.y = (int)(randPosV2.y + centerY);
			crystalData.type = AsteroidData.ChoseType(mineralLevel);
			crystals.Add(crystalData);
		}
	}

	public Vector3 posV3 {
		get { return new Vector3(centerX, 0, centerY); }
	}

	public void RefreshAsteroids() {
		// A zero timestamp is treated as never refreshed.
		if(timeCountOnLastRefresh == 0)
			timeCountOnLastRefresh = GameData.timePlayed;

		// Counts whole 120-second periods; 600 seconds gives t = 5, which adds 2 asteroids.
		// Resetting the timestamp drops the leftover time.
		int t = (int) ((GameData.timePlayed - timeCountOnLastRefresh) / 120);

		if(t >= 2) {
			if(asteroidsLeft < size / 2)
				asteroidsLeft += t / 2;

			if(asteroidsLeft > size / 2)
				asteroidsLeft = size / 2;

			timeCountOnLastRefresh = GameData.timePlayed;
		}
	}

	public bool ReduceAsteroid(int amount=1) {
		// The margin is 5% of the starting count, with a minimum of 3; size 270 gives 7.
		int margin = Mathf.RoundToInt((size / 2.0f) * 0.05f);
		if (margin < 3) margin = 3;

		asteroidsLeft -= amount; //Reduce the count
		if (asteroidsLeft < 0) asteroidsLeft = 0;
		
		// Returns true only the first time the count reaches the margin.
		if (asteroidsLeft <= margin) {
			if(!cleared) {
				cleared = true;
				
				return true; //Return true to complete the mission (if any goal)
			}
			else
				return false;
		}
		else
			return false;
	}
}

[System.Serializable]
public class CrystalData {
	public int id;
	public int x;
	public int y;
	public int type;
}

[System.Serializable]
public class AsteroidCluster {
	public int x;
	public int y;
	public int asteroidsLeft;

	public AsteroidCluster(int newX, int newY, int initialQnt) {
		this.x = newX;
		this.y = newY;
		this.asteroidsLeft = initialQnt;
	}
}

[System.Serializable]
public class AsteroidData {
	public int x;
	public int y;
	[Tooltip ("visual model, 1 to 3")]
	public int model;
	[Tooltip ("type 0 == blue, 1 == red, 2 == green")]
	public int type;
	public int[] lootData; // [0][1][2][3][4][5] minerals and [6] crystal

	/// <summary>
	/// Each new instance rolls its own multiplier between 0.4 and 3.0.
	/// </summary>
	public float sizeMultiplier = Random.Range(0.4f, 3.0f);
	
	public AsteroidData(float newX, float newY, float mineralLevel) {
		this.x = (int) newX;
		this.y = (int) newY;
		this.type = ChoseType(mineralLevel);
		// The integer range yields model 0, 1 or 2.
		this.model = Random.Range(0, 3);
	}

	public void Validate() {
		// Loot is regenerated from the current sector when it is missing or too short.
		if(lootData == null || lootData.Length < 7)
            GenerateLoot(GameData.data.GetCurrentSector().level);
	}

	private void GenerateLoot(int level) {
		int[] loot = new int[7];

		float mineralLevel = GameData.data.GetCurrentSector().mineralLevel;
		// Level 40 with mineralLevel 0.5 gives max 5, so between 2 and 5 items, then scaled down
		// for small asteroids and clamped to 1 to 8.
		int max = (int)(level / 20.0f + mineralLevel * 3.0f + 2);
		int howMany = Random.Range(max/2, max + 1);
		howMany = 1 + (int)((howMany-1) * (this.sizeMultiplier / 2.5f));
		howMany = Mathf.Clamp(howMany, 1, 8);
		int lootId = 0;
		for(int i = 0; i < howMany; i++) {
			lootId = Mining.DefineMetalLootType(level, mineralLevel); // From 0 to 4 (excluding 5)
			loot[lootId]++;
		}
		
		int howManyCrystals = 10 + (int)(Random.Range(1, 31) + mineralLevel * 30);
		// Keeps 40% of the roll and scales the other 60% by size/3; a roll of 35 at size 3 stays
		// 35.
		howManyCrystals = (int)(howManyCrystals * 0.4f + (int)(howManyCrystals * 0.6f * (this.sizeMultiplier/3)));
		loot[6] = howManyCrystals;

		if(loot[6] < 5) loot[6] = 5;
		if(loot[6] > 80) loot[6] = 80;
		this.lootData = loot;
	}

	public static int ChoseType(float mineralLevel) {
		// At mineralLevel 1, green has a 20% chance, and red gets a 40% roll only if the green
		// roll fails.
		if(mineralLevel >= 0.4f && Random.Range(1, 101) <= 20 * mineralLevel) // Probability of a green asteroid
			return 2; //Green (rare)
		else if (mineralLevel >= 0.2f && Random.Range(1, 101) <= 40 * mineralLevel) // Probability of a Red asteroid
            return 1; //Red
        else
			return 0; //Blue
	}

	public string GetLootString(int skill, int asteroidAnalyzer) {
		//Return a string with the minerals and crystals in the asteroid, depending on your skill level
		this.Validate();
		string t = "", perText;
		int itemId = 0;
		int total = 0;
		// The total of the mineral slots is the denominator for the shown percentages.
		for(int n = 0; n < 6; n++)
			total += lootData[n];

		// Analyzer level 2 lists minerals, and level 3 also shows their exact percentages.
		if(asteroidAnalyzer >= 2) {
			t += "\n" + ColorSys.gray + Lang.Get (0, 202) + ":</color>";

			for(int m = 0; m < 5; m++) {
				if(lootData[m] > 0) {
					if(asteroidAnalyzer >= 3)
						perText	= ((float)lootData[m] / (float)total * 100.0f).ToString("0");
					else perText = "??";
					
					// A mineral whose skill requirement is unmet is listed with its percentage but
					// with its name hidden.
					if(skill >= Mining.VerifyRequiste(this.type, m)) {
						itemId = Mining.GetMetalItemID(this.type, m);
						t += "\n(" + perText + "%) " + ItemDB.GetItemNameModified(itemId, 1);
					}
					else {
						t += "\n(" + perText + "%) <b>?</b>";
					}
				}
			}
		}

		// CRYSTAL
		t += ColorSys.gray + "\n" + Lang.Get (0, 152) + ":</color>";
		itemId = Mining.GetMetalItemID(this.type, 6);
		if(skill >= Mining.VerifyRequiste(this.type, 6)) {
			// Crystal count plus half the skill feeds the presence rank.
			int crystalQntPresenceNeeded = this.lootData[6] + (skill / 2); //0 to 100+
			t += "\n" + ItemDB.GetItemNameModified(itemId, 1) + ": <b>" + Mining.GetCrystalPresenceRank(crystalQntPresenceNeeded) + "</b>";
		}
		else {
			t += "\n" + ItemDB.GetItemNameModified(itemId, 1) + ": <b>" + ColorSys.infoNeg + Lang.Get(5, 87) + "</color></b>";
		}
		

		return t;
	}
}
