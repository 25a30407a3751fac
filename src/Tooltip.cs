/*
 * Drives a mouse-following tooltip panel that shows an item's text and sprite, optional extra text
 * blocks and, for ship items, a diagram of weapon slots. Child references are found lazily by
 * Setup, which Start and the public entry points call while they are still unset, so callers may
 * fill a tooltip before Start has run. ShowTooltipGlobal fills one or two tooltips side by side
 * for comparison: it sets sprite and flags, calls ShowItem to reset, place and show the panel,
 * then ShowExtras to add extra text. Update keeps the panel at the cursor and shows the extras
 * block only while the Shift button is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour
{
    /// <summary>
    /// Zero for the main tooltip; a nonzero value shows the top text header and shifts both the
    /// pivot and the image offset so this tooltip sits beside the first one.
    /// </summary>
    public int tooltipIndex;

    public Sprite sprite;

    /// <summary>
    /// Prefab cloned into the Slots container when a ship has more weapon slots than there are
    /// existing marker children.
    /// </summary>
    public GameObject weaponSlotPlacement;

    /// <summary>
    /// Gates the Extras block, which is still only visible while Shift is held; SetAltSpaceShip
    /// sets it and ShowTooltipGlobal clears it for non-ship items.
    /// </summary>
    public bool showExtras;

    /// <summary>
    /// Applied to the image caption's active state the next time ShowItem runs.
    /// </summary>
    public bool showImageText;

    private Transform imageTrans;

    private Transform slotsTrans;

    private Text mainText;

    private Text extraText1;

    private Text extraText2;

    private Text imageText;

    private Text topText;

    private GameObject extras;

    /// <summary>
    /// Set from screenCenter in ShowItem; makes SetPosition slide the vertical pivot with the
    /// cursor instead of snapping to one side.
    /// </summary>
    private bool center;

    private void Start()
    {
        // Only a tooltip not already set up by an earlier public call is hidden here, so one shown
        // before Start keeps its state.
        if (imageTrans == null)
        {
            Setup();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resolves children by fixed names, so renaming Image, Text, ExtraText1, ExtraText2, Extras,
    /// TopText or Slots in the prefab makes these lookups fail with a null reference.
    /// </summary>
    private void Setup()
    {
        imageTrans = transform.Find("Image");
        imageText = imageTrans.Find("Text").GetComponent<Text>();
        mainText = transform.Find("Text").GetComponent<Text>();
        extraText1 = transform.Find("ExtraText1").GetComponent<Text>();
        extraText2 = transform.Find("ExtraText2").GetComponent<Text>();
        extras = transform.Find("Extras").gameObject;
        topText = transform.Find("TopText").GetChild(0).GetComponent<Text>();
        if (tooltipIndex == 0)
        {
            topText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            topText.transform.parent.gameObject.SetActive(true);
        }
        slotsTrans = transform.Find("Extras").Find("Slots");
    }

    /// <summary>
    /// Lays out one marker per child of the ship's WeaponSlots, reusing existing children of Slots
    /// and instantiating more only when needed; surplus markers are deactivated afterwards, so the
    /// pool only grows.
    /// </summary>
    public void SetAltSpaceShip(GameObject shipModelGO)
    {
        if (imageTrans == null)
        {
            Setup();
        }
        ShipModel component = shipModelGO.GetComponent<ShipModel>();
        sprite = component.data.image;
        extras.transform.Find("Image").GetComponent<Image>().sprite = sprite;
        float drawScale = component.data.drawScale;
        // This local shadows the component's own transform for the rest of the method and refers
        // to the ship's WeaponSlots container.
        Transform transform = shipModelGO.transform.Find("WeaponSlots");
        for (int i = 0; i < transform.childCount; i++)
        {
            WeaponTurret component2 = transform.GetChild(i).GetComponent<WeaponTurret>();
            Vector3 localPosition = transform.GetChild(i).transform.localPosition;
            GameObject gameObject;
            if (i >= slotsTrans.childCount)
            {
                gameObject = Instantiate(weaponSlotPlacement);
                gameObject.transform.SetParent(slotsTrans, worldPositionStays: false);
            }
            else
            {
                gameObject = slotsTrans.GetChild(i).gameObject;
                slotsTrans.GetChild(i).gameObject.SetActive(true);
            }
            // A slot without a WeaponTurret gets no icon offset.
            Vector2 vector = component2 != null ? component2.iconTranslate : Vector2.zero;
            // Ship local X and Z map to UI X and Y, scaled by drawScale and stretched slightly per
            // axis; a slot at x 2, z 4 with no offset and drawScale 10 lands at (26, 50).
            gameObject.transform.localPosition = new Vector3((localPosition.x + vector.x) * drawScale * 1.3f, (localPosition.z + vector.y) * drawScale * 1.25f, 0f);
            // With a turret only the Button child takes the turret's base angle; without one the
            // whole marker follows the slot's Y rotation while the Button is held upright.
            if ((bool)component2)
            {
                gameObject.transform.Find("Button").eulerAngles = new Vector3(0f, 0f, 0f - component2.baseDegree);
            }
            else
            {
                gameObject.transform.eulerAngles = new Vector3(0f, 0f, 0f - transform.GetChild(i).localEulerAngles.y);
                gameObject.transform.Find("Button").eulerAngles = new Vector3(0f, 0f, 0f);
            }
            gameObject.GetComponent<WeaponPlaceSlot>().Setup(component2);
            bool flag = false;
            if ((bool)component2)
            {
                // The capacity label appears only for turrets with positive totalSpace, shown with
                // at most one decimal, so 12.0 prints as 12 and 7.5 as 7.5.
                flag = component2.totalSpace > 0f;
            }
            gameObject.transform.Find("Capacity").gameObject.SetActive(flag);
            if (flag)
            {
                gameObject.transform.Find("Capacity").GetComponentInChildren<Text>().text = component2.totalSpace.ToString("0.#");
            }
            // Reset to zero world rotation so the label stays level even when the marker itself
            // was rotated.
            gameObject.transform.Find("Capacity").transform.eulerAngles = Vector3.zero;
        }
        // Hides markers left over from a previously shown ship with more slots.
        for (int j = transform.childCount; j < slotsTrans.childCount; j++)
        {
            slotsTrans.GetChild(j).gameObject.SetActive(false);
        }
        // Ship tooltips enable the extras block so the slot diagram can appear while Shift is
        // held.
        showExtras = true;
    }

    private void Update()
    {
        if (base.gameObject.activeSelf)
        {
            SetPosition();
        }
        // Recomputed every frame, so releasing Shift hides the extras immediately.
        extras.SetActive(showExtras && Input.GetButton("Shift"));
    }

    public void ShowExtras(string text1, string text2)
    {
        ShowExtras(text1, text2, "\n\n");
    }

    /// <summary>
    /// Appends lineBreak to the main text rather than replacing it, so it must follow ShowItem,
    /// which resets mainText; a second call appends again. It does not call Setup, so the text
    /// fields must already be resolved.
    /// </summary>
    public void ShowExtras(string text1, string text2, string lineBreak)
    {
        extraText1.text = text1;
        extraText2.text = text2;
        mainText.text += lineBreak;
    }

    public void ShowTopText(string text)
    {
        if (topText == null)
        {
            Setup();
        }
        topText.text = text;
    }

    /// <summary>
    /// Anchors the panel at the cursor and picks a pivot so it opens toward screen space: right of
    /// the cursor on the left half, left of it on the right half, and above or below by vertical
    /// half. Each tooltipIndex step shifts the horizontal pivot by one panel width, so on the right
    /// half tooltip 1 gets pivot.x 2.05.
    /// </summary>
    private void SetPosition()
    {
        Vector3 mousePosition = Input.mousePosition;
        float num = 1f * (float)tooltipIndex;
        Vector2 pivot = new Vector2(-0.1f - num, -0.1f);
        if (mousePosition.x > (float)Screen.width / 2f)
        {
            pivot.x = 1.05f + num;
        }
        if (center)
        {
            // Pivot Y runs from -0.1 at the bottom edge to 1.1 at the top; at mid-height it is
            // 0.5, centering the panel vertically on the cursor.
            pivot.y = Mathf.Lerp(-0.1f, 1.1f, mousePosition.y / (float)Screen.height);
        }
        else if (mousePosition.y > (float)Screen.height / 2f)
        {
            pivot.y = 1.1f;
        }
        GetComponent<RectTransform>().pivot = pivot;
        base.transform.position = mousePosition;
    }

    /// <summary>
    /// Fills tooltip1 from genItem and, when genItem2 is not null, tooltip2 from genItem2; flag
    /// marks a second item, flag2 requests the large image and flag3 centered vertical placement.
    /// </summary>
    public static void ShowTooltipGlobal(GenericCargoItem genItem, GenericCargoItem genItem2, Tooltip tooltip1, Tooltip tooltip2)
    {
        bool flag = genItem2 != null;
        bool flag2 = false;
        bool flag3 = false;
        // Padding that reserves room on the first line for the small icon; it is dropped when
        // tooltip1 has no sprite or for ship items, and the same prefix is also used for the
        // second item's text.
        string str = "<size=12>               </size>";
        tooltip1.sprite = genItem.sprite;
        if (tooltip1.sprite == null)
        {
            str = "";
        }
        string text = "";
        string text2 = "";
        string extraText = "";
        string extraText2 = "";
        string lineBreak = "";
        string lineBreak2 = "";
        // This item type loads ship models for both items from a path built with the two-digit
        // zero-padded ID, so ID 7 gives ShipModel07.
        if (genItem.itemType == 4)
        {
            str = "";
            flag2 = true;
            flag3 = true;
            tooltip1.SetAltSpaceShip(ObjManager.GetShip("Ship Models/ShipModel" + genItem.itemID.ToString("D2")));
            tooltip1.showImageText = true;
            text = GenData.GetShipUnlockString(genItem.itemID);
            tooltip2.SetAltSpaceShip(ObjManager.GetShip("Ship Models/ShipModel" + genItem2.itemID.ToString("D2")));
            tooltip2.showImageText = true;
            tooltip2.ShowTopText(Lang.Get(5, 272));
            text2 = GenData.GetShipUnlockString(genItem2.itemID);
        }
        else
        {
            // The same Tooltip objects are reused, so flags left over from an earlier ship tooltip
            // are cleared here.
            tooltip1.showExtras = false;
            tooltip1.showImageText = false;
            tooltip2.showExtras = false;
            tooltip2.showImageText = false;
            if (genItem.itemType == 1)
            {
                text = ColorSys.gray + Lang.Get(5, 151) + ": </color><b>" + genItem.space + "</b>";
                extraText = GameData.data.weaponList[genItem.itemID].GetWeaponType(ColorSys.infoText2);
                lineBreak = "\n";
            }
            if (genItem.itemType == 2)
            {
                tooltip2.ShowTopText(Lang.Get(5, 273));
                // A single space keeps text non-empty so the extras are still applied for this
                // type.
                text = " ";
                extraText = EquipmentDB.GetEquipment(genItem.itemID).GetEquipmentType(ColorSys.infoText2);
                lineBreak = "\n";
                if (flag)
                {
                    text2 = " ";
                    extraText2 = EquipmentDB.GetEquipment(genItem2.itemID).GetEquipmentType(ColorSys.infoText2);
                    lineBreak2 = "\n\n";
                }
            }
        }
        if (genItem.itemType == 3 && genItem.itemID == 54)
        {
            flag3 = true;
        }
        // ShowItem must run first because it overwrites mainText and clears the extra texts that
        // ShowExtras then fills and appends to.
        tooltip1.ShowItem(str + genItem.str, flag2, flag3);
        if (text != "")
        {
            tooltip1.ShowExtras(text, extraText, lineBreak);
        }
        if (flag)
        {
            tooltip2.sprite = genItem2.sprite;
            tooltip2.ShowItem(str + genItem2.str, flag2, flag3);
            if (text2 != "")
            {
                tooltip2.ShowExtras(text2, extraText2, lineBreak2);
            }
        }
    }

    /// <summary>
    /// Resets the extra texts, sets the main text and image, positions the panel and activates it.
    /// The image sits right of the panel origin and is pulled back on the right half of the screen:
    /// a small image on tooltip 0 goes from 39 to 39 - 391 = -352, and on tooltip 1 from 379 to 379
    /// - 1071 = -692.
    /// </summary>
    public void ShowItem(string text, bool bigImage = false, bool screenCenter = false)
    {
        if (imageTrans == null)
        {
            Setup();
        }
        extraText1.text = "";
        extraText2.text = "";
        // Same visibility rule as Update, applied now so the first shown frame is already correct.
        extras.SetActive(showExtras && Input.GetButton("Shift"));
        imageText.gameObject.SetActive(showImageText);
        // center must be set before SetPosition so the first placement uses the new mode.
        center = screenCenter;
        SetPosition();
        imageTrans.GetComponent<Image>().sprite = sprite;
        // An item without a sprite hides the image rather than showing an empty frame.
        if (sprite != null)
        {
            imageTrans.GetComponent<Image>().enabled = true;
        }
        else
        {
            imageTrans.GetComponent<Image>().enabled = false;
        }
        mainText.text = text;
        Vector3 localPosition = imageTrans.GetComponent<RectTransform>().localPosition;
        if (bigImage)
        {
            imageTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(128f, 128f);
            localPosition.x = 241 + tooltipIndex * 340;
        }
        else
        {
            imageTrans.GetComponent<RectTransform>().sizeDelta = new Vector2(50f, 50f);
            localPosition.x = 39 + tooltipIndex * 340;
        }
        if (Input.mousePosition.x > (float)Screen.width / 2f)
        {
            localPosition.x -= 391 + tooltipIndex * 680;
        }
        imageTrans.GetComponent<RectTransform>().localPosition = localPosition;
        base.gameObject.SetActive(true);
    }
}
