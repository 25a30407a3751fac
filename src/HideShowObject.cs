/*
 * Shows or hides an object, by default the child named MinimapIcon, depending on whether the
 * player's ship is within its scanner range. Distance is checked every 0.1 s rather than every
 * frame, and the component removes itself outside gameplay.
 */
using UnityEngine;

public class HideShowObject : MonoBehaviour
{
    public GameObject objToHide;
    private SpaceShip ss;
    private Transform Player;
    private float count = 0.1f;

    void Start ()
    {
        if (!GameManager.instance.inGame) {
            Destroy (this);
            return;
        }

    	// The player and its SpaceShip are looked up once at start, so a player spawned later is
    	// never tracked.
    	if (GameObject.FindGameObjectWithTag("Player")) {
    		Player = GameObject.FindGameObjectWithTag ("Player").transform;
            ss = Player.GetComponent <SpaceShip>();
        }

        if (objToHide == null && transform.Find("MinimapIcon") != null) {
            objToHide = transform.Find("MinimapIcon").gameObject;
        }
    }


    void Update()
    {
        count -= Time.deltaTime;

        if (count <= 0) {
            if (Player != null) {
                // Anything farther from the player than its scanner power is hidden; anything at
                // or within that range is shown.
                if (Vector3.Distance(Player.position, transform.position) > ss.stats.scannerPower) {
                    HideMinimapIcon();
                }
                else {
                    ShowMinimapIcon();
                }
            }
            
            count = 0.1f;
        }
    }

    void HideMinimapIcon()
    {
        if (objToHide) {
            objToHide.SetActive(false);
        }
    }

    void ShowMinimapIcon()
    {
        if (objToHide) {
            objToHide.SetActive(true);
        }
    }
}
