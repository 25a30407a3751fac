/*
 * Runs the animated demo scene. A static counter switches between two modes on each load: the
 * first load uses mode 2, the next mode 1, and so on. Mode 1 is a battle: in an arena or open
 * starfield, chosen by a 50% roll, sixteen random ships spawn, then two more every
 * battleModeUpdateTime seconds while fewer than maxShips exist, with the maximum level rising by 1
 * per tick up to 50. Mode 2 is travel: a level-30 lead ship that the camera follows, twelve
 * escorts in two diagonal lines and background asteroids. StartDemo runs 0.01 s after Start,
 * replaces GameData.data with fresh predefined data and silences sound effects.
 */
using UnityEngine;

public class DemoControl : MonoBehaviour
{
    public GameObject loadingText;
    public GameObject mainMenuPanel;
    public GameObject cameras;
    public GameObject arena;
    public GameObject invisibleArena;
    public GameObject starfield;
    [HideInInspector]
    public Transform followTarget;
    private GameManager gm;
    private Transform spaceshipsGroup;
    public int maxShips = 20;
    public float battleModeUpdateTime = 4f;
    private float count = 4f;
    private int nextMaxLevel = 2;
    /// <summary>
    /// Static, so it keeps its value across scene reloads; this is what makes the modes alternate.
    /// </summary>
    private static sbyte demoMode = 1;

    private void Awake()
    {
        demoMode += 1;
        if (demoMode == 3)
        {
            demoMode = 1;
        }
        Time.timeScale = 1f;
        SoundSys.SetSFXVolume(0f);
    }

    private void Start()
    {
        base.Invoke("StartDemo", 0.01f);
    }

    private void StartDemo()
    {
        if (this.loadingText != null)
        {
            this.loadingText.SetActive(false);
        }
        this.gm = GameManager.instance;
        this.spaceshipsGroup = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Spaceships").transform;
        GameData.data = new GameDataInfo();
        this.gm.GetComponent<GameData>().GetPredefinedData();
        PChar.Char = GameData.data.character;
        if (demoMode == 1)
        {
            if (UnityEngine.Random.Range(1, 11) <= 5)
            {
                this.arena.SetActive(true);
                this.invisibleArena.SetActive(false);
                this.starfield.SetActive(false);
            }
            else
            {
                this.arena.SetActive(false);
                this.invisibleArena.SetActive(true);
                this.starfield.SetActive(true);
            }
            for (int i = 0; i < 0x10; i++)
            {
                // Integer Random.Range excludes its upper bound, so positions fall within x
                // -150..99 and z -75..50.
                this.SpawnShip(2, UnityEngine.Random.Range(0, 6), new Vector3((float)UnityEngine.Random.Range(-150, 100), 0f, (float)UnityEngine.Random.Range(-75, 0x33)), false, null);
            }
            this.cameras.transform.Find("Camera").GetComponent<CameraControl>().zoomLevel = 0;
            this.count = this.battleModeUpdateTime;
        }
        if (demoMode == 2)
        {
            this.arena.SetActive(false);
            this.invisibleArena.SetActive(false);
            this.starfield.SetActive(true);
            AICharacter aiChar = new AICharacter();
            aiChar.shipData = new SpaceShipData();
            aiChar.shipData.shipModelID = 0x14;
            this.SpawnShip(30, 0, new Vector3(0f, 0f, 0f), true, aiChar);
            // Reads back the ship that SpawnShip just assigned as the camera target, so the
            // starfield follows it.
            this.followTarget = this.cameras.GetComponent<FollowPosition>().target;
            if (this.cameras.transform.Find("Starfield"))
            {
                this.cameras.transform.Find("Starfield").GetComponent<Starfield>().SetTarget(this.followTarget);
            }
            // Escort j sits at (-13j, 0, 3j), so j=2 gives (-26, 0, 6); the second loop mirrors
            // this on the other side.
            for (int j = 1; j < 7; j++)
            {
                this.SpawnShip(14, 0, new Vector3((float)(-13 * j), 0f, (float)(3 * j)), false, null);
            }
            for (int k = 1; k < 7; k++)
            {
                this.SpawnShip(14, 0, new Vector3((float)(13 * k), 0f, (float)(-3 * k)), false, null);
            }
            this.cameras.transform.Find("Camera").GetComponent<CameraControl>().zoomLevel = 1;
            this.SpawnMainMenuBackground();
            this.count = 2f;
        }
    }

    /// <summary>
    /// Returns the stored faction and saves the next one, which wraps to 0 on reaching
    /// FactionDB.count-1. With a count of 7 the sequence is 0 to 5, then 0 again.
    /// </summary>
    private int GetShipsFaction()
    {
        int @int = PlayerPrefs.GetInt("TravelDemoNextFaction", 0);
        int num2 = @int + 1;
        if (num2 >= (FactionDB.count - 1))
        {
            num2 = 0;
        }
        PlayerPrefs.SetInt("TravelDemoNextFaction", num2);
        return @int;
    }

    private void SpawnMainMenuBackground()
    {
        {
            BackgroundAsteroid asteroid;
            int i = 0;
            while (i < 6)
            {
                // Six asteroid groups along a diagonal, 1500 units apart starting at 500, each 500
                // units below the play plane; i=2 is centred at (3500, -500, 3500).
                asteroid = new BackgroundAsteroid(500 + (i * 0x5dc), 500 + (i * 0x5dc),
                                                  UnityEngine.Random.Range(400, 600),
                                          UnityEngine.Random.Range(1200, 2000));
                Vector3 position = new Vector3((float)asteroid.centerX, -500f, (float)asteroid.centerY);
                Object.Instantiate<GameObject>(this.gm.BackgroundAsteroidsBase, position, Quaternion.Euler(0f, 0f, 0f)).GetComponent<BackgroundAsteroidsControl>().backgroundAsteroid = asteroid;
            i++;
            }
        }
    }

    private void Update()
    {
        if (demoMode == 1)
        {
            this.UpdateBattleMode();
        }
        if (demoMode == 2)
        {
            this.UpdateTravelMode();
        }
    }

    private void UpdateTravelMode()
    {
        this.count -= Time.deltaTime;
        if (this.count <= 0f)
        {
            this.count = 2f;
        }
    }

    private void UpdateBattleMode()
    {
        this.count -= Time.deltaTime;
        if (this.count <= 0f)
        {
            if (this.spaceshipsGroup.childCount < this.maxShips)
            {
                // Levels are drawn from 1 to nextMaxLevel inclusive. Two ships are added per tick
                // even if that takes the count one past maxShips.
                this.SpawnShip(UnityEngine.Random.Range(1, this.nextMaxLevel + 1), UnityEngine.Random.Range(0, 6), Vector3.zero, false, null);
                this.SpawnShip(UnityEngine.Random.Range(1, this.nextMaxLevel + 1), UnityEngine.Random.Range(0, 6), Vector3.zero, false, null);
            }
            this.count = this.battleModeUpdateTime;
            this.nextMaxLevel++;
            if (this.nextMaxLevel > 50)
            {
                this.nextMaxLevel = 50;
            }
        }
    }

    /// <summary>
    /// A negative faction becomes random. A zero position becomes a random point except in mode 2,
    /// where the lead ship must stay at the origin. With followShip set, the spawned ship becomes
    /// the camera's follow target.
    /// </summary>
    private void SpawnShip(int level, int factionIndex, Vector3 pos, bool followShip, AICharacter aiChar)
    {
        if (factionIndex < 0)
        {
            factionIndex = UnityEngine.Random.Range(0, 6);
        }
        if ((pos == Vector3.zero) && (demoMode != 2))
        {
            pos = new Vector3((float)UnityEngine.Random.Range(-150, 100), 0f, (float)UnityEngine.Random.Range(-75, 0x33));
        }
        if (followShip)
        {
            this.cameras.GetComponent<FollowPosition>().target = this.gm.SpawnDemoShip(pos, level, factionIndex, demoMode, aiChar);
        }
        else
        {
            this.gm.SpawnDemoShip(pos, level, factionIndex, demoMode, aiChar);
        }
    }
}
