/*
 * Edits the player ship's loot filter through two dropdowns and five toggles. Open fetches the
 * filter from the ship, copies its values into the controls and shows the panel. SaveOptions
 * copies the controls back, so Open must run first. Close only hides the panel and does not save.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootfilterControl : MonoBehaviour
{
    private Lootfilter lootfilter;

    private Dropdown tierDropdown1, tierDropdown2;

    private Toggle collectEliteToggle, collectBossToggle, collectFactionToggle,
        collectJunkToggle, collectAmmoToggle;

    private void Validate()
    {
        // Child controls are looked up by name once and cached; a set tierDropdown1 stands for all
        // seven.
        if (tierDropdown1 == null)
        {
            tierDropdown1 = transform.Find("TierDropdown1").GetComponent<Dropdown>();
            tierDropdown2 = transform.Find("TierDropdown2").GetComponent<Dropdown>();
            collectEliteToggle = transform.Find("AlwaysCollectElite").GetComponent<Toggle>();
            collectBossToggle = transform.Find("AlwaysCollectBoss").GetComponent<Toggle>();
            collectFactionToggle = transform.Find("AlwaysCollectFaction").GetComponent<Toggle>();
            collectJunkToggle = transform.Find("CollectJunk").GetComponent<Toggle>();
            collectAmmoToggle = transform.Find("CollectAmmo").GetComponent<Toggle>();
        }
    }

    public void Open()
    {
        Validate();

        lootfilter = PlayerControl.inst.GetSpaceShip.shipData.GetLootfilter();

        ShowData();

        gameObject.SetActive(true);
    }

    public void SaveOptions()
    {
        Validate();

        // Dropdown indexes are stored directly as the collect and destroy tiers, so each
        // dropdown's option order must match the tier numbering.
        lootfilter.tierCollect = tierDropdown1.value;
        lootfilter.tierDestroy = tierDropdown2.value;
        lootfilter.alwaysCollectElite = collectEliteToggle.isOn;
        lootfilter.alwaysCollectBoss = collectBossToggle.isOn;
        lootfilter.alwaysCollectFaction = collectFactionToggle.isOn;
        lootfilter.collectJunk = collectJunkToggle.isOn;
        lootfilter.collectAmmo = collectAmmoToggle.isOn;
    }

    private void ShowData()
    {
        Validate();

        tierDropdown1.value = lootfilter.tierCollect;
        tierDropdown2.value = lootfilter.tierDestroy;
        collectEliteToggle.isOn = lootfilter.alwaysCollectElite;
        collectBossToggle.isOn = lootfilter.alwaysCollectBoss;
        collectFactionToggle.isOn = lootfilter.alwaysCollectFaction;
        collectJunkToggle.isOn = lootfilter.collectJunk;
        collectAmmoToggle.isOn = lootfilter.collectAmmo;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
