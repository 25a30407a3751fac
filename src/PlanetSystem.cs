/*
 * Generates random planet descriptions and exposes the shared planet asset tables. The data
 * property fetches the tables from the game manager on first use. GeneratePlanet rolls size,
 * surface, ocean, clouds, atmosphere and lights against those tables, and caller arguments can
 * force features; PlanetControl turns the resulting PlanetData into materials.
 */
using UnityEngine;

public static class PlanetSystem {

	private static PlanetSystemData planetSystemData;
	public static PlanetSystemData data {
		get {
			if (planetSystemData == null) {
				planetSystemData = GameManager.instance.planets;
			}
			return planetSystemData;
		}
	}

	public static PlanetData GeneratePlanet(int cx, int cy, int hasOcean, bool hasClouds, bool hasAtmos, int hasLights, TSector sector) {
		PlanetData planet = new PlanetData();
		float sectorPop = sector.population;
		// A population of 60 gives popIndex 3; each feature rolled below adds or removes 2, and
		// the final total gates city lights.
		int popIndex = Mathf.RoundToInt(5 * (sectorPop * 0.01f));

		planet.x = cx;
		planet.y = cy;

		planet.size = UnityEngine.Random.Range(0, 15);

		planet.surfaceID = UnityEngine.Random.Range(0, data.surfaces.Length);
		planet.surfaceColor = new TColor();
		planet.surfaceColor.NewColor(0.1f, 1f, false);

		// Gives a 3 in 10 chance, or forces an ocean when hasOcean is non-negative, which also
		// chooses the ocean texture.
		if (UnityEngine.Random.Range(1, 11) <= 3 || hasOcean >= 0) {
			if (hasOcean >= 0) {
				planet.oceanID = hasOcean;
			} else {
				planet.oceanID = UnityEngine.Random.Range(0, data.oceans.Length);
			}

			planet.oceanColorID = UnityEngine.Random.Range(0, data.oceanColors.Length);

			popIndex += 2;
		} else {
			planet.oceanID = -1;
			popIndex -= 2;
		}

		// Any ocean guarantees clouds, so the random roll only happens when there is no ocean;
		// hasClouds is always evaluated through the non-short-circuit |.
		if ((planet.oceanID >= 0 || UnityEngine.Random.Range (1, 11) <= 2) | hasClouds) {
			planet.cloudsID = UnityEngine.Random.Range(0, data.clouds.Length);
			popIndex += 2;
		} else {
			popIndex -= 2;
		}

		if (UnityEngine.Random.Range(1, 11) <= 2 || hasAtmos) {
			planet.atmosphere = UnityEngine.Random.Range(0.5f, 1.3f);
			planet.atmosphereColor = new TColor();
			planet.atmosphereColor.NewColor(0.3f, 0.7f, false);
			popIndex += 2;
		} else {
			popIndex -= 2;
		}

		if (popIndex > 0 || hasLights > 0) {
			if (hasLights > 0) {
				planet.lightsDensity = hasLights;
			} else if (popIndex >= UnityEngine.Random.Range(1, 11)) {
				planet.lightsDensity = UnityEngine.Random.Range(1, 4);
			}
		}

		if (sector.population <= 0) {
			planet.lightsDensity = 0;
		}

		// Bare worlds get a 20% chance of volcanic emission; this runs after the zero-population
		// reset, so unpopulated sectors can still be volcanic.
		if (planet.atmosphere == 0 && planet.lightsDensity == 0 && planet.oceanID < 0 && UnityEngine.Random.Range(1, 11) <= 2) {
			planet.lightsDensity = 4;
		}

		return planet;
	}

}

[System.Serializable]
public class PlanetSystemData {
	public GameObject basePlanet;
	public Material surfaceMat;
	public Material oceanMat;
	public PlanetTexture[] surfaces;
	public PlanetTexture[] oceans;
	public PlanetTexture[] clouds;
	public PlanetTexture[] lights;
	public Color[] oceanColors;
}
[System.Serializable]
public class PlanetData {
	public int x;
	public int y;
	public int size = 5;
	public TColor surfaceColor;
	public TColor atmosphereColor;
	public int surfaceID;
	public int oceanID = -1;
	public int cloudsID = -1;
	public int oceanColorID;
	public float atmosphere = 0;
	[Tooltip("0 = No lights, 1, 2, 3 == City lights, 4 == Vulcanic")]
	public int lightsDensity = 0;
}
[System.Serializable]
public class PlanetTexture {
	public Texture albedo;
	public Texture normal;
}
