/*
 * Stages a ship's warp arrival: Start hides its first three children, audio, collider, ship logic,
 * HP bar and any AIControl and moves it 100 units back. After warpInTime seconds WarpStart shows
 * the children and launches it forward at speed 200 with a warp effect. Half a second later
 * WarpFinish restores collision and control and removes this component.
 */
using UnityEngine;

public class WarpIn : MonoBehaviour {

	public float warpInTime = -1;

	// Use this for initialization
	void Start () {
		transform.GetChild (0).gameObject.SetActive (false);
		transform.GetChild (1).gameObject.SetActive (false);
		transform.GetChild (2).gameObject.SetActive (false);
		GetComponent<AudioSource> ().enabled = false; 
		
		GetComponent<Collider>().enabled = false;
		GetComponent<SpaceShip>().enabled = false;
		GetComponent<SpaceShip>().HPBar.SetActive(false);
		if (GetComponent<AIControl>())
			GetComponent<AIControl>().enabled = false;

		transform.Translate (-transform.forward * 100, Space.World);


		// Any negative value is replaced by a random delay between 0 and 3 seconds.
		if (warpInTime < 0)
			warpInTime = Random.Range(0f,3f);
		Invoke ("WarpStart", warpInTime);
	}

	void WarpStart () {
		transform.GetChild (0).gameObject.SetActive (true);
		transform.GetChild (1).gameObject.SetActive (true);
		transform.GetChild (2).gameObject.SetActive (true);


		GetComponent<Collider>().enabled = false;

		GetComponent<AudioSource> ().enabled = true;

		GetComponent<Rigidbody> ().velocity = transform.forward * 200;
		Invoke ("WarpFinish", 0.5f); 

		GameObject warpEffect = Instantiate(ObjManager.GetObj("Effects/WarpInEffect"), transform.position, transform.rotation) as GameObject;
		warpEffect.GetComponent<AudioSource>().volume = SoundSys.SFXvolume;

		// Effect size grows with ship scale: localScale.x of 3 gives 1 + 3/3 = 2.
		float mod = 1+ transform.localScale.x/3;
		warpEffect.transform.localScale = new Vector3 (1,1,1)*mod;
	}

	void WarpFinish () {
		GetComponent<Collider>().enabled = true;

		GetComponent<SpaceShip>().enabled = true;
		GetComponent<SpaceShip>().HPBar.SetActive(true);
		if (GetComponent<AIControl>())
			GetComponent<AIControl>().enabled = true;
		
		Destroy (this);
	}

}
