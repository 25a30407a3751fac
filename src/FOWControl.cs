/*
 * Clears one fog-of-war tile when the player comes near. Every 0.1 s it compares the distance with
 * 1.15 × scanner power; once inside, it tells the GameManager to remove the tile and destroys its
 * own object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FOWControl : MonoBehaviour
{
    private SpaceShip playerSS;
    public FOWTile fowTile;
    private float timeCount = 0f, updateTime = 0.1f;

    void Start()
    {
        playerSS = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
    }

    // Update is called once per frame
    void Update()
    {
        if (playerSS == null)
            return;

        timeCount -= Time.deltaTime;
        if (timeCount <= 0f)
        {
            if (Vector3.Distance(this.transform.position, playerSS.transform.position) < playerSS.stats.scannerPower * 1.15f)
            {
                GameManager.instance.DestroyFOWTile(fowTile, true);
                Destroy(this.gameObject);
            }

            timeCount = updateTime;
        }
    }
}
