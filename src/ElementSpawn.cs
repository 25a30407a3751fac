/*
 * Rolls spawnChance percent once at Start and, on success, creates one random prefab from
 * objToSpawn as a child. The child is set upright with the parent's yaw or a random yaw, and
 * scaled uniformly.
 */
using UnityEngine;

public class ElementSpawn : MonoBehaviour
{
    public GameObject[] objToSpawn;
    public int spawnChance = 50;
    public float scale = 1;
    public bool randomRotation = true;

    void Start()
    {
        if (objToSpawn == null || objToSpawn.Length == 0)
        {
            Debug.Log("No Object to spawn!");
            return;
        }

        // The integer overload excludes the upper bound, so chance is 1 to 100. spawnChance 50
        // succeeds half the time, 0 never and 100 always.
        int chance = Random.Range(1, 101);

        if (chance <= spawnChance)
        {
            int r = Random.Range(0, objToSpawn.Length);
            GameObject obj = Instantiate(objToSpawn[r], transform);
            float yRot = transform.eulerAngles.y;
            if (randomRotation) yRot = Random.rotation.eulerAngles.y;
            // Pitch and roll are zeroed, so the object always stands upright.
            obj.transform.eulerAngles = new Vector3(0, yRot, 0);

            // Sets local scale, so the parent's scale still multiplies it.
            obj.transform.localScale = new Vector3(1, 1, 1) * scale;
        }
    }

}
