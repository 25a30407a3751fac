/*
 * Lets the player pick a crew position for a member handed over by the Inventory. Open assigns at
 * once when the ship has a single seat type with room. Otherwise it builds one row per crew seat
 * from the ship model and shows the panel. Clicking a row's button leads to Assign, which passes
 * the position to the inventory, plays a sound and closes the dialog. Row objects are reused
 * across openings, and new ones are created only when a ship has more seats than there are rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrewAssignDialog : MonoBehaviour
{
    public static CrewAssignDialog inst;
    public GameObject crewAssignSlot;
    private GameObject mainPanel;
    private Transform itemPanel;
    private bool active;
    private global::Rewired.Player player;
    private SpaceShip ss;
    private CargoSystem cs;
    private Inventory inventory;
    private Tooltip tooltip;

    private void Awake()
    {
        // Only the first instance becomes inst; later instances still set up their own references.
        if (CrewAssignDialog.inst == null)
        {
            CrewAssignDialog.inst = this;
        }
        this.mainPanel = base.transform.Find("Panel").gameObject;
        this.itemPanel = this.mainPanel.transform.Find("Panel");
        // The Player-tagged ship and the sibling Inventory and Tooltip objects must exist when
        // Awake runs.
        this.ss = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
        this.cs = this.ss.GetComponent<CargoSystem>();
        this.inventory = base.transform.parent.Find("Inventory").GetComponent<Inventory>();
        this.tooltip = base.transform.parent.Find("Tooltip").GetComponent<Tooltip>();
        this.player = global::Rewired.ReInput.players.GetPlayer(0);
        this.mainPanel.SetActive(false);
    }

    private void Update()
    {
        // Checking active means Cancel pressed while the dialog is hidden does nothing here.
        if (this.active && this.player.GetButtonDown("Cancel"))
        {
            this.Close();
        }
    }

    private void AddItemSlot()
    {
        Object.Instantiate<GameObject>(this.crewAssignSlot).transform.SetParent(this.itemPanel, false);
    }

    private void ShowData()
    {
        // Rows are indexed in step with the seat array. A missing row is instantiated on demand,
        // each used row is reactivated, and rows left over from a larger ship are hidden by the
        // loop at the end.
        ShipModelData modelData = this.ss.stats.modelData;
        int num = 0;
        foreach (CrewSeat crewSeat in modelData.CrewSpace())
        {
            if (num >= this.itemPanel.childCount)
            {
                this.AddItemSlot();
            }
            this.itemPanel.GetChild(num).gameObject.SetActive(true);
            int count = this.ss.crew.GetAssignedMembers(crewSeat.position).Count;
            this.itemPanel.GetChild(num).GetComponent<CrewPositionSlot>().crewPosition = crewSeat.position;
            string str = string.Empty;
            if (crewSeat.minRequired > 0)
            {
                str = " - " + Lang.Get(23, 9, "<b>" + crewSeat.minRequired + "</b>");
            }
            string str2;
            // A full position greys its row and disables the button, so only positions with free
            // space can be chosen.
            if (count < crewSeat.space)
            {
                str2 = ColorSys.silver;
                this.itemPanel.GetChild(num).GetChild(0).GetComponent<Button>().interactable = true;
            }
            else
            {
                str2 = ColorSys.mediumGray;
                this.itemPanel.GetChild(num).GetChild(0).GetComponent<Button>().interactable = false;
            }
            // Position names sit at every second language entry starting from 10: position value 0
            // reads entry 10, and value 2 reads entry 14. The ColorSys tag opened above is closed
            // here with </color>.
            string text = str2 + "<size=14>" + Lang.Get(23, 10 + (int)crewSeat.position * 2) + " (" + count + "/" + crewSeat.space + str + ")</size></color>";
            this.itemPanel.GetChild(num).GetChild(0).Find("Name").GetComponent<Text>().text = text;
            num++;
        }
        while (num < this.itemPanel.childCount)
        {
            this.itemPanel.GetChild(num).gameObject.SetActive(false);
            num++;
        }
    }

    public void Assign(CrewPosition position)
    {
        this.inventory.AssignCrewMember(position);
        SoundSys.PlaySound(8, true);
        this.Close();
    }

    public void Open()
    {
        CrewSeat[] array = this.ss.stats.modelData.CrewSpace();
        // With exactly one seat type that still has room there is nothing to choose, so the member
        // is assigned without showing the panel.
        if (array.Length == 1 && array[0].space > this.ss.crew.GetAssignedMembers(array[0].position).Count)
        {
            this.Assign(array[0].position);
            this.Close();
            return;
        }
        this.active = true;
        this.ShowData();
        this.mainPanel.SetActive(true);
    }

    public void Close()
    {
        this.active = false;
        this.mainPanel.SetActive(false);
    }

    public void ActivateTooltip(CrewPosition crewPosition)
    {
        this.tooltip.showExtras = false;
        this.tooltip.showImageText = false;
        this.tooltip.sprite = null;
        string text = crewPosition.ToString() + "\n\n";
        text += ColorSys.mediumGray;
        text += "Description here</color>";
        this.tooltip.ShowItem(text, false, false);
    }

    public void DeactivateTooltip()
    {
        if (this.tooltip != null)
        {
            this.tooltip.gameObject.SetActive(false);
        }
    }
}
