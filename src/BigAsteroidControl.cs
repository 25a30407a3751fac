using UnityEngine;


public class BigAsteroidControl : MonoBehaviour
{
    [HideInInspector]
    public BigAsteroid bigAsteroid;
    public GameObject[] bigAsteroidParts;

    private GameObject Player;
    private float timeCount = 0.1f;
    private float updateTime = 0.1f;
    private GameObject objects;
    private SpaceShip ss;


    void Start()
    {
        Player = GameObject.FindGameObjectWithTag("Player");
        ss = Player.GetComponent<SpaceShip>();
        objects = transform.GetChild(0).gameObject;

        //SPAWN ASTEROIDS
        SpawnParts();

        //CREATE ASTEROID ICON ON MINIMAP
        CreateMinimapIcon();
    }


    //>>>FUNCTIONS<<<

    void SpawnParts()
    {
        for (int i = 0; i < bigAsteroid.parts.Length; i++)
        {
            BigAsteroidPart part = bigAsteroid.parts[i];

            // part.type is 0–2, so bigAsteroidParts needs at least three prefabs.
            GameObject asteroidPart = Instantiate(bigAsteroidParts[part.type], objects.transform);

            //Parts are separated by 40 meters horizontally and an additional 2o meters if there is an empty space
            asteroidPart.transform.localPosition = new Vector3(part.x, 0, part.y);
            asteroidPart.transform.Rotate(0, part.yRotation, 0);

            // Flattened to 0.4 in height; footprint is 0.8–1 on each axis.
            asteroidPart.transform.localScale = new Vector3(part.sizeX, 0.4f, part.sizeZ);
        }
    }


    void CreateMinimapIcon()
    {
        //Minimap
        GameObject minimapIconGO = Instantiate(ObjManager.GetObj("Icons/BigAsteroidIcon"), transform);
        // Sets world rotation to identity whatever the parent's rotation is.
        minimapIconGO.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
    }


    // Update is called once per frame
    void Update()
    {
        // Player is only looked up in Start; if it is missing, nothing updates.
        if (Player == null) return;

        //10 actions per second
        timeCount -= Time.deltaTime;
        // Checks run once per updateTime (0.1 s).
        if (timeCount <= 0)
        {
            //Check the scanner range for Asteroid
            if (Vector3.Distance(transform.position, Player.transform.position) < 300 + ss.shipClass * 70)
            {
                objects.SetActive(true);
            }
            else
            {
                objects.SetActive(false);
            }

            timeCount = updateTime;
        }
    }
    
}
