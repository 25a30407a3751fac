/*
 * Serializable data holding an obstacle's transform, its last distance and a forget time.
 */
using UnityEngine;

[System.Serializable]
public class ObstacleControl{
	public Transform tf;
	public float prevDistance;
	public float timeToForget =1f;
}
