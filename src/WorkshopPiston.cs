/*
 * Swings an object about its local z angle between minZ and maxZ from a random start, slowing near
 * minZ and sometimes pausing there, and shows flickering effect objects while the angle is above
 * half of minZ.
 */
using UnityEngine;

public class WorkshopPiston : MonoBehaviour {

	public float baseSpeed = 40;
	public float maxZ = 0;
	public float minZ = -15;

	Vector3 vec;

	float mod = -1;
	float haltTime;

	public GameObject fxObj;
    public GameObject addFxObj;

	public float lightMinIntens = 0.5f;
	public float lightMaxIntens = 1.5f;

	Light fxLight;

	// Use this for initialization
	void Start () {
		vec = Vector3.zero;
		vec.z = Random.Range(minZ, maxZ);

		transform.localEulerAngles = vec;

		if (fxObj != null) {
			fxLight = fxObj.transform.GetChild (0).GetComponent<Light> ();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (haltTime > 0) {
			haltTime-= Time.deltaTime;
			return;
		}

		// The speed factor runs from 1 at z = 0 down to 0.1 at z = minZ; with minZ -15, z = -7.5
		// gives t 0.5 and a factor of 0.55.
		float tempSpd = Mathf.Lerp(0.1f, 1f, 1-vec.z/minZ);

		vec.z += tempSpd * baseSpeed * mod * Time.deltaTime;

		if (vec.z < minZ) {
			mod = 1;
			vec.z = minZ;
			// Range(1, 11) yields 1 to 10, so a pause of 0.5 to 1.5 seconds follows half of the
			// arrivals at minZ.
			if (Random.Range(1, 11) <= 5)
				haltTime = Random.Range(0.5f, 1.5f);
		}
		if (vec.z > maxZ) {
			mod = -1;
			vec.z = maxZ;
		}

		transform.localEulerAngles = vec;

		if (fxObj != null) {

			if (vec.z > minZ * 0.5f) {
                fxObj.SetActive (true);
				if (fxLight)
					fxLight.intensity = Random.Range (lightMinIntens, lightMaxIntens);

			} else {
                fxObj.SetActive (false);
			}

            if (addFxObj != null)
            {
                addFxObj.SetActive(fxObj.activeSelf);
            }


		}
	}
}
