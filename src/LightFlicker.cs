/*
 * Whenever the rate countdown in seconds runs out, sets the attached light to a random intensity
 * between minIntensity and mmaxIntensity.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {

    public float minIntensity = 1;
    public float mmaxIntensity = 3;

    public float rate = 0.1f;
    float count = 0.1f;

    Light lightGO;

    void Start() {
        lightGO = transform.GetComponent<Light>();
    }

    void Update() {
        count -= Time.deltaTime;

        if (count <= 0) {

            lightGO.intensity = Random.Range(minIntensity, mmaxIntensity);

            count = rate;
        }
    }
}
