/*
 * Lets the player edit the behavior settings of one AI mercenary from the fleet UI. Open stores
 * the character and its fleet slot, then ShowData copies each behavior value into the dropdowns,
 * toggles and key labels. Each Change handler writes one control's value back into
 * aiMercChar.behavior. Validate looks up the child controls on first use, and Awake, ShowData,
 * Open and Close each call it, so Open works even before Awake has run. The hangar-dock and
 * emergency-warp sections are replaced by a placeholder when the player's carrier or the ship's
 * missing warp drive rules them out.
 */
using UnityEngine;
using UnityEngine.UI;

public class FleetBehaviorControl : MonoBehaviour
{
    /// <summary>
    /// Dropdown indexes are stored straight into the behavior fields, so the option order in each
    /// dropdown is the integer meaning of that field.
    /// </summary>
    Dropdown favTacticDropdown, roleDropdown, avoidCollisionDropdown, emergencyWarpDropdown, hangarDockDropdown;
    Toggle autoLaunchToggle;
    Toggle autoDockWhenPlayerDocksToggle;
    Toggle collectLootToggle;

    /// <summary>
    /// Set by Open. ShowData leaves every control untouched while this is null.
    /// </summary>
    AIMercenaryCharacter aiMercChar;
    FleetControl fleetControl;
    /// <summary>
    /// Fleet row for the same member. Its role button icons are refreshed when the role changes
    /// here.
    /// </summary>
    FleetMemberSlot slotControl;
    Text title, launchKey, dockKey;

    /// <summary>
    /// Each optional section is paired with a placeholder object, and ShowData activates one of
    /// each pair. In game mode 1 both warp objects are hidden.
    /// </summary>
    GameObject emergencyWarpGO, emergencyWarpImpossible, hangarDockGO, hangarDockImpossible;

    /// <summary>
    /// Replaces the option captions with localized text. Role captions 114–116 are the same entries
    /// FleetMemberSlot uses as 114 + role. Only option 0 of the two threshold dropdowns is
    /// relabeled, with a suffix after 0%.
    /// </summary>
    void Awake()
    {
        Validate();

        roleDropdown.options[0].text = Lang.Get(23, 114);
        roleDropdown.options[1].text = Lang.Get(23, 115);
        roleDropdown.options[2].text = Lang.Get(23, 116);

        favTacticDropdown.options[0].text = Lang.Get(23, 107);
        favTacticDropdown.options[1].text = Lang.Get(23, 108);
        favTacticDropdown.options[2].text = Lang.Get(23, 109);

        avoidCollisionDropdown.options[0].text = Lang.Get(23, 120);
        avoidCollisionDropdown.options[1].text = Lang.Get(23, 121);

        emergencyWarpDropdown.options[0].text = "0% (" + Lang.Get(23, 125) + ")";
        hangarDockDropdown.options[0].text = "0% (" + Lang.Get(23, 125) + ")";
    }

    void Validate()
    {
        // fleetControl acts as the "already resolved" flag, so the lookups run once. Every child
        // name must exist, or Find returns null and the GetComponent call throws.
        if (fleetControl == null)
        {
            fleetControl = transform.parent.GetComponent<FleetControl>();

            title = transform.Find("Title").GetComponent<Text>();
            launchKey = transform.Find("LaunchKey").GetComponent<Text>();
            dockKey = transform.Find("DockKey").GetComponent<Text>();

            roleDropdown = transform.Find("RoleDropdown").GetComponent<Dropdown>();
            favTacticDropdown = transform.Find("FavTacticDropdown").GetComponent<Dropdown>();
            avoidCollisionDropdown = transform.Find("AvoidCollisionDropdown").GetComponent<Dropdown>();

            emergencyWarpGO = transform.Find("EmergencyWarp").gameObject;
            emergencyWarpImpossible = transform.Find("EmergencyWarpImpossible").gameObject;
            // The threshold dropdowns and the auto-launch toggle are children of their section
            // objects, so hiding a section hides them too.
            emergencyWarpDropdown = emergencyWarpGO.transform.Find("Dropdown").GetComponent<Dropdown>();

            hangarDockGO = transform.Find("HangarDock").gameObject;
            hangarDockImpossible = transform.Find("HangarDockImpossible").gameObject;
            hangarDockDropdown = hangarDockGO.transform.Find("Dropdown").GetComponent<Dropdown>();

            autoLaunchToggle = hangarDockGO.transform.Find("AutoLaunchToggle").GetComponent<Toggle>();
            autoDockWhenPlayerDocksToggle = transform.Find("AutoDockWhenPlayerDocks").GetComponent<Toggle>();
            collectLootToggle = transform.Find("CollectLoot").GetComponent<Toggle>();
        }
    }

    public void ChangeFavTactic()
    {
        aiMercChar.behavior.favTactic = favTacticDropdown.value;
        // Re-evaluates the tactic right after the new favorite is stored.
        aiMercChar.ChangeTactic(100);
    }
    public void ChangeRole()
    {
        aiMercChar.behavior.role = roleDropdown.value;
        slotControl.UpdateButtons();

        // Warns only while the panel is visible, the new role is index 1 and the live ship's AI
        // reports it cannot repair. A member without a spawned AIMercenary never triggers the
        // warning.
        if (gameObject.activeSelf && aiMercChar.behavior.role == 1 && slotControl != null && slotControl.aiMercControl != null && !slotControl.aiMercControl.canRepair)
        {
            InfoPanelControl.inst.ShowWarning(Lang.Get(23, 160, aiMercChar.CommanderName(16, true)), 4, false);
        }
    }

    public void ChangeAvoidCollision()
    {
        aiMercChar.behavior.avoidShipCollision = avoidCollisionDropdown.value;
    }
    public void ChangeEmergencyWarpThreshold()
    {
        // Stores the dropdown index itself as the threshold. Index 0 is the 0% entry relabeled in
        // Awake.
        aiMercChar.behavior.emergencyWarpHPThreshold = emergencyWarpDropdown.value;
    }
    public void ChangeHangarDockThreshold()
    {
        aiMercChar.behavior.hangarDockHPThreshold = hangarDockDropdown.value;
    }

    public void ChangeDockWhenPlayerDocks()
    {
        if (aiMercChar != null)
        {
            aiMercChar.behavior.dockWhenPlayerDocks = autoDockWhenPlayerDocksToggle.isOn;
        }
    }

    public void ChangeCollectLoot()
    {
        if (aiMercChar != null)
        {
            aiMercChar.behavior.collectLoot = collectLootToggle.isOn;
        }
    }
    public void ChangeAutoLaunchAfterRepair()
    {
        if (aiMercChar != null)
        {
            aiMercChar.behavior.autoLaunchAfterRepair = autoLaunchToggle.isOn;
        }
    }

    public void ChangeLaunchKey(KeyCode newKey)
    {
        // Stores the new key and redraws the panel so the label shows it through PChar.ModifyKey.
        aiMercChar.behavior.launchAndTargetKey = newKey;
        ShowData();
    }
    public void OpenChangeLaunchKeyDialog()
    {
        // Only opens the shared input panel tagged as Launch; no key is applied here.
        EquipInputControl.inst.ShowInputPanel(Lang.Get(23, 138), (int)EquipInputControl.InputType.Launch);
    }
    public void ChangeDockKey(KeyCode newKey)
    {
        aiMercChar.behavior.dockKey = newKey;
        ShowData();
    }
    public void OpenChangeDockKeyDialog()
    {
        EquipInputControl.inst.ShowInputPanel(Lang.Get(23, 139), (int)EquipInputControl.InputType.Dock);
    }

    public void ShowData()
    {
        Validate();

        if (aiMercChar != null)
        {
            // Key and toggle values are copied every time. The hangar and warp dropdowns are only
            // set when their section is shown.
            title.text = Lang.Get(23, 105, aiMercChar.CommanderName(16));

            favTacticDropdown.value = aiMercChar.behavior.favTactic;
            roleDropdown.value = aiMercChar.behavior.role;
            avoidCollisionDropdown.value = aiMercChar.behavior.avoidShipCollision;

            launchKey.text = PChar.ModifyKey(aiMercChar.behavior.launchAndTargetKey);
            dockKey.text = PChar.ModifyKey(aiMercChar.behavior.dockKey);

            autoDockWhenPlayerDocksToggle.isOn = aiMercChar.behavior.dockWhenPlayerDocks;
            collectLootToggle.isOn = aiMercChar.behavior.collectLoot;

            // Hangar docking is offered when the Player-tagged object has a CarrierControl whose
            // maxShipSize is at least this ship's class. For example, maxShipSize 2 accepts class
            // 2 but not class 3. Having no carrier and having a ship that is too big show
            // different placeholder texts.
            CarrierControl cc = GameObject.FindGameObjectWithTag("Player").GetComponent<CarrierControl>();
            if (cc != null && cc.maxShipSize >= aiMercChar.shipData.GetShipModelData().shipClass)
            {
                hangarDockDropdown.value = aiMercChar.behavior.hangarDockHPThreshold;
                autoLaunchToggle.isOn = aiMercChar.behavior.autoLaunchAfterRepair;

                hangarDockGO.SetActive(true);
                hangarDockImpossible.SetActive(false);
            }
            else
            {
                hangarDockGO.SetActive(false);
                hangarDockImpossible.SetActive(true);
                if (cc == null)
                {
                    hangarDockImpossible.GetComponent<Text>().text = Lang.Get(23, 131);
                }
                else
                {
                    hangarDockImpossible.GetComponent<Text>().text = Lang.Get(23, 132);
                }
            }

            if (aiMercChar.HasWarpDrive())
            {
                emergencyWarpDropdown.value = aiMercChar.behavior.emergencyWarpHPThreshold;

                emergencyWarpGO.SetActive(true);
                emergencyWarpImpossible.SetActive(false);
            }
            else
            {
                emergencyWarpGO.SetActive(false);
                emergencyWarpImpossible.SetActive(true);
            }

            // Game mode 1 hides the whole emergency-warp area and overrides the choice made just
            // above.
            if (GameData.data.gameMode == 1)
            {
                emergencyWarpGO.SetActive(false);
                emergencyWarpImpossible.SetActive(false);
            }
		}
	}

    /// <summary>
    /// Clicking the same member again while the panel is open closes it. Any other click opens the
    /// panel for the new member.
    /// </summary>
    public void OpenClose(AIMercenaryCharacter newAiMercChar, FleetMemberSlot newSlotControl)
    {
        if (gameObject.activeSelf && aiMercChar == newAiMercChar)
        {
            CloseBehaviour();
        }
        else
        {
            Open(newAiMercChar, newSlotControl);
        }
    }

    public void Open(AIMercenaryCharacter newAiMercChar, FleetMemberSlot newSlotControl)
    {
        Validate();

        aiMercChar = newAiMercChar;
        slotControl = newSlotControl;
        ShowData();

        gameObject.SetActive(true);
    }

    public void CloseBehaviour()
    {
        Close();
    }
    public bool Close()
    {
        Validate();

        // Returns whether the panel was open before the call, so callers can tell if anything
        // closed. fleetControl.MouseLeave runs in either case.
        bool open = gameObject.activeSelf;

        gameObject.SetActive(false);
        fleetControl.MouseLeave();

        return open;
    }
}
