using UnityEngine;

public enum TFaction
{
	/// <summary>
	/// Any is -1, so default(TFaction) is Independent rather than Any.
	/// </summary>
	Any = -1,//joker
	Independent = 0,
	Miners = 1,
	Traders = 2,
	Pirates = 3,
	Venghi = 4,
	Rebels = 5,
	Tecnomancers = 6
}//end of TFaction
