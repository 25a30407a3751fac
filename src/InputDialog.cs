/*
 * Modal quantity or rename dialog shared through inst. Open stores the mode and target index,
 * fills the texts, blocks player keyboard input and shows the number field for modes below 10 or
 * the text field otherwise. Execute, from the button or UISubmit, routes the quantity to the
 * market or inventory, or writes the weapon or crew name, then closes; Cancel just closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class InputDialog : MonoBehaviour {

    /// <summary>
    /// The first instance to wake becomes the shared one; any later instance keeps its own fields
    /// but is not reachable here.
    /// </summary>
    public static InputDialog inst;

    // 0 - market buy
    // 1 - cargo sell
    // 2 - station cargo transfer
    // 3 - station cargo withdraw
    // 4 - jettison cargo
    // 10 - weapon rename dialog
    // 12 - character rename dialog

    public int var1;
    /// <summary>
    /// True between Open and Close; Update reacts to Cancel and UISubmit only while it is set.
    /// </summary>
    bool active;

    int mode;

    GameObject panel;
    PlayerControl pc;
    Market market;
    Inventory inventory;

    InputField numberInput;
    InputField textInput;

    Text btnExecuteText;
    Text titleText;

    Player player;

    void Awake() {
        if (inst == null) {
            inst = this;
        }
        panel = transform.Find("Panel").gameObject;
        numberInput = panel.transform.Find("NumberInput").GetComponent<InputField>();
        textInput = panel.transform.Find("TextInput").GetComponent<InputField>();
        btnExecuteText = panel.transform.Find("BtnExecute").GetComponentInChildren<Text>();
        titleText = panel.transform.Find("Text").GetComponent<Text>();
        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
        market = transform.parent.Find("StationDocking").Find("MarketPanel").GetComponent<Market>();
        inventory = transform.parent.Find("Inventory").GetComponent<Inventory>();
        player = ReInput.players.GetPlayer(0);

        // set default number
        numberInput.text = "50";

        panel.SetActive(false);
    }

    void Update() {

        if (active) {
            if (player.GetButtonDown("Cancel")) {
                Close();
            }

            if (player.GetButtonDown("UISubmit")) {
                Execute();
            }
        }
    }

    public void Execute() {

        // Quantity modes stop on an empty field or a number below 1, such as "0"; rename modes use
        // a count of 1 and so always pass.
        if (mode < 10 && numberInput.text == "") {
            return;
        }

        int num = mode < 10 ? int.Parse(numberInput.text) : 1;
        if (num < 1) {
            return;
        }

        if (mode == 0) {
            market.BuyMarketItem(num);
        }
        if (mode == 1) {
            inventory.SellCargoItem(num);
        }
        // Store and withdraw share a single inventory call.
        if (mode == 2 || mode == 3) {
            inventory.LoadUnloadX(num);
        }
        if (mode == 4) {
            inventory.JettisonItem(num);
        }

        if (mode == 10) {
            GameData.data.weaponList[var1].name = textInput.text;
            inventory.RefreshIfOpen(null, true, true);
        }

        if (mode == 12) {
            // When no crew member has id var1, the null-conditional skips the rename, but the
            // refreshes still run.
            CrewDB.GetCrewMember(var1)?.aiChar.SetNickname( textInput.text );
            inventory.RefreshIfOpen(null, true, true);
            FleetControl.instance.Refresh();
        }

        Close();
    }

    /// <summary>
    /// Quantity modes reuse the localized button label as the title; rename modes pre-fill the
    /// current name and label the button Set.
    /// </summary>
    void ShowData() {
        if (mode == 0) {
            btnExecuteText.text = Lang.Get(0, 45); // buy
        }
        if (mode == 1) {
            btnExecuteText.text = Lang.Get(0, 64); // sell
        }
        if (mode == 2) {
            btnExecuteText.text = Lang.Get(0, 172); // "Store";
        }
        if (mode == 3) {
            btnExecuteText.text = Lang.Get(0, 170); // withdraw
        }
        if (mode == 4) {
            btnExecuteText.text = Lang.Get(0, 325); // "Eject";
        }

        if (mode <= 4) {
            titleText.text = btnExecuteText.text;
        }

        if (mode == 10) {

            TWeapon weapon = GameData.data.weaponList[var1];

            textInput.text = weapon.name;
            titleText.text = Lang.Get(5, 320, "<b>" + weapon.name + "</b>"); // rename %s

        }

        if (mode == 12) {

            CrewMember member = CrewDB.GetCrewMember( var1 );

            textInput.text = member.aiChar.nickname;
            titleText.text = Lang.Get(5, 321, "<b>" + member.aiChar.name + "</b>");
        }

        if (mode >= 10) {
            btnExecuteText.text = Lang.Get(0, 216); // Set
        }
    }

    /// <summary>
    /// Mode and var1 must be set before ShowData reads them. Caret position 2 sits at the end of
    /// the default "50".
    /// </summary>
    public void Open(int newMode, int newVar1 = 0) {
        active = true;
        mode = newMode;
        var1 = newVar1;

        ShowData();

        if (pc) {
            pc.blockKeyboard = true;
        }
        panel.SetActive(true);

        if (mode < 10) {
            numberInput.gameObject.SetActive(true);
            textInput.gameObject.SetActive(false);

            numberInput.Select();
            numberInput.selectionFocusPosition = 2;
        }

        if (mode >= 10) {
            numberInput.gameObject.SetActive(false);
            textInput.gameObject.SetActive(true);

            textInput.Select();
        }
    }

    /// <summary>
    /// Releases the keyboard block so player controls respond again.
    /// </summary>
    public void Close() {
        active = false;
        if (pc) {
            pc.blockKeyboard = false;
        }
        panel.SetActive(false);
    }
}
