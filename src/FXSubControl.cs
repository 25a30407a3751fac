/*
 * Plays this object's particle system each time the object is enabled and stops it when disabled.
 * This keeps the particles in step with pooling through SetActive.
 */
using UnityEngine;

public class FXSubControl : MonoBehaviour
{
    private ParticleSystem partSys;

    void Awake()
    {
        partSys = GetComponent<ParticleSystem>();
    }

    void OnEnable()
    {
        partSys.Play();
    }

    void OnDisable()
    {
        partSys.Stop();
    }
}
