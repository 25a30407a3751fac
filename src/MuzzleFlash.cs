/*
 * Drives a weapon's muzzle flash: a flash renderer on the first child and, for weapons with a
 * charge time, a particle, light and audio effect. Setup must run first to set the base scale,
 * load default clips and silence the charge effects. FlashFire shows a flash for 0.04 s. Charge
 * starts an effect that Update grows until its timer runs out and StopCharge ends it.
 * ContinuousFire makes Update flicker the flash until StopContinuousFire. The charging and
 * continuous flags decide what Update and SetSize change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class MuzzleFlash : MonoBehaviour
{
    public GameObject ParticleGO;
    public AudioClip chargingAudio;
    public AudioClip chargingFireAudio;
    public AudioClip sustainedFireAudio;

    private Transform imgTrans;
    private Renderer flashImgRender;
    private float timer;
    private bool charging;
    private bool continuous;

    private GameObject shotParticleGO;
    private ParticleSystem.MainModule particleMain;
    private ParticleSystem.MainModule shotParticleMain;
    private ParticleSystem.EmissionModule particleEmis;
    private Light lightFX;
    /// <summary>
    /// baseScale is divided by the parent scale so the flash keeps its world size, and currScale is
    /// it times the current shot's flash factor.
    /// </summary>
    private float baseScale;
    private float currScale;
    /// <summary>
    /// currSize is the charge progress. It starts at 0.2 in Charge and grows by timeMultiplier per
    /// second.
    /// </summary>
    private float currSize;
    private float timeMultiplier;
    protected float particleRate;
    protected AudioSource audioS;
    protected float soundVolumePlus;
    protected bool variedChargingSoundPitch;

    public virtual void Setup(float parentScale, Weapon weaponComp)
    {
        Validate();

        float space = weaponComp.wRef.space;
        bool ChargedWeapon = weaponComp.chargeTime > 0;

        flashImgRender.enabled = false;

        // Charged weapons flash 1.5 times larger: with a parent scale of 2, a charged weapon gets
        // 0.75 and other weapons get 0.5.
        baseScale = (ChargedWeapon ? 1.5f : 1f) / parentScale;
        currScale = baseScale;
        charging = false;
        continuous = false;
        audioS = null;

        SetSize(1);

        if (ChargedWeapon)
        {
            if (ParticleGO == null)
            {
                ParticleGO = (GameObject)Instantiate(ObjManager.GetObj("Effects/MuzzleChargeFX"), this.transform);
            }
            // The charge effect's first child supplies the shot particles and its second child
            // supplies the light.
            shotParticleGO = ParticleGO.transform.GetChild(0).gameObject;
            lightFX = ParticleGO.transform.GetChild(1).GetComponent<Light>();
            if (weaponComp.spinalMounted)
            {
                ParticleGO.transform.localScale = Vector3.one * 2;
            }

            audioS = ParticleGO.GetComponent<AudioSource>();

            if (chargingAudio == null)
            {
                chargingAudio = ObjManager.GetAudio("Audio/charging_laser_1");
            }

            // If the charge outlasts the default clip by more than 0.1 s, a short looping clip is
            // used instead, and its pitch rises during the charge.
            if (weaponComp.chargeTime > chargingAudio.length + 0.1f)
            {
                chargingAudio = ObjManager.GetAudio("Audio/charging_laser_short");
                variedChargingSoundPitch = true;
            }
            else { variedChargingSoundPitch = false; }

            if (chargingFireAudio == null)
            {
                chargingFireAudio = ObjManager.GetAudio("Audio/Laser_10");
            }

            if (sustainedFireAudio == null)
            {
                sustainedFireAudio = ObjManager.GetAudio("Audio/beam_laser_3");
            }

            // Space is capped at 10 and sets the volume multiplier: space 5 gives Lerp(0.4, 1.7,
            // 0.5) = 1.05.
            if (space > 10) space = 10;
            soundVolumePlus = Mathf.Lerp(0.4f, 1.7f, space / 10f);

            ParticleGO.SetActive(false);
            lightFX.intensity = 0;
            lightFX.range = 0;
            lightFX.enabled = false;

            particleMain = ParticleGO.GetComponent<ParticleSystem>().main;
            shotParticleMain = shotParticleGO.GetComponent<ParticleSystem>().main;
            shotParticleGO.SetActive(false);

            particleEmis = ParticleGO.GetComponent<ParticleSystem>().emission;
            // The prefab's emission rate is kept as the rate SetSize scales by while charging.
            particleRate = particleEmis.rateOverTime.constant;
            particleEmis.enabled = false;
        }
    }

    protected void Validate()
    {
        if (flashImgRender == null)
        {
            flashImgRender = transform.GetChild(0).GetComponent<Renderer>();
        }
    }

    public void FlashFire(Color color, float flashScale, bool playSound)
    {
        if (!charging)
        {
            Validate();
            flashImgRender.material.SetColor("_Color", color);
            flashImgRender.enabled = true;
            currScale = baseScale * flashScale;
            SetSize(1);
            // EndFlashFire runs by name after 0.04 s and hides the flash only if no charge has
            // started in the meantime.
            Invoke("EndFlashFire", 0.04f);
            if (shotParticleGO) shotParticleGO.SetActive(true);
            if (playSound) PlayFireSound(true);
        }
    }

    private void EndFlashFire()
    {
        if (!charging)
        {
            flashImgRender.enabled = false;
        }
        if (shotParticleGO) shotParticleGO.SetActive(false);
    }

    public virtual void ContinuousFire(Color color, float flashScale, bool playSound = true)
    {
        if (!continuous)
        {
            currScale = baseScale * flashScale;
            flashImgRender.material.SetColor("_Color", color);
            flashImgRender.enabled = true;
            continuous = true;

            if (playSound)
            {
                PlayFireSound(true);
                PlaySustainFireSound(false);
            }
        }

    }

    public virtual void StopContinuousFire(bool forced)
    {
        Validate();
        continuous = false;
        flashImgRender.enabled = false;
        if (ParticleGO != null)
        {
            particleEmis.enabled = false;
            lightFX.intensity = 0f;
            lightFX.range = 0f;
            lightFX.enabled = false;
        }
        if (shotParticleGO) shotParticleGO.SetActive(false);
        StopChargingSound();
    }

    public virtual void Charge(Color color, float newChargeTime)
    {
        particleMain.startColor = color;
        particleEmis.rateOverTime = 10;
        shotParticleMain.startColor = color;
        shotParticleGO.SetActive(false);
        lightFX.color = color;
        lightFX.intensity = 0;
        lightFX.range = 0;
        lightFX.enabled = true;
        ParticleGO.SetActive(true);
        flashImgRender.material.SetColor("_Color", color);
        flashImgRender.enabled = true;
        particleEmis.enabled = true;

        // currSize grows by 1.6 over the whole charge: a 2 s charge gives 0.8 per second, so 0.2
        // rises to about 1.8.
        timeMultiplier = 1.6f / newChargeTime;
        timer = newChargeTime;

        if (audioS)
        {
            // The short clip starts at pitch 0.4 and Update raises it by 0.3 per second, which
            // brings it to 1.0 after 2 s.
            if (variedChargingSoundPitch)
            {
                audioS.pitch = 0.4f;
            }
            else { audioS.pitch = 1f; }
        }

        StartChargingSound(true);



        currScale = baseScale;
        currSize = 0.2f;
        SetSize(currSize);
        // charging is set only after SetSize, so this first resize leaves the particle rate and
        // light untouched.
        charging = true;
    }

    protected void StartChargingSound(bool stopCurrentAudio)
    {
        if (audioS != null)
        {
            if (audioS.isPlaying && stopCurrentAudio) { audioS.Stop(); }

            audioS.clip = chargingAudio;
            audioS.volume = SoundSys.SFXvolume * soundVolumePlus;
            audioS.loop = true;
            audioS.Play();
        }
    }

    protected void PlayFireSound(bool stopCurrentAudio)
    {
        if (audioS != null)
        {
            if (audioS.isPlaying && stopCurrentAudio) { audioS.Stop(); }

            audioS.clip = chargingFireAudio;
            audioS.volume = SoundSys.SFXvolume * soundVolumePlus;
            audioS.loop = false;
            audioS.Play();
        }
    }

    protected void PlaySustainFireSound(bool stopCurrentAudio)
    {
        if (audioS != null)
        {
            if (audioS.isPlaying && stopCurrentAudio) { audioS.Stop(); }

            audioS.clip = sustainedFireAudio;
            audioS.volume = SoundSys.SFXvolume * soundVolumePlus;
            audioS.loop = true;
            audioS.Play();
        }
    }

    protected void StopChargingSound()
    {
        if (audioS != null)
        {
            audioS.Stop();
            audioS.pitch = 1f;
        }
    }

    public virtual void StopCharge(bool stopSecondaryFX)
    {
        // this != null uses Unity's destroyed-object check, so the call does nothing on a
        // destroyed component.
        if (charging && this != null)
        {
            SetSize(currSize);
            timer = 0;
            flashImgRender.enabled = false;
            particleEmis.enabled = false;
            lightFX.enabled = false;
            StopChargingSound();
            charging = false;
        }
    }

    private void SetSize(float scale)
    {
        transform.localScale = (currScale * scale) * Vector3.one;

        if (charging)
        {
            // While charging, the size factor also drives the particles and light: factor 1 with a
            // stored rate of 20 gives 25 particles per second, intensity 1 and range 20.
            particleEmis.rateOverTime = 5 + (scale * particleRate);
            lightFX.intensity = scale;
            lightFX.range = scale * 20;
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (charging)
        {
            timer -= Time.deltaTime;
            currSize += Time.deltaTime * timeMultiplier;

            if (variedChargingSoundPitch && audioS)
            {
                audioS.pitch += 0.3f * Time.deltaTime;
            }

            // Once the timer runs out, the effect holds at size 1. Before that it jitters up to
            // 0.5 below the current charge size.
            if (timer <= 0)
            {
                SetSize(1);
            }
            else { SetSize(currSize - UnityEngine.Random.Range(0f, 0.5f)); }
        }

        if (continuous)
        {
            flashImgRender.enabled = true;

            // Continuous fire flickers between 0.8 and 1.1 times currScale every frame, and the
            // renderer is re-enabled each frame.
            SetSize(UnityEngine.Random.Range(0.8f, 1.1f));
        }
    }
}
