/*
 * Groups the model prefab variants with a relay object.
 */
using System;

using UnityEngine;

[Serializable]
public class StationGOArray
{
	public GameObject[] model;
	public GameObject relay;
}
