/*
 * Adds beginStatusName to the target ship on Begin and removes it on End. End then optionally adds
 * endStatusName and schedules RemoveEndStatus after endStatusDuration seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffStatusChange : BuffBase
{
    [Tooltip("Status to add when the buff BEGINS")]
    public ShipStatusName beginStatusName;
    [Tooltip("Status to add when the buff ENDS")]
    public ShipStatusName endStatusName;
    [Tooltip("How long before removing the end status?")]
    public float endStatusDuration = 1;
    public bool showEndStatusMessage;

    protected override void Begin()
    {
        base.Begin();

        if (targetSS != null && beginStatusName != ShipStatusName.None)
        {
            targetSS.status.Add(beginStatusName, true);
            // The flag makes End remove the begin status only if Begin actually added it.
            needToResetTempValues = true;
        }
    }

    protected override void End()
    {
        // Remove the begin status first
        if (targetSS != null && needToResetTempValues && beginStatusName != ShipStatusName.None)
        {
            targetSS.status.Remove(beginStatusName, true);
            needToResetTempValues = false;
        }

        // Then, if desired, add an ending status
        if (targetSS != null && endStatusName != ShipStatusName.None)
        {
            targetSS.status.Add(endStatusName, showEndStatusMessage);
            // Invoke finds the method by name, so renaming RemoveEndStatus silently stops the
            // removal. The call also never runs if this component is destroyed first.
            Invoke("RemoveEndStatus", endStatusDuration);
        }

        base.End();
    }

    protected void RemoveEndStatus()
    {
        if (targetSS != null && endStatusName != ShipStatusName.None)
        {
            targetSS.status.Remove(endStatusName, showEndStatusMessage);
        }
    }
}
