/*
 * Gives the object a random orientation once, when it awakes.
 */
using UnityEngine;

public class RandomStartingRotation : MonoBehaviour
{
    void Awake()
    {
        transform.rotation = Random.rotation;
    }
}
