/*
 * Reveals an asteroid field on the minimap and switches its crystals by the player's distance.
 * Start caches the player ship, the Asteroids and Crystals children and the info panel, and builds
 * the label bar at once if the field is already discovered. Ten times a second, Update lets a perk
 * or the scanner range call Discover, which builds the label bar and posts a message only the
 * first time. A shorter range also shows the crystals, and leaving that range hides them.
 */
using UnityEngine;
using UnityEngine.UI;

//THIS CONTROLS THE GENERATION OF THE ASTEROIDS AND THE RESOURCES ON THOSE ASTEROIDS. 
//THE GENERATION IS DONE USING THE SAVED ASTEROID FIELD INFO. 

public class AsteroidFieldControl : MonoBehaviour
{
    public AsteroidField asteroidField;
    public int discoveryXP;
    public int level;

    private GameObject labelBar;
    private GameObject minimapIconGO;
    private GameObject Player;
    private SpaceShip ss;
    private float timeCount = 0.1f;
    private float updateTime = 0.1f;
    private Transform asteroidFieldsGroup;
    private Transform crystalsGroup;
    /// <summary>
    /// Mirrors whether the crystals group is shown, so SetActive runs only when that state changes.
    /// </summary>
    private bool active = true;
    private InfoPanelControl ipc;


    //>>>UNITY FUNCTIONS<<<

    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        ss = Player.GetComponent<SpaceShip>();
        asteroidFieldsGroup = transform.Find("Asteroids");
        crystalsGroup = transform.Find("Crystals");

        ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
        
        if (asteroidField.discovered)
        {
            CreateLabelBar();
        }

        // With this false, the first in-range tick switches the crystals group on.
        active = false;
        asteroidFieldsGroup.gameObject.SetActive(true);
    }





    //--FUNCTIONS--

    public void Discover(bool xpEnabled)
    {
        // Repeated calls from Update return here, so the label bar and the message are made only
        // once.
        if (asteroidField.discovered)
        {
            return;
        }

        CreateLabelBar();

        asteroidField.discovered = true;

        string s = Lang.Get(6, 4, Lang.Get(5, 166));
        ipc.ShowWarning(s, 3, true);
        SideInfo.AddMsg(s);

        //XP
        if (xpEnabled)
        {
            PChar.EarnXP(discoveryXP, 2, level);
        }

        if (PChar.Char.level >= 2)
            PChar.ShowTutorial(9, false);
    }


    // Update is called once per frame
    void Update()
    {
        if (Player == null) return;


        //10 actions per second

        timeCount -= Time.deltaTime;
        if (timeCount <= 0)
        {
            //Chekc the perk
            if (!asteroidField.discovered && PChar.Char.SK[27] == 1)
            {
                Discover(false);
            }


            float distance = Vector3.Distance(transform.position, Player.transform.position);
            //Check the scanner range for Asteroid Fields

            if (distance < ss.stats.scannerPower * 1f * (1f + PChar.SKMod(9)) + asteroidField.size)
            {
                Discover(true);
            }

            // Example: ship class 2 and size 50 give 200 + 140 + 50 = 390.
            if (distance < 200 + ss.shipClass * 70 + asteroidField.size)
            {
                Discover(true);

                ShowAsteroids();
            }
            else
            {
                HideAsteroids();
            }

            timeCount = updateTime;
        }
    }


    private void ShowAsteroids()
    {
        if (!active)
        {
            crystalsGroup.gameObject.SetActive(true);
            active = true;
        }
    }


    private void HideAsteroids()
    {
        if (active)
        {
            crystalsGroup.gameObject.SetActive(false);
            active = false;
        }
    }


    //>>>FUNCTIONS<<<

    public void UpdateLabelBar()
    {
        // Needs labelBar, so call it only after CreateLabelBar; a cleared field's name is dimmed
        // to dark gray.
        if(!asteroidField.cleared)
        {
            labelBar.transform.GetChild(0).Find("TextName").GetComponent<Text>().text = ColorSys.silver + Lang.Get(5, 166) + "</color>";
        }
        else
        {
            labelBar.transform.GetChild(0).Find("TextName").GetComponent<Text>().text = ColorSys.darkGray + Lang.Get(5, 166) + "</color>";
        }
        
    }


    //Labelbar
    void CreateLabelBar()
    {
        Transform minimapObjects = 
            GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp").Find("Objects");

        labelBar = Instantiate(ObjManager.GetObj("MinimapLabelBar"), minimapObjects);
        labelBar.GetComponent<MinimapLabelControl>().owner = transform;
        labelBar.GetComponent<MinimapLabelControl>().SetPosition();


        //Minimap icon
        minimapIconGO = Instantiate(ObjManager.GetObj("Icons/AsteroidFieldIcon"), transform);
        // Integer Random.Range excludes its maximum, so the angle is 1 to 358 degrees.
        minimapIconGO.transform.localEulerAngles = new Vector3(0, Random.Range(1, 359), 0);

        UpdateLabelBar();
    }

}
