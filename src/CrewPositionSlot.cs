/*
 * Forwards this button's click, hover and hover-end to the CrewAssignDialog singleton, passing the
 * position set on the slot.
 */
using UnityEngine;

// a position button of CrewAssignDialog
public class CrewPositionSlot : MonoBehaviour
{
    public CrewPosition crewPosition;

    public void SlotClick()
    {
        CrewAssignDialog.inst.Assign(this.crewPosition);
    }

    public void SlotMouseEnter()
    {
        CrewAssignDialog.inst.ActivateTooltip(this.crewPosition);
    }

    public void SlotMouseExit()
    {
        CrewAssignDialog.inst.DeactivateTooltip();
    }
}
