/*
 * Plays interface and game sound effects by numeric id from anywhere, with no instance needed.
 * Each PlaySound call first runs Validate, which finds both audio sources on the
 * GameManager-tagged object and loads every clip on first use. SetAudioClip then maps the id to a
 * clip, and the chosen source plays it at the shared SFXvolume. SetSFXVolume only stores the
 * volume and raises OnChangeVolume; the new level reaches the sources on the next PlaySound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class SoundSys
{
    // sound ids for PlaySound (SetAudioClip's cases)
    public static class Sound
    {
        /// <summary>
        /// Each value must match a case label in SetAudioClip. For example, Click = 7 selects the
        /// click clip, and Morph = 13 plays beep_5, the id Market uses after a purchase.
        /// </summary>
        public const int NewSkill = 5, Click = 7, Morph = 13, EnemySpecialAbility1 = 22;
    }

    /// <summary>
    /// A float starts at 0, so sounds play silent until SetSFXVolume is first called.
    /// </summary>
    public static float SFXvolume { get; private set; }

    /// <summary>
    /// Loading is keyed only on audioS. Unity's null comparison is true for a destroyed
    /// AudioSource, so after its owner is destroyed, the sources and clips are looked up again. A
    /// missing GameManager tag makes the lookup throw.
    /// </summary>
    private static void Validate()
    {
        if (SoundSys.audioS == null)
        {
            SoundSys.audioS = GameObject.FindGameObjectWithTag("GameManager").GetComponent<AudioSource>();
            SoundSys.audioS2 = GameObject.FindGameObjectWithTag("GameManager").transform.Find("AudioSource2").GetComponent<AudioSource>();
            SoundSys.beep_1 = global::ObjManager.GetAudio("Audio/beep_1");
            SoundSys.beep_2 = global::ObjManager.GetAudio("Audio/beep_2");
            SoundSys.beep_3 = global::ObjManager.GetAudio("Audio/beep_3");
            SoundSys.beep_4 = global::ObjManager.GetAudio("Audio/beep_4");
            SoundSys.beep_5 = global::ObjManager.GetAudio("Audio/beep_5");
            SoundSys.beep_6 = global::ObjManager.GetAudio("Audio/beep_6");
            SoundSys.bell_1 = global::ObjManager.GetAudio("Audio/bell_1");
            SoundSys.error_1 = global::ObjManager.GetAudio("Audio/error_1");
            SoundSys.notif_1 = global::ObjManager.GetAudio("Audio/notif_1");
            SoundSys.notif_2 = global::ObjManager.GetAudio("Audio/notif_2");
            SoundSys.notif_3 = global::ObjManager.GetAudio("Audio/notif_3");
            SoundSys.notif_4 = global::ObjManager.GetAudio("Audio/notif_4");
            SoundSys.notif_5 = global::ObjManager.GetAudio("Audio/notif_5");
            SoundSys.notif_6 = global::ObjManager.GetAudio("Audio/notif_6");
            SoundSys.notif_7 = global::ObjManager.GetAudio("Audio/notif_7");
            SoundSys.notif_8 = global::ObjManager.GetAudio("Audio/notif_8");
            SoundSys.notif_9 = global::ObjManager.GetAudio("Audio/notif_9");
            SoundSys.click = global::ObjManager.GetAudio("Audio/click");
            SoundSys.repair = global::ObjManager.GetAudio("Audio/repair");
            SoundSys.loot_1 = global::ObjManager.GetAudio("Audio/docking_short");
            SoundSys.loot_2 = global::ObjManager.GetAudio("Audio/docking_short_2");
            SoundSys.capacitor_1 = global::ObjManager.GetAudio("Audio/capacitor_1");
            SoundSys.cash = global::ObjManager.GetAudio("Audio/cash");
            SoundSys.boom = global::ObjManager.GetAudio("Audio/shot_3");
            SoundSys.launch_ship = global::ObjManager.GetAudio("Audio/launch_ship_1");
            SoundSys.ship_explosion = global::ObjManager.GetAudio("Audio/explosion_far");
            SoundSys.charge_loaded = global::ObjManager.GetAudio("Audio/charge_loaded");
            SoundSys.warning = global::ObjManager.GetAudio("Audio/warning");
        }
    }

    /// <summary>
    /// Ids outside 1 to 28 leave audioClip unchanged. Such an id replays whatever the previous call
    /// selected, or null before any sound has played.
    /// </summary>
    private static void SetAudioClip(int id)
    {
        switch (id)
        {
            case 1:
                SoundSys.audioClip = SoundSys.beep_1;
                return;
            case 2:
                SoundSys.audioClip = SoundSys.beep_2;
                return;
            case 3:
                SoundSys.audioClip = SoundSys.error_1;
                return;
            case 4:
                SoundSys.audioClip = SoundSys.notif_1;
                return;
            case 5:
                SoundSys.audioClip = SoundSys.notif_3;
                return;
            case 6:
                SoundSys.audioClip = SoundSys.beep_3;
                return;
            case 7:
                SoundSys.audioClip = SoundSys.click;
                return;
            case 8:
                SoundSys.audioClip = SoundSys.beep_4;
                return;
            case 9:
                SoundSys.audioClip = SoundSys.bell_1;
                return;
            case 10:
                SoundSys.audioClip = SoundSys.repair;
                return;
            case 11:
                SoundSys.audioClip = SoundSys.loot_1;
                return;
            case 12:
                SoundSys.audioClip = SoundSys.notif_2;
                return;
            case 13:
                SoundSys.audioClip = SoundSys.beep_5;
                return;
            case 14:
                SoundSys.audioClip = SoundSys.beep_6;
                return;
            case 15:
                SoundSys.audioClip = SoundSys.capacitor_1;
                return;
            case 16:
                SoundSys.audioClip = SoundSys.notif_4;
                return;
            case 17:
                SoundSys.audioClip = SoundSys.notif_5;
                return;
            case 18:
                SoundSys.audioClip = SoundSys.notif_6;
                return;
            case 19:
                SoundSys.audioClip = SoundSys.notif_7;
                return;
            case 20:
                SoundSys.audioClip = SoundSys.loot_2;
                return;
            case 21:
                SoundSys.audioClip = SoundSys.cash;
                return;
            case 22:
                SoundSys.audioClip = SoundSys.boom;
                return;
            case 23:
                SoundSys.audioClip = SoundSys.launch_ship;
                return;
            case 24:
                SoundSys.audioClip = SoundSys.ship_explosion;
                return;
            case 25:
                SoundSys.audioClip = SoundSys.charge_loaded;
                return;
            case 26:
                SoundSys.audioClip = SoundSys.warning;
                return;
            case 27:
                SoundSys.audioClip = SoundSys.notif_8;
                return;
            case 28:
                SoundSys.audioClip = SoundSys.notif_9;
                return;
            default:
                return;
        }
    }

    public static void PlaySound(int id, bool keepPlaying = false)
    {
        global::SoundSys.Validate();
        global::SoundSys.SetAudioClip(id);
        // The second source uses PlayOneShot, so these sounds overlap without cutting each other
        // off.
        if (keepPlaying)
        {
            global::SoundSys.audioS2.volume = global::SoundSys.SFXvolume;
            global::SoundSys.audioS2.PlayOneShot(global::SoundSys.audioClip);
            return;
        }
        // The main source plays its single assigned clip, so a new sound here restarts the source
        // and stops the one already playing.
        global::SoundSys.audioS.volume = global::SoundSys.SFXvolume;
        global::SoundSys.audioS.clip = global::SoundSys.audioClip;
        global::SoundSys.audioS.Play();
    }

    public static void SetSFXVolume(float newVolume)
    {
        global::SoundSys.SFXvolume = newVolume;
        global::SoundSys.OnChangeVolume();
    }

    /// <summary>
    /// Main source on the GameManager object; it plays one clip at a time.
    /// </summary>
    private static AudioSource audioS;

    /// <summary>
    /// Child "AudioSource2" on the GameManager; it plays overlapping one-shots.
    /// </summary>
    private static AudioSource audioS2;

    /// <summary>
    /// Holds the clip chosen by the last SetAudioClip call; PlaySound reads it straight after
    /// setting it.
    /// </summary>
    private static AudioClip audioClip;

    private static AudioClip beep_1;

    private static AudioClip beep_2;

    private static AudioClip beep_3;

    private static AudioClip beep_4;

    private static AudioClip beep_5;

    private static AudioClip beep_6;

    private static AudioClip error_1;

    private static AudioClip notif_1;

    private static AudioClip notif_2;

    private static AudioClip notif_3;

    private static AudioClip notif_4;

    private static AudioClip notif_5;

    private static AudioClip notif_6;

    private static AudioClip notif_7;

    private static AudioClip notif_8;

    private static AudioClip notif_9;

    private static AudioClip click;

    private static AudioClip bell_1;

    private static AudioClip repair;

    private static AudioClip capacitor_1;

    private static AudioClip loot_1;

    private static AudioClip loot_2;

    private static AudioClip cash;

    private static AudioClip boom;

    private static AudioClip launch_ship;

    private static AudioClip ship_explosion;

    private static AudioClip charge_loaded;

    private static AudioClip warning;

    /// <summary>
    /// The empty default handler means raising the event never hits a null delegate, even with no
    /// subscribers.
    /// </summary>
    public static event Action OnChangeVolume = delegate ()
    {
    };
}
