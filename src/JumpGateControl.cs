/*
 * Runs one jump gate in the scene. Every 0.1 s it discovers the gate by scanner or visibility
 * range and shows the destination prompt when near. Entering its trigger warps the player to the
 * connected sector, except during the first second after Start, until EnableGate runs. The minimap
 * label shows the destination's coordinates, plus its level in difficulty color once that sector
 * is discovered or within sensor range.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class JumpGateControl : MonoBehaviour {

    public JumpGate jumpGate;
    public int discoveryXP;

    private GameObject Player;
    private GameObject labelBar;
    private InfoPanelControl ipc;
    private MenuControl menuControl;
    public int level;
    public float messageShowDistance = 80f;

    private SpaceShip ss;
    private float timeCount = 0.1f, updateTime = 0.1f;
    private bool messageToggle;
    /// <summary>
    /// Stays false for one second after Start, so trigger entries during that time do not warp.
    /// </summary>
    private bool gateEnabled = false;

    private void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        ss = Player.GetComponent<SpaceShip>();
        ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
        menuControl = GameObject.FindGameObjectWithTag("EscMenu").GetComponent<MenuControl>();

        if (jumpGate.discovered)
        {
            CreateLabelBar();
        }

        Invoke("EnableGate", 1f);
    }

    void EnableGate()
    {
        gateEnabled = true;
    }

    void Update()
    {
        if (Player == null)
            return;

        //DISCOVER
        timeCount -= Time.deltaTime;
        if (timeCount <= 0f)
        {
            var dist = Vector3.Distance(this.transform.position, Player.transform.position);
            // Example: scannerPower 100, jump-gate bonus 20 and SKMod(9) 0.1 give 120 × 1.15 × 1.1
            // = 151.8.
            if (dist < (ss.stats.scannerPower + ss.stats.scannerJumpGateBonus) * 1.15f * (1f + PChar.SKMod(9)))
            {
                Discover(true);
            }

            //VISIBILITY
            if (dist < 200 + ss.shipClass * 50)
            {
                Discover(true);
            }

            // The prompt toggles only when the state changes, so the text and the auto-save check
            // run once per approach.
            ToggleJumpMessage(dist < messageShowDistance);

            timeCount = updateTime;
        }
    }

    void ToggleJumpMessage(bool mode)
    {
        if (messageToggle == mode)
            return;

        if (mode)
        {
            // The destination comes from the saved sector list, looked up by connectedSector as an
            // index.
            var sectorDestiny = GameData.data.sectors[this.jumpGate.connectedSector];
            string showMsg = sectorDestiny.x + ", " + sectorDestiny.y;
            ipc.ShowText(InfoPanelInteraction.JumpGate, showMsg);

            //AUTO SAVE
            menuControl.VerifyAutoSave();
        }
        else
        {
            ipc.HideText(false);
        }

        messageToggle = mode;
    }

    public void Discover(bool xpEnabled)
    {
        if (jumpGate.discovered)
            return;

        // The label is built before discovered is set. Start builds it instead for gates that are
        // already discovered.
        CreateLabelBar();
        jumpGate.discovered = true;
        string msg = Lang.Get(6, 4, Lang.Get(5, 167));
        ipc.ShowWarning(msg, 3, true);
        SideInfo.AddMsg(msg);

        if (xpEnabled)
        {
            // XP uses this component's level field, not the destination sector's level.
            PChar.EarnXP(discoveryXP, 2, level);
        }

        if (PChar.Char.level >= 2)
        {
            PChar.ShowTutorial(9, false);
        }
    }

    void CreateLabelBar()
    {
        var sectorDestiny = GameData.data.sectors[this.jumpGate.connectedSector];

        var goParent = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp").Find("Objects");
        labelBar = Instantiate(ObjManager.GetObj("MinimapLabelBar"), goParent);
        labelBar.GetComponent<MinimapLabelControl>().owner = this.transform;
        labelBar.GetComponent<MinimapLabelControl>().SetPosition();
        labelBar.GetComponent<MinimapLabelControl>().SetJumpgateTo(sectorDestiny);
        labelBar.GetComponent<MinimapLabelControl>().ShowSprite("jumpgate_sprite");
        labelBar.GetComponent<MinimapLabelControl>().ShowOverSprite("arrow_double", this.jumpGate.yRotation);

        AdjustLabelColor();

        float vertTranslate = -25f;
        // Screens taller than 2000 pixels move the name down by 50 instead of 25.
        if (Screen.height > 2000)
            vertTranslate = -50f;
        labelBar.transform.GetChild(0).Find("TextName").transform.Translate(0f, vertTranslate, 0f);
    }

    public void AdjustLabelColor()
    {
        // Without a label this does nothing. The level shows as ? until the destination is
        // discovered or within sensor range.
        if (labelBar != null)
        {
            var sectorDestiny = GameData.data.sectors[this.jumpGate.connectedSector];

            string levelStr = "[" + ColorSys.neutral + "?</color>]";
            bool isVisible = sectorDestiny.IsInSensorRange(ss.stats.sensorPower);
            if (sectorDestiny.discovered || isVisible)
            {
                levelStr = "[" + PChar.Char.GetDifficultyColor(sectorDestiny.level) + sectorDestiny.level + "</color>]";
            }
            labelBar.transform.GetChild(0).Find("TextName").GetComponent<Text>().text = ColorSys.cyan + Lang.Get(5, 167) + " <b>(" + sectorDestiny.x + ", " + sectorDestiny.y + ") " + levelStr + "</b></color>";
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only the player triggers a warp, only after gateEnabled, and a null destination is
        // skipped; the warp runs as a coroutine on this component.
        if(gateEnabled && other.tag == "Player")
        {
            var sectorDestiny = GameData.data.sectors[this.jumpGate.connectedSector];
            if (sectorDestiny != null)
            {
                StartCoroutine(Player.GetComponent<PlayerControl>().WarpToSector(sectorDestiny, true));
            }
        }
    }

}
