/*
 * Destroys its GameObject lifetime seconds after Start.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour
{
    public float lifetime = 2;

    void Start()
    {
        Destroy(gameObject, lifetime);
    }
}
