using UnityEngine;/*
	This script is used by a particle system on a planet sector: It creates spheres that follow
	the player and light up the area. It rotates depending on the sector background's GetSunRotationPosition(), which
	is part of a sector's background
*/
public class SunControl : MonoBehaviour
{// sun particles (at least on planet/station maps) follow player at this rate
    public float moveFactor = 0.2f;
    Transform tf;
    public Transform target;   //what the particle system should follow
    Vector3 modPosition;

    // Use this for initialization
    void Start()
    {
        tf = transform; // super optimize
        if (target == null)
        {
            target = GameObject.FindGameObjectWithTag("Player").transform;
        }

        // sun light color look depending on sector background types
        TSector sector = GameData.data.GetCurrentSector();
        Transform spheres = transform.GetChild(0);
        // PitchBlack sectors hide the spheres and skip the rotation and color setup, so they have
        // no sun.
        if (sector.type == SectorType.PitchBlack)
        {
            spheres.gameObject.SetActive(false);
            return;
        }
        transform.eulerAngles = sector.bg.GetSunRotationPosition();
        // Example: a sunSize of 1 gives a scale of 200.
        spheres.localScale = Vector3.one * sector.bg.sunColor.sunSize * 200;

        // particle system color and emission modification (!!)
        Color mySunColor = sector.bg.sunColor.GetSunColor();
        // A low alpha keeps the sun particles translucent.
        mySunColor.a = 0.2f;
        var ma = spheres.GetChild(0).GetComponent<ParticleSystem>().main; //particlesystem.main
        ma.startColor = mySunColor;
        ma = spheres.GetChild(1).GetComponent<ParticleSystem>().main;
        ma.startColor = mySunColor;
        mySunColor = sector.bg.sunColor.GetFullySaturatedColor();
        // The emission uses the fully saturated color, while the start color keeps the 0.2 alpha.
        // Renderer.material gives each renderer its own material instance.
        spheres.GetChild(0).GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetColor("_EmissionColor", mySunColor); // this sets the mat rendered color, kinda weird but ok
        spheres.GetChild(1).GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetColor("_EmissionColor", mySunColor);
        spheres.GetChild(0).gameObject.SetActive(true);
        spheres.GetChild(1).gameObject.SetActive(true);
        spheres.gameObject.SetActive(true);
    }
    /// <summary>
    /// LateUpdate follows the target after it has moved this frame.
    /// </summary>
    void LateUpdate()
    {
        if (target != null)
        {
            // Limits the sun's movement far away from the player based on the moveFactor var
            modPosition.x = -target.position.x * moveFactor;
            modPosition.z = -target.position.z * moveFactor;
            tf.position = target.position + modPosition;
        }
    }
}
