/*
 * Keeps a rolling message log in the "SideInfo" panel of the main canvas, holding one string per
 * child slot. Messages fill the slots from the top, and once the last slot is used each new
 * message shifts the older ones up by one and takes the last slot. All state is static and is
 * built lazily by Validate and Reset. The other methods change the panel's size, visibility and
 * slot brightness.
 */
using UnityEngine;
using UnityEngine.UI;

public static class SideInfo
{
    public static int nextIndex = 0;
    private static Transform panel;
    private static string[] msgs;
    private static SideInfoSlot[] slots;
    private static int totalSlots;
    private static bool isFull = false;
    private static Color panelColor;

    /// <summary>
    /// Returns false when no object is tagged "MainCanvas". AddMsg is the only caller that stops on
    /// that result.
    /// </summary>
    public static bool Validate()
    {
        if (panel == null)
        {
            if (!GameObject.FindGameObjectWithTag("MainCanvas"))
            {
                return false;
            }
            Reset();
        }
        return panel != null;
    }

    public static void Reset()
    {
        // Rebuilds all state from the panel's children, which clears the log; the number of slots
        // equals the number of children.
        panel = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("SideInfo");
        panel.gameObject.SetActive(true);
        totalSlots = panel.childCount;
        msgs = new string[totalSlots];
        slots = new SideInfoSlot[totalSlots];

        for (int i = 0; i < totalSlots; i++)
        {
            slots[i] = panel.GetChild(i).GetComponent<SideInfoSlot>();
        }

        panelColor = panel.GetComponent<Image>().color;
        panelColor.a = 0f;
        panel.GetComponent<Image>().color = panelColor;

        nextIndex = 0;
        isFull = false;
    }

    public static void SetNormal()
    {
        Validate();
        // Normal mode is 400 wide and catches raycasts, while discreet mode is 210 wide and lets
        // clicks pass through.
        panel.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 215f);
        panel.GetComponent<Image>().raycastTarget = true;
        panel.gameObject.SetActive(true);
        DarkenPanel();
    }

    public static void SetDiscreet()
    {
        Validate();
        panel.GetComponent<RectTransform>().sizeDelta = new Vector2(210f, 215f);
        panel.GetComponent<Image>().raycastTarget = false;
        panel.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        Validate();
        panel.gameObject.SetActive(false);
    }

    public static void AddMsg(string msg)
    {
        if (!Validate())
        {
            return;
        }

        if(isFull)
        {
            CopyMsgs();
        }
        else
        {
            // Until the log is full, every new message sets the panel background alpha to zero.
            panelColor.a = 0f;
            panel.GetComponent<Image>().color = panelColor;
        }

        // Example with 3 slots: messages go to slots 0, 1 and 2. The fourth message shifts 1 to 0
        // and 2 to 1, then writes to slot 2. From then on nextIndex stays at the last index.
        msgs[nextIndex] = msg;
        slots[nextIndex].SetMsg(msg, 1f);

        if(nextIndex == totalSlots - 1)
        {
            isFull = true;
        }
        else
        {
            nextIndex++;
        }
    }

    private static void CopyMsgs()
    {
        // Copies the text, the current alpha and the fade timer, so a shifted message keeps its
        // fade state.
        for(int i = 0; i < totalSlots - 1; i++)
        {
            msgs[i] = msgs[i + 1];
            slots[i].SetMsg(msgs[i], slots[i + 1].color.a);
            slots[i].count = slots[i + 1].count;
        }
    }

    public static void LightPanel()
    {
        Validate();
        for(int i = 0; i < totalSlots; i++)
        {
            slots[i].LightOn();
        }
        panelColor.a = 0f;
        panel.GetComponent<Image>().color = panelColor;
    }

    public static void DarkenPanel()
    {
        Validate();
        for (int i = 0; i < totalSlots; i++)
        {
            slots[i].LightOff();
        }
        panelColor.a = 0f;
        panel.GetComponent<Image>().color = panelColor;
    }
}
