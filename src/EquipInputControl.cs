/*
 * Captures one key press to use as a new binding. ShowInputPanel stores the mode, blocks player
 * keyboard input and enables the component. Update then scans every KeyCode each frame until a key
 * goes down or Cancel is pressed. ReturnKey routes the key to the inventory item, launch or dock
 * binding for the stored mode, then closes the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class EquipInputControl : MonoBehaviour
{
    public static EquipInputControl inst;
    private GameObject panel;
    private Text msgText;

    private PlayerControl pc;
    private ShipInfo shipInfo;
    private Player player;

    private int mode;   // 1: inventory key, 2: launch key, 3: dock key
    public enum InputType { Launch = 2, Dock = 3 }

    void Awake()
    {
        if (inst != null)
            Debug.Log("ERROR? EquipInputControl instance already exists.");
        // A second instance is only logged; the static reference always points to the newest one.
        inst = this;

        player = ReInput.players.GetPlayer(0);

        panel =     transform.Find("Panel").gameObject;
        msgText =   panel.transform.Find("Text").GetComponent<Text>();

        pc =        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
        shipInfo =  transform.parent.Find("Inventory").GetComponent<ShipInfo>();

        // Starting disabled keeps the per-frame scan of all KeyCode values off until
        // ShowInputPanel turns it on.
        enabled = false;
        panel.SetActive(false);
    }

    void Update()
    {
        if (player.GetButtonDown("Cancel"))
        {
            CloseInputPanel();
            return;
        }

        foreach (KeyCode vKey in Enum.GetValues(typeof(KeyCode)))
        {
            // Escape is excluded so it can never become a binding.
            if (Input.GetKeyDown(vKey) && vKey != KeyCode.Escape)
                ReturnKey(vKey);
        }
    }

    /// <summary>
    /// A mode outside 1 to 3 binds nothing but still closes the panel.
    /// </summary>
    void ReturnKey(KeyCode key)
    {
        if (mode == 1)
            shipInfo.SetItemKey(key);
        if (mode == 2)
            FleetControl.instance.behaviorControl.ChangeLaunchKey(key);
        if (mode == 3)
            FleetControl.instance.behaviorControl.ChangeDockKey(key);
        CloseInputPanel();
    }

    public void ShowInputPanel(string itemName, int newMode)
    {
        mode = newMode;
        msgText.text = Lang.Get(6, 65, itemName);

        enabled = true;
        if (pc) pc.blockKeyboard = true;
        panel.SetActive(true);
    }

    public void CloseInputPanel()
    {
        enabled = false;
        if (pc) pc.blockKeyboard = false;
        panel.SetActive(false);
    }
}
