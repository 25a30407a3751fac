/*
 * Pulses the alpha of this renderer's _TintColor back and forth between minLightPower and
 * maxLightPower. Stop pins the alpha at the maximum and halts the pulse until Play is called.
 */
using UnityEngine;

public class LightBlink : MonoBehaviour
{
    public Color lightColor = Color.white;
    public float minLightPower = -0.1f;
    public float maxLightPower = 0.6f;
    public float lightChangeSpeed = 1;    
    private bool active = true;
    
    private MeshRenderer mr;

    void Awake()
    {
        mr = GetComponent<MeshRenderer>();
        // Reading mr.material gives this renderer its own material instance, so the tint changes
        // only this object.
        mr.material.SetColor("_TintColor", lightColor);

        Play();
    }

    public void Play()
    {
        active = true;
    }

    public void Stop()
    {
        lightColor.a = maxLightPower;
        mr.material.SetColor("_TintColor", lightColor);
        active = false;
    }

    void Update()
    {
        if (active)
        {
            // At speed 1 with bounds -0.1 and 0.6, one sweep takes 0.7 seconds, so a full cycle
            // lasts 1.4 seconds.
            lightColor.a += lightChangeSpeed * Time.deltaTime;

            if (lightColor.a < minLightPower)
            {
                lightColor.a = minLightPower;
                // Clamping before flipping the sign keeps alpha inside the range even after a long
                // frame.
                lightChangeSpeed *= -1;
            }

            if (lightColor.a > maxLightPower)
            {
                lightColor.a = maxLightPower;
                lightChangeSpeed *= -1;
            }

            mr.material.SetColor("_TintColor", lightColor);
        }
    }
}
