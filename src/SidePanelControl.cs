/*
 * Builds side notification cards under this object. Each call instantiates a new sidePanelPerk
 * card, writes a small heading and a bold coloured name into "Title", and places a perkGO instance
 * under "Placement", set up for a perk, a ship or a crew member. SidePanel is a static front end
 * that finds this control on the main canvas and forwards records looked up by ID in the matching
 * database. Cards stack as new children, and nothing here removes them.
 */
using UnityEngine;
using UnityEngine.UI;

public class SidePanelControl : MonoBehaviour
{
    public GameObject sidePanelPerk, perkGO;

    public void ShowPerk(Perk perk, int mode, bool justUnlocked)
    {
        // Each call adds another card; earlier cards are not reused.
        GameObject perkPanelInstance = Instantiate(sidePanelPerk, transform) as GameObject;

        string msg;

        // Mode 1 uses heading text 260 and hides "BG2". Any other mode uses 261 and shows "BG2".
        if (mode == 1)
        {
            msg = "<size=12>" + Lang.Get(0,260,perk.Type()) + "</size>\n<b>" + ColorSys.infoText2 + perk.Name() + "</color></b>";
            perkPanelInstance.transform.Find("BG2").gameObject.SetActive(false);
        }
        else
        {
            msg = "<size=12>" + Lang.Get(0, 261, perk.Type()) + "</size>\n<b>" + ColorSys.infoText2 + perk.Name() + "</color></b>";
            perkPanelInstance.transform.Find("BG2").gameObject.SetActive(true);
        }

        perkPanelInstance.transform.Find("Title").GetComponent<Text>().text = msg;

        GameObject perkInstance = Instantiate(perkGO, perkPanelInstance.transform.Find("Placement")) as GameObject;

        PerkControl perkControl = perkInstance.GetComponent<PerkControl>();
        // Only the perk and the justUnlocked flag are passed; the other arguments are null.
        perkControl.Setup(perk, null, null, justUnlocked, null);
    }

    public void ShowShipUnlock(ShipModelData shipModel)
    {
        GameObject perkPanelInstance = Instantiate(sidePanelPerk, transform) as GameObject;

        string msg = "<size=12>" + Lang.Get(0, 262) + "</size>\n<b>" + ColorSys.infoText2 + shipModel.modelName + "</color></b>";

        perkPanelInstance.transform.Find("Title").GetComponent<Text>().text = msg;
        // Ship and crew cards always hide "BG2".
        perkPanelInstance.transform.Find("BG2").gameObject.SetActive(false);

        GameObject perkInstance = Instantiate(perkGO, perkPanelInstance.transform.Find("Placement")) as GameObject;

        PerkControl perkControl = perkInstance.GetComponent<PerkControl>();
        perkControl.SetupShip(shipModel, null);
    }

    public void ShowCrewmanUnlock(CrewMember crewMember)
    {
        GameObject perkPanelInstance = Instantiate(sidePanelPerk, transform) as GameObject;

        string msg = "<size=12>" + Lang.Get(23, 158) + "</size>\n<b>" + ColorSys.infoText2 + crewMember.GetNameModified(12, false) + "</color></b>";

        perkPanelInstance.transform.Find("Title").GetComponent<Text>().text = msg;
        perkPanelInstance.transform.Find("BG2").gameObject.SetActive(false);

        GameObject perkInstance = Instantiate(perkGO, perkPanelInstance.transform.Find("Placement")) as GameObject;

        PerkControl perkControl = perkInstance.GetComponent<PerkControl>();
        perkControl.SetupCrewman(crewMember, null);
    }
}

public class SidePanel
{
    /// <summary>
    /// The cached control is found the first time any Show method runs and is reused after that.
    /// </summary>
    private static SidePanelControl spc;

    private static bool Validate()
    {
        if(spc == null)
        {
            // The lookup expects a "SidePanel" child under the object tagged "MainCanvas".
            spc = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("SidePanel").GetComponent<SidePanelControl>();
        }
        return spc != null;
    }

    public static void ShowPerk(int id, int mode, bool justUnlocked)
    {
        if (!Validate())
        {
            return;
        }
        // Fetches the perk record by ID and forwards it with the mode and flag unchanged.
        spc.ShowPerk(PerkDB.Get(id), mode, justUnlocked);
    }

    public static void ShowShipUnlock(int shipID)
    {
        if (!Validate())
        {
            return;
        }
        spc.ShowShipUnlock(ShipDB.GetModel(shipID));
    }

    public static void ShowCrewmanUnlock(int crewMemberID)
    {
        if(!Validate())
        {
            return;
        }
        spc.ShowCrewmanUnlock(CrewDB.GetCrewMember(crewMemberID));
    }
}
