/*
 * Shows an info panel message when the player enters this trigger and hides it on exit. With
 * keepMessage set, Update shows it again every 0.1 seconds while the player stays inside; a count
 * of zero or less means no repeat is pending.
 */
using UnityEngine;

public class MessageTrigger : MonoBehaviour
{
    public int messageCode = 1;
    private float count = -1;
    public bool keepMessage;

    private InfoPanelControl infoPanelControl;
    private GalaxyMap galaxyMap;

    void Awake()
    {
        // Needs a MainCanvas-tagged object with an InfoPanel child and a GalaxyMap-tagged object
        // to exist at Awake.
        infoPanelControl = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("InfoPanel").GetComponent<InfoPanelControl>();
        galaxyMap = GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>();
    }

    void Update()
    {
        if (count > 0)
        {
            count -= Time.deltaTime;

            if (count <= 0)
            {
                ShowMessage();
                count = 0.1f;
            }
        }
    }

    private void ShowMessage()
    {
        if (!galaxyMap.active)
        {
            string str = "";

            // Code 4 needs a JumpGateControl on the parent; the connected sector's x, y
            // coordinates become the message text. Other codes pass an empty string.
            if (messageCode == 4)// Inter System Message
            {
                int i = transform.parent.GetComponent<JumpGateControl>().jumpGate.connectedSector;

                str = GameData.data.sectors[i].x + ", " + GameData.data.sectors[i].y;
            }

            infoPanelControl.ShowText(messageCode, str, "");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            ShowMessage();
            
            if (keepMessage)
            {
                count = 0.1f;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            infoPanelControl.HideText(false);
            // Setting count to -1 stops the repeat, because Update only counts down positive
            // values.
            count = -1;
        }
    }
}
