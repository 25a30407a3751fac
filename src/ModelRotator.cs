/*
 * Spins the object each frame by rotationVelocity degrees per second in local space.
 */
using UnityEngine;

public class ModelRotator : MonoBehaviour {

    public Vector3 rotationVelocity;

	void Update ()
    {
        transform.Rotate(rotationVelocity * Time.deltaTime);
	}
}
