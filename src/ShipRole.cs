/*
 * Lists ship roles with codes 0 to 14, where None is 0 and thus the default.
 */
using UnityEngine;

public enum ShipRole
{
	None = 0,
	Interceptor = 1,
	Fighter = 2,
	Gunship = 3,
	Destroyer = 4,
	Battleship = 5,
	Carrier = 6,
	Corsair = 7,
	Mining = 8,
	Freighter = 9,
	Passenger = 10,
	Pleasure = 11,
	Racing = 12,
	Ranger = 13,
	Gladiator = 14,

}//end of ShipRole
