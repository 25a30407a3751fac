/*
 * Caches assets loaded by Resources path in separate static lists, one per kind, so each path is
 * loaded only on its first request and reused afterwards. Each getter first calls Validate to
 * create the lists lazily, searches its own list linearly by name, and loads and stores the asset
 * on a miss. Because the lists are separate, the same path requested as a projectile and as a
 * general object is loaded and cached twice. GetShip also prepares the weapon turrets of a ship
 * prefab once, when it is first loaded.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ObjManager
{
	static List<ObjBuffer> projList;
	static List<ObjBuffer> objList;
	static List<ObjBuffer> shipList;
	static List<audioObjBuffer> audioList;
	static List<laserObjBuffer> laserList;
	static List<spriteObjBuffer> spriteList;
	static List<textureObjBuffer> textureList;

	/// <summary>
	/// All lists are created together, so checking projList alone tells whether setup has run.
	/// </summary>
	static void Validate ()
	{
		//Just creates if does not exist
		if (projList == null) {
			projList = new List<ObjBuffer> ();
			objList = new List<ObjBuffer> ();
			shipList = new List<ObjBuffer> ();
			audioList = new List<audioObjBuffer> ();
			laserList = new List<laserObjBuffer> ();
			spriteList = new List<spriteObjBuffer> ();
			textureList = new List<textureObjBuffer> ();
		}
	}
	public static GameObject GetProj (string str)
	{
		Validate ();

		//Search if it already exists
		for (int i = 0; i < projList.Count; i++) {
			if (projList [i].name == str) {
				return (projList [i].obj);
			}
		}
		//New file
		ObjBuffer objBuffer = new ObjBuffer ();
		objBuffer.name = str;
		// If Resources.Load finds nothing, null is cached under this name and returned on later
		// calls without trying to load again.
		objBuffer.obj = Resources.Load (str) as GameObject;
		projList.Add (objBuffer);

		return (objBuffer.obj);
	}
	public static GameObject GetObj (string str)
	{
		Validate ();

		//Search if it already exists
		for (int i = 0; i < objList.Count; i++) {
			if (objList [i].name == str) {
				return (objList [i].obj);
			}
		}
		//New file
		ObjBuffer objBuffer = new ObjBuffer ();
		objBuffer.name = str;
		objBuffer.obj = Resources.Load (str) as GameObject;
		objList.Add (objBuffer);

		return (objBuffer.obj);
	}
	public static GameObject GetShip (string str)
	{
		Validate ();

		//Search if it already exists
		for (int i = 0; i < shipList.Count; i++) {
			if (shipList [i].name == str) {
				return (shipList [i].obj);
			}
		}
		//New file
		ObjBuffer objBuffer = new ObjBuffer ();
		objBuffer.name = str;
		objBuffer.obj = Resources.Load (str) as GameObject;

		//Set up the weapon turrets
		Transform weaponTurrets = objBuffer.obj.transform.Find ("WeaponSlots");
		for (int i = 0; i < weaponTurrets.childCount; i++) {
			WeaponTurret wt = weaponTurrets.GetChild (i).GetComponent<WeaponTurret> ();
			// Children without a WeaponTurret component are skipped.
			if (wt)
				wt.GetBaseAngles ();
		}

		shipList.Add (objBuffer);

		return (objBuffer.obj);
	}
	public static AudioClip GetAudio (string str)
	{
		Validate ();

		//Search if it already exists
		for (int i = 0; i < audioList.Count; i++) {
			if (audioList [i].name == str) {
				return (audioList [i].obj);
			}
		}
		//New file
		audioObjBuffer objBuffer = new audioObjBuffer ();
		objBuffer.name = str;
		objBuffer.obj = Resources.Load (str) as AudioClip;
		audioList.Add (objBuffer);

		return (objBuffer.obj);
	}
	public static LaserBeam GetLaser (string str)
	{
		Validate ();

		//Search if it already exists
		for (int i = 0; i < laserList.Count; i++) {
			if (laserList [i].name == str) {
				return (laserList [i].obj);
			}
		}
		//New file
		laserObjBuffer objBuffer = new laserObjBuffer ();
		objBuffer.name = str;
		objBuffer.obj = Resources.Load (str) as LaserBeam;
		laserList.Add (objBuffer);

		return (objBuffer.obj);

	}
	public static Sprite GetSprite (string str)
	{
		Validate ();

		//Search if it already exists
		for (int i = 0; i < spriteList.Count; i++) {
			if (spriteList [i].name == str) {
				return (spriteList [i].sprite);
			}
		}
		//New file
		spriteObjBuffer objBuffer = new spriteObjBuffer ();
		objBuffer.name = str;
		objBuffer.sprite = Resources.Load <Sprite> (str);
		spriteList.Add (objBuffer);

		return (objBuffer.sprite);
	}
	public static Texture2D GetTexture (string str)
	{
		Validate ();

		//Search if it already exists
		for (int i = 0; i < textureList.Count; i++) {
			if (textureList [i].name == str) {
				return (textureList [i].texture2D);
			}
		}
		//New file
		textureObjBuffer objBuffer = new textureObjBuffer ();
		objBuffer.name = str;
		objBuffer.texture2D = Resources.Load <Texture2D> (str);
		textureList.Add (objBuffer);

		return (objBuffer.texture2D);
	}
}
/// <summary>
/// A cache entry that pairs a loaded GameObject with its Resources path; the other buffer classes
/// do the same for their asset kinds.
/// </summary>
public class ObjBuffer
{
	public GameObject obj;
	public string name;
}
public class audioObjBuffer
{
	public AudioClip obj;
	public string name;
}
public class laserObjBuffer
{
	public LaserBeam obj;
	public string name;
}
public class spriteObjBuffer
{
	public Sprite sprite;
	public string name;
}
public class textureObjBuffer
{
	public Texture2D texture2D;
	public string name;
}
