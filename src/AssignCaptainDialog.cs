/*
 * ShowDialog fills a reused list of slots from the player's cargo, one slot per crew member that
 * qualifies. It creates new slots only when the panel runs out and hides the leftover ones. Each
 * slot's button calls Assign with its crew member, which closes the panel, hands the captain to
 * Inventory.AddToFleet and plays a sound. Cancel on player 0, or Close, hides the panel without
 * assigning anyone. Awake needs the Panel, Tittle and Warning children and a Player-tagged object
 * with a CargoSystem.
 */
using UnityEngine;
using UnityEngine.UI;

// lists the crew members aboard or at the docked station; the one picked captains the ship that Inventory adds to the fleet
public class AssignCaptainDialog : MonoBehaviour
{
    public static AssignCaptainDialog inst;
    public GameObject captainSlot;
    private GameObject mainPanel;
    private Transform itemPanel;
    private Text titleText;
    private GameObject overCapWarning;
    private bool active;
    private global::Rewired.Player player;
    private CargoSystem cs;

    private void Awake()
    {
        // Only the first instance becomes inst; later instances still run but can't be reached
        // through it.
        if (AssignCaptainDialog.inst == null)
        {
            AssignCaptainDialog.inst = this;
        }
        this.mainPanel = base.transform.Find("Panel").gameObject;
        this.itemPanel = this.mainPanel.transform.Find("Panel");
        this.titleText = this.mainPanel.transform.Find("Tittle").GetComponent<Text>();
        this.overCapWarning = this.mainPanel.transform.Find("Warning").gameObject;
        this.cs = GameObject.FindGameObjectWithTag("Player").GetComponent<CargoSystem>();
        this.player = global::Rewired.ReInput.players.GetPlayer(0);
        this.mainPanel.SetActive(false);
    }

    private void Update()
    {
        if (this.active && this.player.GetButtonDown("Cancel"))
        {
            this.Close();
        }
    }

    // shipIsOverCap: its installed weapons or equipment exceed its space, shown as a warning
    public void ShowDialog(ShipModelData ship, bool shipIsOverCap)
    {
        this.titleText.text = ship.modelName;
        this.overCapWarning.SetActive(shipIsOverCap);
        int num = 0;
        Station station = Inventory.instance.currStation;
        for (int i = 0; i < this.cs.cargo.Count; i++)
        {
            // only crew aboard or at this station: Inventory.AddToFleet takes the captain from there
            int stock = this.cs.cargo[i].stockStationID;
            // Skips entries that aren't crew (type 5). A stockStationID of -1 means aboard; any
            // other value is listed only when docked at that station. Example: stock 3 while
            // docked at station 3 is listed, but stock 3 with no station is skipped.
            if (this.cs.cargo[i].itemType != 5 || (stock != -1 && (station == null || stock != station.id)))
            {
                continue;
            }
            CrewMember crewMember = CrewDB.GetCrewMember(this.cs.cargo[i].itemID);
            if (num >= this.itemPanel.childCount)
            {
                Object.Instantiate<GameObject>(this.captainSlot).transform.SetParent(this.itemPanel, false);
            }
            Transform slot = this.itemPanel.GetChild(num);
            slot.gameObject.SetActive(true);
            slot.Find("Name").GetComponent<Text>().text = crewMember.GetNameModified(14, false);
            Button button = slot.GetComponentInChildren<Button>();
            // Slots are reused, so old listeners must go first, or one click would also assign the
            // crew members shown there before.
            button.onClick.RemoveAllListeners();
            // crewMember is declared inside the loop, so each listener captures its own crew
            // member.
            button.onClick.AddListener(delegate { this.Assign(crewMember); });
            num++;
        }
        // Hides the slots left over from an earlier, longer list.
        while (num < this.itemPanel.childCount)
        {
            this.itemPanel.GetChild(num).gameObject.SetActive(false);
            num++;
        }
        this.active = true;
        this.mainPanel.SetActive(true);
    }

    public void Assign(CrewMember captain)
    {
        this.Close();
        Inventory.instance.AddToFleet(captain);
        SoundSys.PlaySound(8, true);
    }

    public void Close()
    {
        this.active = false;
        this.mainPanel.SetActive(false);
    }
}
