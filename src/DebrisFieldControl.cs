/*
 * Drives one debris field in the scene. Every 0.1 s it discovers the field by skill or scanner
 * range and shows or hides its objects and effects by distance to the player. Entering its trigger
 * offers scavenging; while scavenging it counts down, and the scavenge is cancelled if the player
 * moves more than 6 away. Validate looks up the player, child objects and info panel on first use,
 * so it runs before anything touches them. Finishing grants XP, loot, tech progress, optional
 * repair and gear charge, and advances a matching quest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DebrisFieldControl : MonoBehaviour
{
    public DebrisField debrisField;
    public GameObject objects, effects;
    private GameObject labelBar;
    public int discoveryXP;

    private GameObject Player;
    private SpaceShip ss;

    private InfoPanelControl ipc;
    /// <summary>
    /// timeCount starts at 0.1, so the first periodic check waits one interval. StartScavenging
    /// overwrites scavengeTime.
    /// </summary>
    private float timeCount = 0.1f, updateTime = 0.1f, scavengeTime = 5f;
    private bool scavenging = false;
    private Vector3 scavangeStartPosition;
    private GameObject scanLight;
    private bool tutorialShown;

    void Start()
    {
        Validate();
    }

    private void Validate()
    {
        // Player doubles as the initialized flag, so the lookups run once. ShowEffects and the
        // trigger handlers also call Validate in case they fire before Start.
        if (Player == null)
        {
            Player = GameObject.FindGameObjectWithTag("Player");
            ss = Player.GetComponent<SpaceShip>();
            objects = transform.Find("Objects").gameObject;
            effects = transform.Find("Effects").gameObject;

            // Normal fields emit the base particles, while special fields enable only the Sparks
            // child instead.
            var em = effects.GetComponent<ParticleSystem>().emission;
            em.enabled = !debrisField.special;
            effects.transform.Find("Sparks").gameObject.SetActive(debrisField.special);

            ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();

            ShowLabelIfAble(false);
            // Effects stay off until Update finds the player within visibility range.
            effects.SetActive(false);
        }
    }

    void Update()
    {
        if (Player == null)
            return;

        timeCount -= Time.deltaTime;
        if (timeCount <= 0f)
        {
            // When skill 21 is exactly 1, a normal field is discovered at any distance but gives
            // no XP.
            if (!debrisField.discovered && PChar.Char.SK[21] == 1 && !debrisField.special)
            {
                Discover(false);
            }

            var dist = Vector3.Distance(transform.position, Player.transform.position);

            if (!debrisField.special)
            {
                //SCANNER
                var scannerRange = ss.stats.scannerPower * 1.1f * (1f + PChar.SKMod(9));
                if (dist < scannerRange)
                {
                    Discover(true);
                }
            }

            //VISIBILITY
            if (dist < 250 + ss.shipClass * 70)
            {
                objects.SetActive(true);
                ShowEffects();
            }
            else
            {
                objects.SetActive(false);
                effects.SetActive(false);
            }

            timeCount = updateTime;
        }

        //SCAVENGE
        if (scavenging)
        {
            scavengeTime -= Time.deltaTime;
            // Drifting more than 6 from the start position cancels the scavenge, shows the
            // instruction warning and destroys the scan light. The finish branch below then no
            // longer runs.
            if (Vector3.Distance(scavangeStartPosition, Player.transform.position) > 6f)
            {
                string instruction = Lang.Get(6, 7, GameManager.instance.GetKeyBound(3));
                ipc.ShowWarning(instruction, 1);
                scavenging = false;
                Destroy(scanLight);
            }

            if (scavengeTime <= 0f)
            {
                FinishScavenging();
            }
        }
    }

    public void Discover(bool xpEnabled)
    {
        // This guard limits the message, XP, tutorials and explorer gain to one time per field.
        if (debrisField.discovered)
            return;

        debrisField.discovered = true;
        string msg = Lang.Get(6, 4, Lang.Get(5, 382));

        ipc.ShowWarning(msg, 3, true);
        SideInfo.AddMsg(msg);

        if (xpEnabled)
        {
            PChar.EarnXP(discoveryXP, 2, debrisField.level);
        }

        if (PChar.Char.level >= 2)
        {
            PChar.ShowTutorial(9);
        }

        if (!tutorialShown)
        {
            PChar.ShowTutorial(21);
            tutorialShown = true;
        }

        if (debrisField.special)
        {
            // Special fields also raise explorer progress by level − 4; for example, level 10
            // gives 6.
            PChar.ExplorerUp((debrisField.level - 4), 0, 0f);
        }

        ShowLabelIfAble(false);
    }

    /// <summary>
    /// A special field shows its label only while inside scavenge range, and a normal field only
    /// once discovered. The bar is created on first show and reactivated after that.
    /// </summary>
    void ShowLabelIfAble(bool inScavengeRange)
    {
        if (debrisField.special && !inScavengeRange)
            return;

        if (!debrisField.special && !debrisField.discovered)
            return;

        if (labelBar == null)
        {
            CreateLabelBar();
        }
        else
        {
            labelBar.SetActive(true);
        }

        SetNameLabel();
    }

    void CreateLabelBar()
    {
        var goParent = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("MinimapTemp").Find("Objects");
        labelBar = Instantiate(ObjManager.GetObj("MinimapLabelBar"), goParent);
        labelBar.GetComponent<MinimapLabelControl>().owner = this.transform;
        labelBar.GetComponent<MinimapLabelControl>().SetPosition();
    }

    void SetNameLabel()
    {
        if (labelBar == null)
            return;

        string endStr, startStr;

        // A scavenged field shows a gray name with a plain level. Otherwise the name is silver,
        // and the level is tinted by difficulty against tech level, or with infoPos for special
        // fields.
        if (debrisField.scavenged)
        {
            endStr = " [" + debrisField.level + "]";
            startStr = ColorSys.darkGray;
        }
        else
        {
            string color = ColorSys.infoPos;
            if (!debrisField.special)
            {
                color = PChar.Char.GetDifficultyColor(debrisField.level, PChar.TechLevel());
            }
            endStr = " [" + color + debrisField.level + "</color>]";
            startStr = ColorSys.silver;
        }

        labelBar.transform.GetChild(0).Find("TextName").GetComponent<Text>().text = startStr + Lang.Get(5, 382) + endStr + "</color>";
    }

    public void StartScavenging()
    {
        // Ignored if the field is already scavenged or a scavenge is in progress, so a second scan
        // light is never spawned.
        if (debrisField.scavenged || scavenging)
            return;

        int diffIndex = PChar.Char.GetDifficultyRank(PChar.TechLevel(), debrisField.level);

        //SETTING
        this.scavangeStartPosition = Player.transform.position;
        scanLight = Instantiate(ObjManager.GetObj("Effects/Scannerlight"), transform);
        scanLight.transform.position = Player.transform.position;
        scanLight.GetComponent<AudioSource>().volume = SoundSys.SFXvolume - 0.1f;

        //BONUS
        float speedBonus = PChar.Char.SK[1] * 0.2f;

        if (diffIndex >= 3)
            speedBonus = 0f;

        //CASTING TIME

        scavengeTime = 5f / (1f + speedBonus);
        scanLight.GetComponent<DestroyByTime>().lifetime = scavengeTime;
        scanLight.GetComponent<ModelRotator>().rotationVelocity = new Vector3(0f, 360 * 0.2f * (1 + speedBonus), 0f);

        string instruction = Lang.Get(6, 6);
        ipc.ShowWarning(instruction, 2);
        scavenging = true;
    }

    private void FinishScavenging()
    {
        scavenging = false;
        ipc.HideText(false);
        debrisField.scavenged = true;
        SetNameLabel();
        effects.SetActive(false);

        // Scavenging pays twice the discovery XP. Special fields are discovered here, which also
        // pays discovery XP once.
        PChar.EarnXP(discoveryXP * 2, 5, debrisField.level);

        if (debrisField.special)
        {
            Discover(true);
        }

        GameManager.instance.GetComponent<LootSystem>().DropScavengeLoot(transform.position, debrisField.level, debrisField);

        // Sound 9 plays only when TechLevelUp returns false; special fields pass 4 instead of 3.
        if (!PChar.TechLevelUp(debrisField.level, debrisField.special ? 4 : 3))
        {
            SoundSys.PlaySound(9, true);
        }

        //GEAR CHARGE
        if (ss.stats.GetVarStat(VariableStatType.RepairOnScavenge) != null)
        {
            // Repair gear heals class × 30 through the damage path with the Repair type, and only
            // when hull is below base.
            if (ss.currHP < ss.baseHP)
            {
                var addHP = ss.shipClass * 30f;
                ss.Apply_Damage(addHP, TDamage.baseNone, DamageType.Repair, ss.transform.position, null, new WeaponImpact(WeaponImpactType.Hull, WeaponImpactSize.Small));
            }
        }

        var b = ss.GetPassiveBuff(CraftAttribute.ScavengersWit) as PB_ScavengersWit;
        if (b != null)
        {
            // Scavenger's Wit adds one gear charge, up to 10, when a 1–100 roll is at most
            // baseChance, and then recalculates the ship.
            if (ss.shipData.gearChargeCount < 10)
            {
                var rand = GameData.data.ScavengersWitRandom();
                if (rand.Next(1, 101) <= b.baseChance)
                {
                    b.ShowBuffIconGO();
                    SoundSys.PlaySound(11, true);

                    ss.shipData.gearChargeCount++;
                    PlayerControl.inst.CalculateShip(false);
                }
            }
        }

        //UPDATE QUEST
        int questFound = PChar.Char.GetFirstActiveQuestWithUnfinishedObjective(QuestObjectiveType.ScavengeDebrisField);
        if (questFound >= 0)
        {
            // The quest is copied, its par1 counter incremented and the copy stored back before
            // quests of this objective type are rechecked.
            Quest quest = PChar.Char.activeQuests[questFound];
            quest.par1++;
            PChar.Char.activeQuests[questFound] = quest;

            QuestControl.instance.VerifyQuestsByType(QuestObjectiveType.ScavengeDebrisField);
        }
    }

    public void ShowEffects()
    {
        // Update calls this on each tick in range, so Validate covers calls before Start. Effects
        // stay off once the field is scavenged.
        Validate();
        if (!debrisField.scavenged)
            effects.SetActive(true);

        if (labelBar != null)
        {
            SetNameLabel();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Entering an unscavenged field shows the scan prompt, adds a danger note for normal
        // fields of rank 3 or higher, and registers this control on PlayerControl.
        if (other.tag == "Player")
        {
            if (!debrisField.scavenged)
            {
                Validate();
                string danger = string.Empty;
                if (!debrisField.special && PChar.Char.GetDifficultyRank(PChar.TechLevel(), debrisField.level) >= 3)
                {
                    danger = " (" + ColorSys.infoNeg2 + Lang.Get(6, 95, Lang.Get(5, 149)) + "</color>)";
                }

                ipc.ShowText(InfoPanelInteraction.ScanShip, "", danger);
                Player.GetComponent<PlayerControl>().shipGraveyardControl = this;

                if (debrisField.special && !debrisField.scavenged)
                {
                    ShowLabelIfAble(true);
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Leaving clears the prompt and the player's reference, and hides a special field's label.
        if (other.tag == "Player")
        {
            Validate();
            ipc.HideText(false);
            Player.GetComponent<PlayerControl>().shipGraveyardControl = null;

            if (debrisField.special && labelBar != null)
            {
                labelBar.SetActive(false);
            }
        }
    }
}
