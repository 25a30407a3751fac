/*
 * Rebuilds a list of equipment rows inside ssPanel at Start and every updateTime seconds. It grows
 * or shrinks the set of slot objects to match the equipment count. It sorts the list, resizes the
 * panel to fit, and writes each entry's item level, id and name, tech level, and price into its
 * row.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentManagement : MonoBehaviour
{
    public Transform ssPanel;
    public GameObject equipManagementSlot;
    public float updateTime = 0.5f;
    private float count;

    // Start is called before the first frame update
    void Start()
    {
        LoadEquipments();
    }

    // Update is called once per frame
    void Update()
    {
        count -= Time.deltaTime;
        if (count <= 0)
        {
            LoadEquipments();
            count = updateTime;
        }
    }

    public void LoadEquipments()
    {
        EquipmentDB.ClearDatabase();
        // The count is read after ClearDatabase, and that value sets both the number of rows and
        // the loop range.
        int qty = EquipmentDB.count;

        UpdateSlotsNumber(qty);
        EquipmentDB.SortListByIL();

        // Each row takes 18 units of height plus 5 of padding. For example, 10 items make the
        // panel 185 tall, and its width is kept.
        Vector2 pos = new Vector2(ssPanel.GetComponent<RectTransform>().sizeDelta.x, qty * 18 + 5);
        ssPanel.GetComponent<RectTransform>().sizeDelta = pos;

        for (int i = 0; i < qty; i++)
        {
            Equipment equip = EquipmentDB.GetEquipmentByIndex(i);
            // Rows are matched to entries by child index, so the row order follows the sorted
            // list.
            ssPanel.GetChild(i).GetComponent<EquipmentManagementSlot>().equip = equip;
            ssPanel.GetChild(i).Find("TextIL").GetComponent<Text>().text = equip.itemLevel.ToString();
            ssPanel.GetChild(i).Find("TextName").GetComponent<Text>().text = "(" + equip.id.ToString() + ") " + equip.GetNameModified(1, 2);
            ssPanel.GetChild(i).Find("TextTL").GetComponent<Text>().text = equip.techLevel.ToString();
            ssPanel.GetChild(i).Find("TextPrice").GetComponent<Text>().text = MarketSystem.GetSimplePriceString(equip.price);
        }
    }

    public void ShowEquipmentStats(Equipment equip)
    {
    }

    void UpdateSlotsNumber(int totalItems)
    {
        // A positive difference removes extra children from the end. A negative one, after the
        // sign flip, creates that many new slots. If the counts are equal, both loops are skipped.
        int countDiff = ssPanel.childCount - totalItems;

        //Remove slots
        for (int i = 0; i < countDiff; i++)
        {
            Destroy(ssPanel.GetChild(ssPanel.childCount - i - 1).gameObject);
        }

        //Create Slots
        countDiff *= -1;
        for (int i = 0; i < countDiff; i++)
        {
            GameObject equipManageSlot = Instantiate(equipManagementSlot);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position.
            equipManageSlot.transform.SetParent(ssPanel, false);
        }
    }

}
