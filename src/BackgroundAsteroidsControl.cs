/*
 * Spawns a BackgroundAsteroid's pieces under the first child, which Start shifts by -howDeep on y.
 * Each piece's prefab is chosen by its type, and each piece gets its stored position, its size as
 * a uniform scale, and a fresh random rotation.
 */
using UnityEngine;


public class BackgroundAsteroidsControl : MonoBehaviour
{
    [HideInInspector]
    public BackgroundAsteroid backgroundAsteroid;
    public GameObject[] backgroundAsteroidParts;

    private GameObject objects;


    void Start()
    {
        objects = transform.GetChild(0).gameObject;

        objects.transform.localPosition = new Vector3(0f, -backgroundAsteroid.howDeep, 0f);
        

        //SPAWN ASTEROIDS
        SpawnParts();
    }


    //>>>FUNCTIONS<<<

    void SpawnParts()
    {
        for (int i = 0; i < backgroundAsteroid.parts.Length; i++)
        {
            BackgroundAsteroidPart part = backgroundAsteroid.parts[i];

            // part.type runs from 0 to 2, so backgroundAsteroidParts needs at least three prefabs.
            GameObject asteroidPart = Instantiate(backgroundAsteroidParts[part.type], objects.transform);

            asteroidPart.transform.localPosition = new Vector3(part.x, part.y, part.z);

            asteroidPart.transform.localRotation = Random.rotation;
            asteroidPart.transform.localScale = new Vector3(1, 1, 1) * part.size;
        }
    }
}
