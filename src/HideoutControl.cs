/*
 * Runs one hideout in the scene. Every 0.1 s it drops a locked target more than 200 away and
 * discovers the hideout within scanner range, and every 0.5 s it drops a cloaked ship target.
 * Discovery creates the minimap label and grants XP. RemoveAiChar and KillAiChar update the label,
 * and killing the last member of a non-mercenary hideout grants XP, drops loot and reports the
 * hideout cleared.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HideoutControl : MonoBehaviour
{
    public Hideout hideout;
    public int discoveryXP;
    public Transform currTarget;

    private GameObject Player;
    private GameObject labelBar;
    private SpaceShip ss;
    private InfoPanelControl ipc;

    /// <summary>
    /// timeCount starts at 0, so the first check runs on the first frame, while timeCount2 waits
    /// half a second.
    /// </summary>
    private float timeCount = 0f, timeCount2 = 0.5f, updateTime = 0.1f;

    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        ss = Player.GetComponent<SpaceShip>();
        ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();

        // A rotation of exactly 0 is treated as unset and rolled again before it is applied.
        if (hideout.yRotation == 0)
        {
            hideout.yRotation = UnityEngine.Random.Range(1f, 359f);
        }
        transform.eulerAngles = new Vector3(0f, hideout.yRotation, 0);

        CreateMinimapIcon();
        // Hideouts that are already discovered get their label here, because Update only calls
        // Discover while discovered is false.
        if (hideout.discovered)
        {
            CreateLabelBar();
        }
    }

    void CreateMinimapIcon()
    {
        var obj = Instantiate(ObjManager.GetObj("Icons/BigAsteroidIcon"), transform);
        obj.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
    }

    void Update()
    {
        if (Player == null)
            return;

        //LOCK TARGET VISIBILITY
        timeCount -= Time.deltaTime;
        if (timeCount <= 0f)
        {
            if (currTarget != null && Vector3.Distance(this.transform.position, currTarget.position) > 200f)
            {
                currTarget = null;
            }

            if (!hideout.discovered)
            {
                var dist = Vector3.Distance(this.transform.position, Player.transform.position);
                // Hideouts use a 1.2 scanner factor; scannerPower 100 and SKMod(9) 0.2 give 144.
                if (dist < ss.stats.scannerPower * 1.2f * (1f + PChar.SKMod(9)))
                {
                    Discover(true);
                }
            }

            timeCount = updateTime;
        }

        timeCount2 -= Time.deltaTime;
        if (timeCount2 <= 0f)
        {
            // Asteroid targets are skipped, and any other target is read as a SpaceShip for its
            // cloak state.
            if (currTarget != null && !currTarget.CompareTag("Asteroid") && currTarget.GetComponent<SpaceShip>().IsCloaked)
            {
                currTarget = null;
            }
            timeCount2 = 0.5f;
        }
    }

    public void Discover(bool xpEnabled)
    {
        // There is no early return here, so the caller must check discovered, as Update does.
        hideout.discovered = true;
        CreateLabelBar();
        ipc.ShowWarning(Lang.Get(6, 4, hideout.name), 3, true);
        SideInfo.AddMsg(Lang.Get(6, 4, hideout.name));

        if (xpEnabled)
        {
            PChar.EarnXP(discoveryXP, 2, hideout.level);
        }

        if (PChar.Char.level >= 2)
        {
            PChar.ShowTutorial(9, false);
        }

        PChar.ShowTutorial(17, false);
    }

    void CreateLabelBar()
    {
        if (labelBar == null)
        {
            var goParent = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp").Find("Objects");
            labelBar = Instantiate(ObjManager.GetObj("MinimapLabelBar"), goParent);
            labelBar.GetComponent<MinimapLabelControl>().owner = this.transform;
            labelBar.GetComponent<MinimapLabelControl>().verticalSpace = 20;
            labelBar.GetComponent<MinimapLabelControl>().SetPosition();

            SetNameLabel();
        }
    }

    void SetNameLabel()
    {
        // Hostile hideouts use infoNeg and others neutral, and an empty hideout turns darkGray
        // regardless.
        string color = ColorSys.infoNeg;
        if (!hideout.hostile)
        {
            color = ColorSys.neutral;
        }
        if (hideout.aiChars.Count == 0)
            color = ColorSys.darkGray;

        if (hideout.discovered && labelBar != null)
        {
            labelBar.transform.GetChild(0).Find("TextName").GetComponent<Text>().text = color + hideout.name + " <b>[" + hideout.level + "]</b></color>";
        }
    }

    public void RemoveAiChar(AICharacter aiChar)
    {
        // Removing a member without a kill only refreshes the label, once the last member is gone.
        if (hideout.RemoveAICharacter(aiChar) == 0)
        {
            SetNameLabel();
        }
    }

    public void KillAiChar(AICharacter aiChar)
    {
        if (hideout.RemoveAICharacter(aiChar) == 0)
        {
            // Mercenary hideouts give no reward when emptied, but every type still refreshes its
            // label.
            if (hideout.type != HideoutType.Mercenary)
            {
                ipc.ShowWarning(Lang.Get(6, 5, hideout.name), 2);
                SoundSys.PlaySound(5, true);
                // Clearing a hideout pays double the discovery XP.
                PChar.EarnXP(discoveryXP * 2, 1, hideout.level);

                GameManager.instance.GetComponent<LootSystem>().DropHideoutLoot(this.transform.position, hideout);

                GameManager.instance.ClearedHideout(hideout);
            }

            SetNameLabel();
        }
    }
}
