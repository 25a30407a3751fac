/*
 * A dialog choice that runs an NPCDialog action selected by dialogCode, and blocks or releases
 * player controls on request. Codes 2 and 4 both hire an escort for the given part, and any code
 * other than 1, 2 or 4 does nothing.
 */
using UnityEngine;

public class DialogAction : MonoBehaviour
{
    public int part = 1;
    public int dialogCode;
    private NPCDialog npcDialog;
    private PlayerControl pc;

    private void Start()
    {
        // The NPCDialog must sit exactly three levels above this object.
        this.npcDialog = base.transform.parent.parent.parent.GetComponent<NPCDialog>();
        this.pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
    }

    public void Execute()
    {
        switch (this.dialogCode)
        {
            case 1:
                this.npcDialog.DA_Extort();
                break;
            case 2:
            case 4:
                this.npcDialog.DA_HireEscort(this.part);
                break;
        }
    }

    public void BlockControls(bool condition)
    {
        if (condition)
        {
            this.pc.BlockControls(true);
            return;
        }
        this.pc.ReleaseControls(true);
    }
}
