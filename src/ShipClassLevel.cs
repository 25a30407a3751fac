/*
 * Ranks ship classes from 1 to 7, so default value 0 names no member.
 */
using UnityEngine;

public enum ShipClassLevel
{
	Shuttle = 1,
	Yacht = 2,
	Corvette = 3,
	Frigate = 4,
	Cruiser = 5,
	Dreadnought = 6,
	Kraken = 7

}//end of ShipClassLevel
