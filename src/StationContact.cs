/*
 * Entry in a station's contact list; price holds the distance-based cost computed in
 * GenerateContacts.
 */
using System;

using UnityEngine;

[Serializable]
public class StationContact
{
	[Tooltip("0 == station, 1 == Jumpgates, 2 == Asteroid Field, 3 == Debris Field, 4 == marauder hideout")]
	public int type;
	public int index;
	public float price;
	public int requiredRep;
}
