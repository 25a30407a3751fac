/*
 * Moves this object's local position opposite to the target's movement, scaled down by moveSpeed
 * and clamped, to give a parallax effect. The z value keeps its preset depth.
 */
using UnityEngine;

public class ParallaxMovement : MonoBehaviour
{
    public Transform target;
    public float moveSpeed = 0.05f;
    public float xLimit = 105;
    public float yLimit = 250;
    public Vector3 modPosition = new Vector3(0, 0, 3000);

    void Start ()
    {
        // An unset target falls back to the Player-tagged object, if one exists at Start.
        if (target == null && GameObject.FindGameObjectWithTag("Player"))
        {
            target = GameObject.FindGameObjectWithTag("Player").transform;
        }
	}
	
	void LateUpdate ()
    {
        if (target != null)
        {
            modPosition.x = Mathf.Clamp(-target.position.x * moveSpeed, -xLimit, xLimit);
            // The target's world z drives local y. With moveSpeed 0.05, a target at z 1000 gives y
            // -50, and beyond z 5000 y stays clamped at -250.
            modPosition.y = Mathf.Clamp(-target.position.z * moveSpeed, -yLimit, yLimit);
            transform.localPosition = modPosition;
        }
    }
}
