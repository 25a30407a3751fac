/*
 * Pooled particle-and-sound effect. Setup plays it and schedules DisableAndHide after lifetime
 * seconds. That method stops the particles, returns the object to objPoolSys and hides it.
 */
using UnityEngine;

public class FXControl : MonoBehaviour
{
    public float lifetime = 2f, soundPitchMin = 0.8f, soundPitchMax = 1.2f, volumeBoost;
    public ObjectPoolSystem objPoolSys;
    private ParticleSystem partSys;
    private AudioSource audioS;

    private void Validate()
    {
        // Components are cached on first use, so Setup works even if it runs before Start.
        if (partSys == null)
        {
            partSys = GetComponent<ParticleSystem>();
            audioS = GetComponent<AudioSource>();
        }
    }

    public void Setup(ObjectPoolSystem objPoolSys, bool soundEnabled)
    {
        Validate();

        this.objPoolSys = objPoolSys;
        partSys.Play();
        if (audioS != null)
        {
            audioS.pitch = Random.Range(soundPitchMin, soundPitchMax);
            // Audio plays only when the caller allows it and the global effects volume is above
            // zero. volumeBoost is added on top of that volume.
            audioS.enabled = (SoundSys.SFXvolume > 0) && soundEnabled;
            audioS.volume = SoundSys.SFXvolume + volumeBoost;
        }

        gameObject.SetActive(true);
        // The string name must match the method, because Invoke finds it by name.
        Invoke("DisableAndHide", lifetime);
    }

    void DisableAndHide()
    {
        partSys.Stop();
        objPoolSys.AddPooledObject(gameObject);
        gameObject.SetActive(false);
    }
}
