/*
 * Manages one perk slot on the new-game setup screen, which holds at most one perk picked from a
 * perk panel. Validate runs once per instance: it finds the child objects and the setup
 * controller, and sets the lock from a stored Steam stat. Start, CallOpenPerkPanel, AddPerk and
 * AddDefaultLockPerk all call Validate first, so they work in any order. AddPerk needs the setup
 * controller to accept the perk, then reuses or creates a single perk view and registers the slot.
 * RemovePerk hides that view and drops the perk from the shared selected list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AddPerkControl : MonoBehaviour
{
    public bool locked;
    public int slotUnlockLevel;
    public GameObject basePerkGO;
    public PerkType[] types;
    public Perk defaultPerk;

    private GameObject emptyPerkGO;
    private GameObject perkGO;
    private GameObject btnRemove;
    private GameObject imgLock;
    private NewGameSetupControl newGameSC;

    private void Validate()
    {
        // emptyPerkGO doubles as the initialized flag, so the lookups and the Steam stat read
        // happen only on the first call.
        if (emptyPerkGO != null) { return; }

        emptyPerkGO = transform.Find("EmptyPerk").gameObject;
        btnRemove = transform.Find("BtnRemove").gameObject;
        imgLock = transform.Find("ImgLock").gameObject;
        newGameSC = GameObject.Find("MainMenu").transform.Find("NewGameSetup").GetComponent<NewGameSetupControl>();

        btnRemove.SetActive(false);

        // An unlock level of 0 or less keeps the locked value set in the inspector. Otherwise the
        // slot unlocks once the stored max character level reaches it: unlock level 5 with stat 5
        // unlocks, and stat 4 locks.
        if (slotUnlockLevel > 0)
        {
            int level;
            Steamworks.SteamUserStats.GetStat("stat_max_char_level", out level);

            if (slotUnlockLevel <= level) { locked = false; }
            else { locked = true; }
        }

        SetLevelLock(locked);

        if (!locked)
        {
            imgLock.SetActive(false);
        }
    }

    void Start()
    {
        Validate();
    }

    private void SetLevelLock(bool mode)
    {
        if (mode)
        {
            emptyPerkGO.transform.Find("TextAdd").gameObject.SetActive(false);
            emptyPerkGO.transform.Find("TextLevel").gameObject.SetActive(true);
            emptyPerkGO.transform.Find("TextLevel").GetComponent<Text>().text = Lang.Get(5, 41) + "\n" + slotUnlockLevel;
        }
        else
        {
            emptyPerkGO.transform.Find("TextAdd").gameObject.SetActive(true);
            emptyPerkGO.transform.Find("TextLevel").gameObject.SetActive(false);
        }
    }

    public void CallOpenPerkPanel()
    {
        Validate();

        if (!locked)
        {
            PerkDB.Open(types, this, true);
        }
    }

    /// <summary>
    /// Add a perk, returns FALSE if conditions is not satisfied
    /// </summary>
    public bool AddPerk(Perk perk)
    {
        Validate();

        if (!newGameSC.AddPerk(perk)) return false;

        if (perkGO == null)
        {
            perkGO = (GameObject)Instantiate(basePerkGO, transform);
            // Moving the remove button and lock image to the end of the child list keeps them
            // drawn over the newly created perk view.
            btnRemove.transform.SetAsLastSibling();
            imgLock.transform.SetAsLastSibling();
        }

        perkGO.GetComponent<PerkControl>().Setup(perk, null, this, false, null);
        perkGO.gameObject.SetActive(true);

        NewGameSetupControl.apcList.Add(this);

        btnRemove.SetActive(true);

        return true;
    }

    public void RemovePerk()
    {
        if (perkGO != null && !locked)
        {
            Perk perk = perkGO.GetComponent<PerkControl>().perk;
            NewGameSetupControl.selectedPerks.Remove(perk);
            perkGO.gameObject.SetActive(false);

            newGameSC.ShowStartingPoints();
            btnRemove.SetActive(false);
        }
    }

    public void AddDefaultLockPerk(bool mode)
    {
        Validate();

        if (defaultPerk == null) { return; }

        if (mode)
        {
            RemovePerk();
            // A fresh copy of the default perk asset is added, so the slot never holds the shared
            // asset itself.
            AddPerk(Instantiate(defaultPerk));
        }
        else { RemovePerk(); }

    }

    public void SetLockMode(bool lockMode)
    {
        locked = lockMode;

        if (lockMode)
        {
            imgLock.SetActive(true);
            btnRemove.SetActive(false);
        }
        else
        {
            imgLock.SetActive(false);
            btnRemove.SetActive(true);
        }
    }
}
