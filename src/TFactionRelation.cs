/*
 * Orders faction standing from -3 to 5, with Neutral as 0 and thus the default.
 */
using UnityEngine;

public enum TFactionRelation
{
	Enemy = -3,
	Hated = -2,
	Hostile = -1,
	Neutral = 0,
	Friendly = 1,
	Honored = 2,
	Allied = 3,
	Counselor = 4,
	Director = 5

}//end of TFactionRelation
