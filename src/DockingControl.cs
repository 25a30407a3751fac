/*
 * Handles one station's docking trigger and its minimap presence. Every 0.1 s, Update checks
 * whether the station gets discovered, through skill flags and reputation or when the player's
 * scanner range covers it. Discover then marks the station, builds its minimap label and icon, and
 * announces the find. Every 2 s the label and icon are recolored by reputation. Trigger enter and
 * exit set and clear DockingUI.station and PlayerControl.inStationRange, which DockingUI relies
 * on, and friendly NPCs that enter are handed station services.
 */
using UnityEngine;
using UnityEngine.UI;

public class DockingControl : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before Start, because Start, Update and every trigger handler read it.
    /// </summary>
    public Station station;

    /// <summary>
    /// Granted only when Discover gets xpEnabled true, which happens only on proximity discovery in
    /// Update.
    /// </summary>
    public int discoveryXP;

    /// <summary>
    /// Overwritten in Awake with this object's own Collider. InsideDockingArea compares raycast
    /// hits against it.
    /// </summary>
    public Collider dockingCollider;

    InfoPanelControl infoPanelControl;
    DockingUI dockingUI;

    GameObject labelBar;
    /// <summary>
    /// Stays null when Awake finds no MainCanvas, and Update then does nothing.
    /// </summary>
    GameObject Player;
    SpaceShip playerSS;
    /// <summary>
    /// Both labelBar and minimapIcon exist only after CreateLabelBar runs. AdjustLabelColors
    /// returns early until then.
    /// </summary>
    GameObject minimapIcon;

    MenuControl menuControl;

    /// <summary>
    /// Looked up on the parent. When it is null, OnTriggerEnter treats the station as non-hostile
    /// and skips the NPC target check.
    /// </summary>
    AIStationControl aisc;

    /// <summary>
    /// Period in seconds of the discovery check. updateTime2 is the period of the label recoloring.
    /// </summary>
    float updateTime = 0.1f;
    float updateTime2 = 2;

    /// <summary>
    /// Both countdowns start at 0, so the first Update runs both checks at once.
    /// </summary>
    float timeCount = 0;
    float timeCount2 = 0;

    void Awake()
    {
        // If no MainCanvas-tagged object exists, all lookups are skipped and Player stays null.
        if (GameObject.FindGameObjectWithTag("MainCanvas") != null)
        {
            dockingCollider = GetComponent<Collider>();
            dockingUI = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("StationDocking").GetComponent<DockingUI>();
            aisc = transform.parent.GetComponent<AIStationControl>();
            infoPanelControl = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("InfoPanel").GetComponent<InfoPanelControl>();
            menuControl = GameObject.FindGameObjectWithTag("EscMenu").GetComponent<MenuControl>();
            Player = GameObject.FindGameObjectWithTag("Player");
            playerSS = Player.GetComponent<SpaceShip>();
        }
    }

    void Start()
    {
        if (station == null)
            Debug.LogError("ERROR: Station not set! DockingControl script");

        // Discovered stations get their label here. Undiscovered ones get it later from Discover.
        if(station.discovered)
            CreateLabelBar();
    }

    /// <summary>
    /// Returns at once if the station is already discovered, so repeated calls have no effect.
    /// Otherwise it marks the station, creates the label, shows a warning and a side message, and
    /// can award XP. A Workshop uses a different type string and also calls PChar.ExplorerUp with
    /// level + 1.
    /// </summary>
    public void Discover(bool xpEnabled)
    {
        if (station.discovered)
            return;

        station.discovered = true;

        CreateLabelBar();

        string typeString = Lang.Get(5, 170);

        if (station is Workshop)
        {
            typeString = Lang.Get(5, 366);
            //workshop discovering is replaced by lvl +1
            PChar.ExplorerUp(station.level + 1, 1, 0f);
        }

        string infoStr = Lang.Get(6, 4, typeString);
        GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>().ShowWarning(infoStr, 3, true); ;
        SideInfo.AddMsg(infoStr);

        if(xpEnabled)
            PChar.EarnXP(discoveryXP, 2, station.level);
        
        if (PChar.Char.level >= 2)
            PChar.ShowTutorial(9, false);
    }

    void Update()
    {
        if (Player == null)
            return;

        timeCount -= Time.deltaTime;
        if (timeCount <= 0)
        {
            // Three independent routes lead to discovery in one pass. Once one succeeds, later
            // Discover calls return immediately.
            if(!station.discovered)
            {
                // With skill slot 28 set, stations of positive rank or of faction index 0 are
                // discovered without XP.
                if (PChar.Char.SK[28] == 1)
                {
                    if (PChar.GetRepRank(station.factionIndex) > 0 || station.factionIndex == 0)
                        Discover(false);
                }

                //auto discover for hostile ones
                if (PChar.Char.SK[24] == 1)
                {
                    if (PChar.GetRepRank(station.factionIndex) < 0)
                        Discover(false);
                }

                // Range is scannerPower * 1.15 * (1 + SKMod(9)). For example, scannerPower 1000
                // and SKMod 0.2 give 1000 * 1.15 * 1.2 = 1380 units. Only this route awards XP.
                if (Vector3.Distance(transform.position, Player.transform.position) < playerSS.stats.scannerPower * 1.15f * (1 + PChar.SKMod(9)))
                    Discover(true);
            }
            timeCount = updateTime;
        }

        timeCount2 -= Time.deltaTime;
        if (timeCount2 <= 0)
        {
            AdjustLabelColors();
            timeCount2 = updateTime2;
        }
    }

    /// <summary>
    /// Picks a docking point for callers. With no children it returns 80 units ahead or behind on z
    /// with equal odds, since the int Random.Range excludes its upper bound and yields 1 or 2.
    /// Otherwise it returns a random child's position.
    /// </summary>
    public Vector3 GetRandomDockingArea()
    {
        if (transform.childCount == 0)
        {
            if (Random.Range(1, 3) == 1)
                return transform.position + new Vector3(0, 0, 80);
            else
                return transform.position + new Vector3(0, 0, -80);
        }
        else
            return transform.GetChild(Random.Range(0, transform.childCount)).position;
    }

    /// <summary>
    /// The label goes under the minimap's Objects container and follows this transform as its
    /// owner.
    /// </summary>
    void CreateLabelBar()
    {
        Transform parent = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp").Find("Objects");
        labelBar = Instantiate(ObjManager.GetObj("MinimapLabelBar"), parent);
        labelBar.GetComponent<MinimapLabelControl>().owner = transform;
        labelBar.GetComponent<MinimapLabelControl>().SetPosition();

        labelBar.transform.GetChild(0).Find("TextName").GetComponent<Text>().text = station.stationName + " [" + station.level + "]";

        minimapIcon = Instantiate(ObjManager.GetObj("Icons/MinimapStationIcon"), transform.position, Quaternion.identity);
        minimapIcon.transform.GetChild(0).localScale = new Vector3(100, 100, 1);
        // The icon is parented to the station's parent, not to this transform, which keeps it out
        // of the children that GetRandomDockingArea uses as docking points.
        minimapIcon.transform.SetParent(transform.parent);

        AdjustLabelColors();
    }

    /// <summary>
    /// Refreshes the "name [level]" text after a rename or level change. Before discovery no label
    /// exists, so it returns.
    /// </summary>
    public void SetLabelName()
    {
        if (!station.discovered)
            return;

        labelBar.transform.GetChild(0).Find("TextName").GetComponent<Text>().text = station.stationName + " [" + station.level + "]";
    }

    void AdjustLabelColors()
    {
        if (labelBar == null || minimapIcon == null)
            return;

        Color textColor = ColorSys.colNeutral;

        // Checks run in order and later ones override: neutral by default, then negative or
        // positive rank, then faction 0 with perk 305.
        if (PChar.GetRepRank(station.factionIndex) < 0)
            textColor = ColorSys.colInfoNeg;
        if (PChar.GetRepRank(station.factionIndex) > 0)
            textColor = ColorSys.colInfoPos;
        if (station.factionIndex == 0 && PChar.HasPerk(305)) //disguised spy
            textColor = ColorSys.colInfoNeg;

        labelBar.transform.GetChild(0).Find("TextName").GetComponent<Text>().color = textColor;

        // The icon material gets the same tint, so the label and the icon always match.
        minimapIcon.transform.GetChild(0).GetComponent<Renderer>().material.SetColor("_TintColor", textColor);
    }

    /// <summary>
    /// Tests only the horizontal footprint. The ray starts at y = 200 above the point's x and z and
    /// travels 300 units down, so it covers y from 200 to -100. It hits only layer 13, including
    /// triggers. The result is true only if the first hit is this docking collider.
    /// </summary>
    public bool InsideDockingArea(Vector3 point)
    {
        int lMask = 1 << 13;
        point = new Vector3(point.x, 200, point.z);
        RaycastHit hit;
        if (Physics.Raycast(point, Vector3.down * 300, out hit, 300, lMask, QueryTriggerInteraction.Collide))
        {
            if (hit.collider == dockingCollider)
                return true;
        }

        return false;
    }

    void OnTriggerEnter(Collider other)
    {
        Transform entityTrans = other.transform;
        // Hits on child objects tagged "Collider" are resolved to their owning entity, so the tag
        // checks below apply to the ship itself.
        if (entityTrans.CompareTag("Collider"))
            entityTrans = entityTrans.GetComponent<ColliderControl>().ownerEntity.transform;

        // Entries are ignored while the docking screen is already open.
        if (entityTrans.CompareTag("Player") && !dockingUI.dockingPanel.activeSelf)
        {
            // The player counts as in range in Tournament mode, when there is no station AI, or
            // when the station's ship does not consider the player an enemy. Setting
            // dockingUI.station is what DockingUI later docks to.
            if (GameData.data.gameMode == (int)GameMode.Tournament || aisc == null || (aisc.ss != null && !aisc.ss.ffSys.TargetIsEnemy(playerSS.ffSys)))
            {
                infoPanelControl.ShowText(1, "", "");
                dockingUI.station = station;
                Player.GetComponent<PlayerControl>().inStationRange = true;
                PChar.ShowTutorial(22, false);
            }
        }

        if (entityTrans.CompareTag("NPC"))
        {
            // NPCs that the station AI is targeting now or has queued next get no services.
            if (aisc == null || (aisc.target != entityTrans && aisc.nextTarget != entityTrans))
            {
                AIControl ai = entityTrans.GetComponent<AIControl>();
                // Services require a relation of at least 0 between the station's faction and the
                // NPC's faction.
                if (FactionDB.GetRel(station.factionIndex, ai.Char.factionIndex) >= 0)
                {
                    ai.StationAIServices(station);

                    if (ai is AIMercenary)
                        (ai as AIMercenary).StationDockingReached(this);
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        Transform entityTrans = other.transform;
        if (entityTrans.CompareTag("Collider"))
            entityTrans = entityTrans.GetComponent<ColliderControl>().ownerEntity.transform;

        // Range is lost only when both the ship position and its weapon transform lie outside the
        // docking footprint, so leaving one collider while still over the area keeps the player in
        // range.
        if (entityTrans.CompareTag("Player") && !InsideDockingArea(entityTrans.position) && !InsideDockingArea(playerSS.weaponTrans.position))
            LeaveStationRange(station);
    }

    public void LeaveStationRange(Station station)
    {
        // Acts only when DockingUI is bound to the given station, so leaving some other station's
        // trigger does not clear the current one.
        if (dockingUI.station == station)
        {
            infoPanelControl.HideText(false);
            dockingUI.station = null;
            Player.GetComponent<PlayerControl>().inStationRange = false;

            MenuControl.CloseStationPanels();
            menuControl.VerifyAutoSave();
        }
    }
}
