using UnityEngine;

//Weapon ids (indexes of GameData.data.weaponList). 21 is the repair weapon GameDataInfo falls back to;
//the drone weapons follow the 60 that the random weapon picks scan.
public enum Weapons{
	/// <summary>
	/// Values are list indexes, so renumbering one points it at another weapon.
	/// </summary>
	wrepair1 = 21,
	wdrone1 = 60,
	wironlaser1 = 61,
	wplasmalaser1 = 62,
	wminingLaser1 = 63,
	wcopperMiningLaser1 = 64,
	wtractorBeam1 = 65,
	wecmdrone = 66
}//end of Weapons
