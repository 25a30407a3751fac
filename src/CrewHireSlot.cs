/*
 * Fills one row of a station's hire list with a crew member's name and level, portrait, price and
 * requirement. It shows a placeholder row when no crew member is set. Hover shows the crew tooltip
 * through the canvas's two tooltips, and the hire button passes the crew id to the DockingUI given
 * in Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrewHireSlot : MonoBehaviour
{

    public CrewMember crewMember;
    //---------------
    private DockingUI dockingUI;
    private Tooltip tooltip;
    private Tooltip tooltip2;

    /// <summary>
    /// Both tooltips must exist under the "MainCanvas" object, or these lookups throw.
    /// </summary>
    void Awake(){
        tooltip = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip").GetComponent<Tooltip>();
        tooltip2 = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip2").GetComponent<Tooltip>();
    }

    /// <summary>
    /// crewMember must be assigned before this call. The name line shows the level in brackets,
    /// e.g. "Name [4]".
    /// </summary>
    public void Setup(DockingUI dockingUI){
        if(crewMember == null){
            transform.Find("Name").GetComponent<Text>().text = "CREW ERROR";
            transform.Find("Image").GetComponent<Image>().sprite = null;
            transform.Find("Price").GetComponent<Text>().text = "";
            transform.Find("Requirement").GetComponent<Text>().text = "";
        }else{
            transform.Find("Name").GetComponent<Text>().text = "<b>" + crewMember.GetNameModified() + " </b>"+ " [" + crewMember.aiChar.level + "]";
            transform.Find("Image").GetComponent<Image>().sprite = crewMember.aiChar.GetImage();
            transform.Find("Price").GetComponent<Text>().text = MarketSystem.GetSimplePriceString(crewMember.GetHirePrice());
            transform.Find("Requirement").GetComponent<Text>().text = crewMember.GetRequirementString();
        }

        this.dockingUI = dockingUI;
    }

    public void ShowCrewInfo(){
        // Type 5 builds the crew member's entry for the shared tooltip.
        Tooltip.ShowTooltipGlobal(new GenericCargoItem(5, crewMember.id, crewMember.rarity), null, tooltip, tooltip2);
    }

    public void HideCrewInfo(){
        if(tooltip != null) tooltip.gameObject.SetActive(false);
        if(tooltip2 != null) tooltip2.gameObject.SetActive(false);
    }

    public void HireCrew(){
        // Setup must have run first, because dockingUI is only set there.
        dockingUI.HireCrew(crewMember.id);
        HideCrewInfo();
    }

}
