/*
 * Loads portrait sprites from Resources on first use and looks them up by numeric ID: fixed
 * portraits get IDs from zero and variable ones from 1000 upward.
 */
using UnityEngine;
using System.Collections.Generic;

public class PortraitDB {

	static List<Portrait> portraits;

	/// <summary>
	/// Counts only the sprites loaded from Icons/VarPortraits, not the fixed ones.
	/// </summary>
	static int crewPortraitsCount;

	public static int getCrewPortraitsCount {
		get{ Validate (); return crewPortraitsCount; }
	}

	static void Validate() {

		if (portraits == null) {
			portraits = new List<Portrait> ();
			Portrait newPortrait;

			Sprite[] newSpriteArr = Resources.LoadAll<Sprite> ("Icons/FixedPortraits");
			for (int n = 0; n < newSpriteArr.Length; n++) {
				newPortrait = new Portrait(n, newSpriteArr[n]);
				portraits.Add (newPortrait);
			}

			newSpriteArr = Resources.LoadAll<Sprite> ("Icons/VarPortraits");
			for (int n = 0; n < newSpriteArr.Length; n++) {
				// The 1000 offset keeps variable IDs apart from fixed ones, so the third variable
				// sprite gets 1002.
				newPortrait = new Portrait (1000 + n, newSpriteArr [n]);
				portraits.Add (newPortrait);
			}


			crewPortraitsCount = newSpriteArr.Length;
		}
	}

	public static Sprite Get(int id) {
		Validate ();

		for (int n = 0; n < portraits.Count; n++) {
			if (portraits [n].id == id) {
				return portraits [n].sprite;
			}
		}
		Debug.Log ("ERROR: Portrait ID " + id + " not found.");
		return portraits [8].sprite;
	}
}

public class Portrait {
	public int id;
	public Sprite sprite;

	public Portrait(int newId, Sprite newSprite) {
		id = newId;
		sprite = newSprite;
	}
}
