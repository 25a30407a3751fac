/*
 * Spawns a BackgroundDebrisField's pieces under the first child, which Start shifts by -howDeep on
 * y. Only each piece's type comes from the saved data. Position, height and rotation are rolled
 * anew on every Start, so the layout changes between loads.
 */
using UnityEngine;

public class BackgroundDebrisFieldControl : MonoBehaviour
{
    [HideInInspector]
    public BackgroundDebrisField backgroundDebrisField;
    public GameObject[] backgroundDebrisPart;

    private GameObject objects;


    void Start()
    {
        objects = transform.GetChild(0).gameObject;

        objects.transform.localPosition = new Vector3(0f, -backgroundDebrisField.howDeep, 0f);
        

        //SPAWN DEBRIS
        SpawnParts();
    }


    //>>>FUNCTIONS<<<

    void SpawnParts()
    {
        for (int i = 0; i < backgroundDebrisField.parts.Length; i++)
        {
            BackgroundDebrisFieldPart part = backgroundDebrisField.parts[i];

            GameObject bdfPart = Instantiate(backgroundDebrisPart[part.type], objects.transform);

            //Random position
            Vector3 pos = Random.insideUnitSphere * backgroundDebrisField.width;
            // The int overload excludes 1, so the height runs from howDeep to 0 before the extra
            // 100 is subtracted.
            pos.y = Random.Range(backgroundDebrisField.howDeep, 1) - 100;
            bdfPart.transform.localPosition = pos;

            bdfPart.transform.localRotation = Random.rotation;
            // Types 10 to 19 are the big pieces and get scale 16, while types 0 to 9 get scale 5,
            // so the prefab array needs twenty entries.
            bdfPart.transform.localScale = Vector3.one * (part.type < 10 ? 5 : 16);
        }
    }
}
