/*
 * Shows each optional message object only when the player character has the matching perk and
 * hides it otherwise, skipping any that are unassigned.
 */
using UnityEngine;

public class CutSceneMsgControl : MonoBehaviour
{
    public GameObject msgLoneWolf;
    public GameObject msgScoundrel;

    private void Start()
    {
        if (this.msgLoneWolf != null)
        {
            this.msgLoneWolf.SetActive(PChar.HasPerk(PerkID.toughLoneWolf));
        }
        if (this.msgScoundrel != null)
        {
            this.msgScoundrel.SetActive(PChar.HasPerk(PerkID.cleverScoundrel));
        }
    }
}
