/*
 * Manages a single player-placed custom waypoint and its arrow, and spawns extra collectible
 * arrows. Clicking sets the marker at the mouse's world position, or removes it if the click lands
 * within 80 units of the active marker. Update polls every 0.25 s and removes the marker with a
 * sound once the player comes within 50 units. Both arrow panels are shown and hidden together.
 */
using UnityEngine;

public class WaypointMasterControl : MonoBehaviour
{
    public GameObject waypointObject;

    public GameObject arrowObject;

    private GameObject waypoint;

    private GameObject arrow;

    private Transform customObjectTrans;

    private GameObject panel;

    private GameObject customPanel;

    private Camera secCamera;

    private Transform playerTrans;

    /// <summary>
    /// Countdown for the proximity poll in Update; after each check it resets to 0.25 s.
    /// </summary>
    private float count = 0.1f;

    private void Awake()
    {
        panel = base.transform.Find("WaypointArrows").gameObject;
        customPanel = base.transform.Find("CustomWaypointArrow").gameObject;
        secCamera = GameObject.FindGameObjectWithTag("SecondaryCamera").GetComponent<Camera>();
        playerTrans = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private void Update()
    {
        count -= Time.deltaTime;
        // The bool cast is Unity's destroyed-object check, so polling only runs once a marker
        // exists.
        if (count <= 0f && (bool)waypoint)
        {
            if (waypoint.activeSelf && playerTrans != null && Vector3.Distance(waypoint.transform.position, playerTrans.position) < 50f)
            {
                // Reaching the marker clears it and its arrow, just like clicking on it.
                RemoveCustomWaypoint(waypoint.transform.position);
                SoundSys.PlaySound(1);
            }
            count = 0.25f;
        }
    }

    public WaypointArrowControl AddCollectibleIcon(Transform positionTrans, int waypointType)
    {
        // These arrows are not tracked here, so the caller must keep the returned control to
        // manage or remove the icon.
        GameObject gameObject = Object.Instantiate(arrowObject, customPanel.transform);
        gameObject.GetComponent<WaypointArrowControl>().Setup(positionTrans, ColorSys.colGray, waypointType);
        gameObject.SetActive(true);
        return gameObject.GetComponent<WaypointArrowControl>();
    }

    public void SetCustomWayPoint()
    {
        if (customObjectTrans == null)
        {
            customObjectTrans = base.transform.Find("CustomWaypointTrigger");
        }
        // Converts the mouse position through the secondary camera; only x and z are used later,
        // and the marker is flattened to y = 0.
        Vector3 vector = secCamera.ScreenToWorldPoint(Input.mousePosition);
        // A click near the active marker only removes it; otherwise the marker is placed or moved.
        if (!RemoveCustomWaypoint(vector))
        {
            if (waypoint == null)
            {
                // The marker and its arrow are created once and reused on later placements.
                waypoint = Object.Instantiate(waypointObject, customObjectTrans);
            }
            waypoint.transform.position = new Vector3(vector.x, 0f, vector.z);
            waypoint.transform.GetChild(0).GetComponent<SizeVariation>().SetColor(ColorSys.colInfoPos);
            waypoint.SetActive(true);
            if (arrow == null)
            {
                arrow = Object.Instantiate(arrowObject, customPanel.transform);
            }
            arrow.GetComponent<WaypointArrowControl>().Setup(waypoint.transform, ColorSys.colInfoPos, 0);
            arrow.SetActive(true);
            customObjectTrans.gameObject.SetActive(true);
            SoundSys.PlaySound(13);
        }
    }

    private bool RemoveCustomWaypoint(Vector3 pos)
    {
        if (waypoint == null)
        {
            return false;
        }
        if (!waypoint.activeSelf)
        {
            return false;
        }
        // Distance is measured with the click flattened to y = 0. For example, a click 60 units
        // from the marker removes it, while a click 100 units away moves it.
        if (Vector3.Distance(new Vector3(pos.x, 0f, pos.z), waypoint.transform.position) < 80f)
        {
            waypoint.SetActive(false);
            arrow.SetActive(false);
            return true;
        }
        return false;
    }

    public void ShowPanel()
    {
        panel.SetActive(true);
        customPanel.SetActive(true);
    }

    public void HidePanel()
    {
        panel.SetActive(false);
        customPanel.SetActive(false);
    }
}
