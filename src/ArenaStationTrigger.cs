/*
 * When the player enters the station trigger, refreshes the arena station and, outside permadeath,
 * asks for at most one save per preparation phase; ArenaControl clears autoSaved when each
 * preparation phase begins.
 */
using UnityEngine;

public class ArenaStationTrigger : MonoBehaviour
{
    private ArenaControl arenaControl;

    private void Awake()
    {
        this.arenaControl = base.transform.parent.GetComponent<ArenaControl>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            this.arenaControl.UpdateStation();
            if (!GameData.data.permadeath && !this.arenaControl.autoSaved)
            {
                this.arenaControl.CallSaveGame();
                this.arenaControl.autoSaved = true;
            }
        }
    }
}
