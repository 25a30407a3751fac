/*
 * Runs the station docking screen. DockingControl sets station when the player enters range, and
 * StartDockingStation then freezes the ship, creates missing per-station market, quest, crew and
 * contact data, and opens the lobby. While playerDocked is true, Update regenerates energy and
 * shields. OpenPanel switches between lobby, market, ship info and crafting, and each purchase
 * method takes credits from the player's CargoSystem and refreshes its list. CloseDockingStation
 * undoes the freeze. Slot lists reuse existing child objects and hide or destroy surplus ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class DockingUI : MonoBehaviour
{
    /// <summary>
    /// Taken in Start as the first child of this object. DockingControl checks its activeSelf to
    /// ignore trigger entries while the screen is open.
    /// </summary>
    [HideInInspector]
    public GameObject dockingPanel;
    GameObject lobbyPanel;
    GameObject marketPanel;
    GameObject craftingPanel;

    GameObject mainButtons;
    Transform questsPanel;
    Transform academyPanel;
    Transform contactsPanel;

    public GameObject contactSlot;
    public GameObject stationQuestSlot;
    public GameObject crewHireSlot;

    /// <summary>
    /// Set and cleared by DockingControl. Methods here assume it is non-null while docked.
    /// </summary>
    public Station station;

    /// <summary>
    /// True from StartDockingStation until CloseDockingStation, and it gates regeneration in
    /// Update.
    /// </summary>
    public bool playerDocked = false;
    /// <summary>
    /// Reset to false on each docking. CloseDockingStation passes its negation to ShowShip.
    /// </summary>
    public static bool swappedShip = false;

    PlayerControl pc;
    GameObject Player;
    Inventory inventory;
    ShipInfo shipInfo;
    SpaceShip ss;
    InfoPanelControl ipc;
    PlayerUIControl puc;

    MenuControl menuControl;
    WeaponCrafting weaponCrafting;
    BlueprintCrafting blueprintCrafting;

    /// <summary>
    /// 0 means missions, 1 academy and 2 contacts. It is never reset on docking, so the choice
    /// carries over between stations.
    /// </summary>
    int lastOpenedLobbyPanel = 0;

    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        ss = Player.GetComponent<SpaceShip>();
        pc = Player.GetComponent<PlayerControl>();

        ipc = GameObject.FindGameObjectWithTag("InfoPanel").GetComponent<InfoPanelControl>();
        puc = GameObject.FindGameObjectWithTag("PlayerUI").GetComponent<PlayerUIControl>();
        inventory = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Inventory").GetComponent<Inventory>();
        shipInfo = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Inventory").GetComponent<ShipInfo>();

        marketPanel = transform.Find("MarketPanel").gameObject;
        lobbyPanel = transform.Find("LobbyPanel").gameObject;
        mainButtons = lobbyPanel.transform.Find("MainButtons").gameObject;
        questsPanel = lobbyPanel.transform.Find("Missions").Find("Panel");
        academyPanel = lobbyPanel.transform.Find("Academy").Find("Panel");
        contactsPanel = lobbyPanel.transform.Find("Contacts").Find("Panel");
        craftingPanel = transform.Find("CraftingPanel").gameObject;

        menuControl = GameObject.FindGameObjectWithTag("EscMenu").GetComponent<MenuControl>();

        dockingPanel = transform.GetChild(0).gameObject;

        weaponCrafting = craftingPanel.GetComponent<WeaponCrafting>();
        blueprintCrafting = craftingPanel.GetComponent<BlueprintCrafting>();

        // Cleared so the screen starts unbound. Together with the SetActive calls, this leaves the
        // UI closed until docking.
        station = null;

        dockingPanel.SetActive(false);

        lobbyPanel.SetActive(false);

        CloseLobbyPanels();
    }

    /// <summary>
    /// The ship is held by a huge drag plus zero velocity while docked, and CloseDockingStation
    /// sets drag back to 0.
    /// </summary>
    public void StartDockingStation()
    {
        if (inventory.gameObject.activeSelf)
            inventory.Close();

        dockingPanel.SetActive(true);
        inventory.currStation = station;
        ipc.HideText();

        ShowData();

        pc.BlockControls();
        SideInfo.SetDiscreet();

        pc.GetComponent<Rigidbody>().drag = 10000; //stops player from drifting

        Player.GetComponent<Rigidbody>().velocity = Vector3.zero;

        lobbyPanel.SetActive(true);
        CloseLobbyPanels();
        ShowRepairPrice();

        swappedShip = false;

        // genRand is created on the first docking. Generators such as Workshop.GenerateMarket draw
        // from it.
        if (station.genRand == null)
            station.genRand = new System.Random();

        if (GameData.data.gameMode != (int)GameMode.Tournament)
        {
            // Each dataset is generated only when null, so repeat dockings reuse the same market,
            // quests and crew.
            if (station.market == null)
                station.GenerateMarket();

            if (station.quests == null)
                station.GenerateQuests(-1, 0);

            if (station.crewForHireIDs == null)
                station.GenerateCrewForHire();

            // ShowContacts creates the contacts itself if they are missing.
            ShowContacts();

            station.UpdateData();

            ShowQuests();
            OpenLastLobbyPanel();

            dockingPanel.transform.Find("BtnMarket").gameObject.SetActive(station.hasMarket);

            lobbyPanel.transform.Find("MainButtons").Find("MissionsBtn").gameObject.SetActive(station.hasQuests);
            lobbyPanel.transform.Find("MainButtons").Find("AcademyBtn").gameObject.SetActive(station.hasCrewForHire);
            lobbyPanel.transform.Find("MainButtons").Find("ContactsBtn").gameObject.SetActive(station.hasContacts);
        }
        else //story mode
        {
            // An empty list makes UpdateContactSlotsNumber destroy every leftover contact slot.
            station.contacts = new System.Collections.Generic.List<StationContact>();
            UpdateContactSlotsNumber();
        }
        
        // Market prices go into the codex only when GetTradeCodex returns more than 0.
        if (PChar.Char.GetTradeCodex() > 0)
            PChar.Char.codex.AddMarketPrices(station);

        PChar.ShowTutorial(15, false);

        QuestControl.instance.VerifyAllQuests(Player.transform);

        ss.HideShip();
        playerDocked = true;

        menuControl.VerifyAutoSave();
    }

    /// <summary>
    /// Closes everything first so only one panel is open at a time. Codes 1 to 4 open lobby, market
    /// with inventory, ship info and crafting. Any other code just leaves all panels closed.
    /// </summary>
    public void OpenPanel(int code)
    {
        SideInfo.SetDiscreet();
        ClosePanels();
        InputDialog.inst.Close();
        CrewAssignDialog.inst.Close();

        ShowData();
        
        switch (code)
        {
            case 1:
                lobbyPanel.SetActive(true);
                CloseLobbyPanels();
                OpenLastLobbyPanel();
                ShowRepairPrice();
                break;
            case 2:
                marketPanel.GetComponent<Market>().OpenMarket();
                inventory.Open(2, true);
                break;
            case 3:
                shipInfo.Open(2);
                break;
            case 4:
                craftingPanel.SetActive(true);

                // Reopens whichever crafting mode, weapon or blueprint, was active.
                if (weaponCrafting.isActive)
                    weaponCrafting.Open();
                else
                    blueprintCrafting.Open();
                break;
        }

        SoundSys.PlaySound(8, false);
    }

    /// <summary>
    /// No fallback exists: if the remembered panel is not offered by this station, for example 1
    /// where there is no crew for hire, no lobby panel opens.
    /// </summary>
    void OpenLastLobbyPanel()
    {
        //if none is set as last on current station, choose quest by default
        if (lastOpenedLobbyPanel <= 0 && station.hasQuests)
            OpenLobbyMissions();

        if (lastOpenedLobbyPanel == 1 && station.hasCrewForHire)
            OpenLobbyAcademy();

        if (lastOpenedLobbyPanel == 2 && station.hasContacts)
            OpenLobbyContacts();
    }

    void CloseLobbyPanels()
    {
        questsPanel.parent.gameObject.SetActive(false);
        academyPanel.parent.gameObject.SetActive(false);
        contactsPanel.parent.gameObject.SetActive(false);
    }

    public void OpenLobbyMissions()
    {
        CloseLobbyPanels();
        questsPanel.parent.gameObject.SetActive(true);
        lastOpenedLobbyPanel = 0;
    }

    /// <summary>
    /// Does nothing for faction index 4. Otherwise it refreshes the crew slots before showing the
    /// panel.
    /// </summary>
    public void OpenLobbyAcademy()
    {
        if (station.factionIndex == 4) //pirates
            return;

        ShowCrewForHire();
        CloseLobbyPanels();
        lastOpenedLobbyPanel = 1;
        academyPanel.parent.gameObject.SetActive(true);
    }

    public void OpenLobbyContacts()
    {
        CloseLobbyPanels();
        lastOpenedLobbyPanel = 2;
        contactsPanel.parent.gameObject.SetActive(true);
    }

    void ShowRepairPrice()
    {
        // The full price shows "-" when it is 0 or less.
        float price = station.GetRepairPrice(true, ss);
        string str = MarketSystem.GetSimplePriceString(price);
        if (price <= 0)
            str = "-";
        mainButtons.transform.Find("RepairPanel").Find("FullPriceText").GetComponent<Text>().text = Lang.Get(5, 69) + ": " + str;

        str = MarketSystem.GetSimplePriceString(station.GetRepairPrice(false, ss));

        // The 10% price shows "-" once the hull is full, whatever its computed value.
        if (ss.currHP >= ss.baseHP)
            str = "-";

        mainButtons.transform.Find("RepairPanel").Find("10PriceText").GetComponent<Text>().text = Lang.Get(5, 69) + ": " + str;
    }

    void Update()
    {
        if (playerDocked)
        {
            // Regains 10% of the base value per second. For example, baseEnergy 200 gives 20 per
            // second, which refills from 0 in 10 s. The shield cap is scaled by
            // energyMmt.valueMod(1).
            ss.stats.currEnergy += ss.stats.baseEnergy * 0.1f * Time.deltaTime;
            if (ss.stats.currEnergy > ss.stats.baseEnergy)
                ss.stats.currEnergy = ss.stats.baseEnergy;

            ss.stats.currShield += ss.stats.baseShield * 0.1f * Time.deltaTime;
            if (ss.stats.currShield > ss.stats.baseShield * ss.energyMmt.valueMod(1))
                ss.stats.currShield = ss.stats.baseShield * ss.energyMmt.valueMod(1);
        }
    }

    /// <summary>
    /// Does nothing at full hull. If PayCreditCost fails, it warns and nothing is repaired.
    /// </summary>
    public void RepairShip(bool full)
    {
        if (ss.currHP >= ss.baseHP)
            return;

        float price = station.GetRepairPrice(full, ss);

        if (!Player.GetComponent<CargoSystem>().PayCreditCost(price))
        {
            ipc.ShowWarning(Lang.Get(6, 34), 1); //not enough credits
            return;
        }

        if (full)
            ss.currHP = ss.baseHP;
        else
        {
            // A partial repair adds a tenth of base HP, clamped. For example, baseHP 500 and
            // currHP 470 give 520, which is clamped to 500.
            ss.currHP += ss.baseHP / 10;
            if (ss.currHP > ss.baseHP)
                ss.currHP = ss.baseHP;
        }

        SoundSys.PlaySound(10, true);

        ShowRepairPrice();
        puc.UpdateUI();
        ss.CallUpdateBar();
    }

    /// <summary>
    /// Slots are created only when there are fewer children than IDs. IDs unknown to CrewDB leave
    /// their slot hidden.
    /// </summary>
    void ShowCrewForHire()
    {
        if (!station.hasCrewForHire)
            return;

        CrewMember crewMember;

        int i = 0;
        for (; i < station.crewForHireIDs.Count; i++)
        {
            if (academyPanel.childCount <= i)
                Instantiate(crewHireSlot, academyPanel);

            crewMember = CrewDB.GetCrewMember(station.crewForHireIDs[i]);

            if (crewMember != null)
            {
                academyPanel.GetChild(i).gameObject.SetActive(true);
                academyPanel.GetChild(i).GetComponent<CrewHireSlot>().crewMember = crewMember;
                academyPanel.GetChild(i).GetComponent<CrewHireSlot>().Setup(this);
            }
            else
                academyPanel.GetChild(i).gameObject.SetActive(false);
        }

        // Continues from the first unused index to hide slots left over from a longer earlier
        // list.
        for (; i < academyPanel.childCount; i++)
            academyPanel.GetChild(i).gameObject.SetActive(false);
    }

    public void HireCrew(int crewID)
    {
        CargoSystem cs = Player.GetComponent<CargoSystem>();
        CrewMember cm = CrewDB.GetCrewMember(crewID);

        int req = cm.GetRequirement(false);

        // Hiring is allowed if either SpacePilot or FleetCommander(true) reaches the requirement.
        if (PChar.SpacePilot() < req && PChar.FleetCommander(true) < req)
        {
            ipc.ShowWarning(cm.GetRequirementString(), 1);
            PChar.ShowTutorial(44, false);
            return;
        }


        float price = cm.GetHirePrice();
        if (price > cs.credits)
        {
            ipc.ShowWarning(Lang.Get(6, 34), 1); //not enough credits
            return;
        }
        cs.credits -= price;

        int storageID = -1;

        // With no free cargo space, the station's id is passed as the storage id instead of -1.
        if (cs.FreeSpace() < 1)
            storageID = station.id;
        
        cs.StoreItem((int)ItemType.CrewMember, cm.id, cm.rarity, 1, 0, storageID);
        // Removing the ID and redrawing keeps a hired member from showing again.
        station.crewForHireIDs.Remove(crewID);
        ShowCrewForHire();

        SoundSys.PlaySound(11, true);
    }

    /// <summary>
    /// Rank adds 10% discount per step. Rank 2 makes a 1000 price 800, and rank -1 raises it to
    /// 1100.
    /// </summary>
    void ShowContacts()
    {
        if (!station.hasContacts)
            return;

        if(station.contacts == null)
            station.GenerateContacts(GameData.data.GetCurrentSector());

        // Matches the slot count to the contact count first, so GetChild(i) below exists for every
        // contact.
        UpdateContactSlotsNumber();

        float discount = PChar.GetRepRank(station.factionIndex) * 0.1f;

        string nameStr = "";
        string priceStr = "";
        bool isDiscovered = true;

        TSector currSector = GameData.data.GetCurrentSector();

        for (int i = 0; i < station.contacts.Count; i++)
        {
            StationContact data = station.contacts[i];
            priceStr = Lang.Get(0, 40) + ": " + MarketSystem.GetSimplePriceString(data.price * (1 - discount));

            if(data.type == (int)StationContactType.Station)
            {
                Station t_station = StationSystem.GetStation(data.index, true);
                string extra = ColorSys.neutral;

                int rankPoint = PChar.GetRepRank(t_station.factionIndex);

                if(rankPoint > 0)
                    extra = ColorSys.infoPos;

                if (rankPoint < 0)
                    extra = ColorSys.infoNeg;

                nameStr = extra + t_station.stationName + " [" + t_station.level + "]</color>";
                // The last ShowInfo argument is true when the target is not yet discovered.
                isDiscovered = !t_station.discovered;
            }
            
            if(data.type == (int)StationContactType.JumpGate)
            {
                JumpGate jumpGate = currSector.jumpGates[data.index];
                TSector t_sector = GameData.data.sectors[jumpGate.connectedSector];
                nameStr = ColorSys.cyan + Lang.Get(5, 167) + " <b>(" + t_sector.x + ", " + t_sector.y + ")</b></color>";
                isDiscovered = !jumpGate.discovered;
            }

            if(data.type == (int)StationContactType.AsteroidField)
            {
                AsteroidField t_system = currSector.asteroidFields[data.index];
                nameStr = Lang.Get(5, 166);
                isDiscovered = !t_system.discovered;
            }

            if (data.type == (int)StationContactType.DebrisField)
            {
                // A debris index outside the sector's list gives an empty name and false.
                if(currSector.debrisFields != null && data.index < currSector.debrisFields.Count)
                {
                    DebrisField t_system = currSector.debrisFields[data.index];
                    nameStr = Lang.Get(5, 382);
                    isDiscovered = !t_system.discovered;
                }
                else
                {
                    isDiscovered = false;
                    nameStr = "";
                }
            }

            if (data.type == (int)StationContactType.Hideout)
            {
                Hideout hideout = currSector.hideouts[data.index];
                nameStr = ColorSys.infoNeg + Lang.Get(5, 173) + "</color>"; //hideout
                isDiscovered = !hideout.discovered;
            }

            contactsPanel.GetChild(i).GetComponent<ContactSlot>().ShowInfo(nameStr, priceStr, "", isDiscovered);
            contactsPanel.GetChild(i).GetComponent<ContactSlot>().contactIndex = i;
        }
    }

    /// <summary>
    /// Uses the same discount formula as ShowContacts, so the charge matches the shown price.
    /// Credits are taken even when the target is already discovered, in which case Discover is
    /// skipped. Discover(false) awards no XP.
    /// </summary>
    public void PurchaseContact(int index)
    {
        if (index < 0) //something went wrong
            return;

        float discount = PChar.GetRepRank(station.factionIndex) * 0.1f;

        CargoSystem cs = Player.GetComponent<CargoSystem>();
        TSector currSector = GameData.data.GetCurrentSector();

        StationContact data = station.contacts[index];

        float price = data.price * (1 - discount);

        if (price > cs.credits)
        {
            ipc.ShowWarning(Lang.Get(6, 34), 1); //not enough credits
            return;
        }

        cs.credits -= price;

        if (data.type == (int)StationContactType.Station)
        {
            Station t_station = StationSystem.GetStation(data.index, true);
            if (!t_station.discovered)
                t_station.dockingControl.Discover(false);
        }

        if (data.type == (int)StationContactType.JumpGate)
        {
            JumpGate jumpGate = currSector.jumpGates[data.index];
            if (!jumpGate.discovered)
                jumpGate.jumpGateControl.Discover(false);
        }

        if (data.type == (int)StationContactType.AsteroidField)
        {
            AsteroidField t_system = currSector.asteroidFields[data.index];
            if (!t_system.discovered)
                t_system.asteroidFieldControl.Discover(false);
        }

        if (data.type == (int)StationContactType.DebrisField)
        {
            DebrisField t_system = currSector.debrisFields[data.index];
            if (!t_system.discovered)
                t_system.debrisFieldControl.Discover(false);
        }

        if (data.type == (int)StationContactType.Hideout)
        {
            Hideout hideout = currSector.hideouts[data.index];
            if (!hideout.discovered)
                hideout.hideoutControl.Discover(false);
        }

        puc.UpdateUI();
        ShowContacts();
    }

    /// <summary>
    /// Dynamic and recursive quests are generated on every call before listing.
    /// </summary>
    public void ShowQuests()
    {
        if (station == null || !station.hasQuests)
            return;

        station.GenerateRecursiveQuests();
        station.GenerateDynamicQuests();

        Quest quest;

        int i = 0;
        for (int j = 0; j < station.quests.Count; j++)
        {
            quest = station.quests[j].quest;

            // Slots are reused by index, and one is created only when the list outgrows them.
            if (j >= questsPanel.childCount)
                Instantiate(stationQuestSlot, questsPanel);

            questsPanel.GetChild(j).GetComponent<StationQuestSlot>().Setup(j, quest);
            questsPanel.GetChild(j).gameObject.SetActive(true);

            i++;
        }

        // i equals the quest count here, so this loop hides only the surplus slots.
        for (; i < questsPanel.childCount; i++)
            questsPanel.GetChild(i).gameObject.SetActive(false);
    }

    /// <summary>
    /// Only Combat quests are gated, by SpacePilot against the QuestDB requirement.
    /// </summary>
    public void OpenStationQuest(int index)
    {
        Quest quest = station.quests[index].quest;
        int requirement = QuestDB.GetRequirement(quest);
        
        if (quest.kind == QuestKind.Combat && PChar.SpacePilot() < requirement)
        {
            InfoPanelControl.inst.ShowWarning(QuestDB.GetRequirementString(quest), 1);
            return;
        }

        QuestControl.instance.OpenQuestDialog(quest, 0, true, index);
    }

    public void PurchaseStationQuest(int questIndex)
    {
        if (questIndex < 0)
        {
            Debug.Log("ERROR! no currStationQuestIndex");
            return;
        }


        // Later indexes shift down by one, so indexes held by older slots are stale until
        // ShowQuests redraws them.
        station.quests.RemoveAt(questIndex);
        
        Invoke("ShowQuests", 0.05f); //do a small delay to give some time for organize quest checker
    }

    /// <summary>
    /// Adds each chain quest through PChar.Char.AddChainQuest and returns the indexes it gives
    /// back, in list order. An empty chain gives an empty array.
    /// </summary>
    public int[] GetChainQuests(int questIndex)
    {
        System.Collections.Generic.List<Quest> chainQuests = station.quests[questIndex].chainQuests;
        int[] chainQuestIndexes = new int[chainQuests.Count];

        for (int i = 0; i < chainQuests.Count; i++)
        {
            int newIndex = PChar.Char.AddChainQuest(chainQuests[i]);
            chainQuestIndexes[i] = newIndex;
        }
        return chainQuestIndexes;
    }

    void ShowData()
    {
        dockingPanel.transform.Find("LblStationName").GetComponent<Text>().text = station.stationName;

        int factionIndex = station.factionIndex;
        string str = FactionDB.GetFaction(factionIndex).factionName + " - " + FactionDB.GetRelationName(PChar.GetRep(factionIndex));

        dockingPanel.transform.Find("LblFaction").GetComponent<Text>().text = str;
        dockingPanel.transform.Find("LblLevel").GetComponent<Text>().text = Lang.Get(0, 128) + ": <b>" + station.level.ToString() + "</b>";
    }

    /// <summary>
    /// Changes the stored sort order, re-sorts this station's market, and reopens the market panel
    /// so it redraws.
    /// </summary>
    public void ReSortMarket(int type)
    {
        GameOptions.IncreaseMarketOrder(type);
        MarketSystem.SortMarket(station.market);

        OpenPanel(2);
    }

    /// <summary>
    /// The difference is children minus contacts. With 5 children and 3 contacts, the last 2 are
    /// destroyed and, after negation, -2 adds none. With 2 children and 5 contacts, nothing is
    /// destroyed and 3 are added.
    /// </summary>
    void UpdateContactSlotsNumber()
    {
        //cleanup first
        int sqtSlots = contactsPanel.childCount - station.contacts.Count;

        // Destroy is deferred until the end of the frame, so childCount stays fixed here and
        // childCount - i - 1 walks back over the last children.
        for (int i = 0; i < sqtSlots; i++)
            Destroy(contactsPanel.GetChild(contactsPanel.childCount - i - 1).gameObject);

        sqtSlots *= -1;//lazy multiply by -1

        //populate 
        for (int i = 0; i < sqtSlots; i++)
            Instantiate(contactSlot).transform.SetParent(contactsPanel, false);
    }

    /// <summary>
    /// Mirrors StartDockingStation: unbinds the inventory station, closes dialogs, releases the
    /// controls, restores the ship unless it was swapped, and resets drag.
    /// </summary>
    public void CloseDockingStation()
    {
        inventory.currStation = null;
        dockingPanel.SetActive(false);

        ClosePanels();

        InputDialog.inst.Close();
        CrewAssignDialog.inst.Close();
        shipInfo.StopEditingFleetShip();
        ipc.ShowText(1, "", "");

        pc.ReleaseControls(true);

        ss.ShowShip(!swappedShip);

        playerDocked = false;
        SideInfo.SetNormal();
        pc.GetComponent<Rigidbody>().drag = 0;

        SoundSys.PlaySound(14, false);
    }

    /// <summary>
    /// Hides every docking subpanel. OpenPanel and CloseDockingStation both start with it.
    /// </summary>
    void ClosePanels()
    {
        lobbyPanel.SetActive(false);
        marketPanel.SetActive(false);
        shipInfo.Close(false);
        inventory.Close(false);
        craftingPanel.SetActive(false);
    }
}
