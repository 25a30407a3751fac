/*
 * Builds and animates one planet's visuals from a PlanetData record. Awake caches the Model,
 * Atmosphere and MinimapIcon children and the tagged player. SetupPlanet needs those cached
 * transforms; it assigns instantiated materials, toggles clouds and atmosphere, and re-randomizes
 * the rotations. Update spins the model and clouds, and periodically hides them when the player is
 * far away.
 */
using UnityEngine;

public class PlanetControl : MonoBehaviour {

	public PlanetData planetData;

	public float planetRotateSpeed = 3.0f;
	public float cloudsRotateSpeed = 7.0f;
	private Vector3 planetRotation;
	private Vector3 cloudsRotation;

	private Transform modelTrans;
	private Transform minimapTrans;
	private Transform atmosphereTrans;
	private Transform Player;

	/// <summary>
	/// Countdown to the next distance check; it starts at zero, so the first Update checks at once.
	/// </summary>
	private float timeCount;

	/// <summary>
	/// Remembers whether SetupPlanet enabled the atmosphere, so the distance check re-enables it
	/// only in that case.
	/// </summary>
	private bool showAtmosphere;
	
	void Awake() {
		modelTrans = transform.Find("Model");
		atmosphereTrans = transform.Find("Atmosphere");
		minimapTrans = transform.Find("MinimapIcon");
		Player = GameObject.FindGameObjectWithTag("Player").transform;
		Reset();
	}
	
	private void Reset() {
		planetRotation = new Vector3(0.0f, 1.0f, 0.0f);
		cloudsRotation = Random.insideUnitSphere * 1.0f;
		// Child 0 of the model is the cloud layer, and this gives it a random starting
		// orientation.
		modelTrans.GetChild(0).eulerAngles = Random.insideUnitSphere * 200;
	}
	
	public void SetupPlanet(PlanetData newPlanetData, TSector currSector) {
		planetData = newPlanetData;
		// Size 0 gives scale 150 and size 14 gives 360; the atmosphere reuses this scale.
		float scale = 150 + planetData.size * 15.0f;
		modelTrans.localScale = new Vector3(scale, scale, scale);
		
		bool hasOcean = false;
		Material[] mats;

		int num = 0;

		// With an ocean, the ocean material takes slot 0 and the surface takes slot 1; num tracks
		// the next free slot.
		if (planetData.oceanID >= 0) {
			hasOcean = true;
			mats = new Material[2];
			mats [num] = (Material)Instantiate (PlanetSystem.data.oceanMat);
			mats [num].mainTexture = PlanetSystem.data.oceans [planetData.oceanID].albedo;
			mats [num].SetTexture ("_BumpMap", PlanetSystem.data.oceans [planetData.oceanID].normal);
			mats [num].color = PlanetSystem.data.oceanColors [planetData.oceanColorID];
			num++;
		} else {
			mats = new Material[1];
		}

		mats[num] = (Material)Instantiate(PlanetSystem.data.surfaceMat);
		mats[num].mainTexture = PlanetSystem.data.surfaces[planetData.surfaceID].albedo;
		mats[num].SetTexture("_BumpMap", PlanetSystem.data.surfaces[planetData.surfaceID].normal);
		mats[num].color = planetData.surfaceColor.GetColor();
		mats[num].SetTexture("_EmissionMap", PlanetSystem.data.lights[planetData.lightsDensity].albedo);
		// lightsDensity 4 selects volcanic emission instead of city lights; both colors are
		// multiplied by 4 for intensity.
		if (planetData.lightsDensity == 4) {
			mats[num].SetColor("_EmissionColor", ColorSys.planetVulcanicColor * 4f);
		} else {
			mats[num].SetColor("_EmissionColor", ColorSys.planetLightsColor * 4f);
		}

		modelTrans.GetComponent<MeshRenderer>().materials = mats;
		
		if (planetData.cloudsID >= 0) {
			modelTrans.GetChild(0).gameObject.SetActive(true);
			modelTrans.GetChild(0).GetComponent<MeshRenderer>().materials[0].mainTexture = PlanetSystem.data.clouds[planetData.cloudsID].albedo;
			modelTrans.GetChild(0).GetComponent<MeshRenderer>().materials[0].SetTexture("_BumpMap", PlanetSystem.data.clouds[planetData.cloudsID].normal);
		} else {
			modelTrans.GetChild(0).gameObject.SetActive(false);
		}

		if (planetData.atmosphere > 0 && currSector.type != SectorType.PitchBlack) {
			atmosphereTrans.gameObject.SetActive(true);
			atmosphereTrans.GetComponent<MeshRenderer>().material.SetFloat("_Size", planetData.atmosphere);

			atmosphereTrans.GetComponent<MeshRenderer>().material.SetColor("_Color", planetData.atmosphereColor.GetColor());
			atmosphereTrans.localScale = new Vector3(scale, scale, scale);
			atmosphereTrans.eulerAngles = currSector.bg.GetSunRotationPosition();
			atmosphereTrans.Translate(0.04f * scale * -atmosphereTrans.forward);
			showAtmosphere = true;
		} else {
			atmosphereTrans.gameObject.SetActive(false);
			showAtmosphere = false;
		}

		if (hasOcean == true) {
			// The surface material sits in slot 1 when an ocean exists, and queue 2450 is Unity's
			// AlphaTest queue, so it draws after ordinary geometry.
			modelTrans.GetComponent<MeshRenderer>().materials[1].renderQueue = 2450;
		}

		Reset();

		minimapTrans.gameObject.SetActive(true);
	}
	
	void Update() {

		if (modelTrans.gameObject.activeSelf == true) {
			modelTrans.Rotate(planetRotateSpeed * Time.deltaTime * planetRotation);
			modelTrans.GetChild(0).Rotate(cloudsRotateSpeed * Time.deltaTime * cloudsRotation);
		}

		// Player is cached once in Awake; if that object is destroyed, Unity's null check stops
		// distance culling but not rotation.
		if (Player == null) {
			return;
		}
		
		timeCount -= Time.deltaTime;

		if (timeCount <= 0) {
			if (Vector3.Distance(transform.position, Player.position) > 1500) {
				modelTrans.gameObject.SetActive(false);
				atmosphereTrans.gameObject.SetActive(false);
			} else {
				modelTrans.gameObject.SetActive(true);
				if (showAtmosphere == true) {
					atmosphereTrans.gameObject.SetActive(true);
				}
			}

			timeCount = 0.1f;
		}
	}

}
