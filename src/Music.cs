/*
 * Plays music through one static AudioSource with per-category clip lists from MusicData. Play
 * picks a category's next clip in round-robin order, keeping a separate next-index for each
 * category across calls. When the safe music option is on, it skips clips not marked
 * playOnStreamerMode. SetSectorTypeMusic, PlaySectorTypeMusic, PlayBattleMusic and ChangeVolume
 * use AS before anything calls Validate, so Setup needs to run first.
 */
using UnityEngine;

[System.Serializable]
public class MusicData
{
    /// <summary>
    /// A category needs at least one entry before its type is played, because Play indexes the
    /// array without a length check.
    /// </summary>
    public AudioClipData[] mainMenu;
    public AudioClipData[] lobby;
    public AudioClipData[] chill;
    public AudioClipData[] tense;
    public AudioClipData[] battle;
    public AudioClipData[] cutscene;
}

[System.Serializable]
public class AudioClipData
{
    public AudioClip clip;
    /// <summary>
    /// When false, Play skips this clip while the safe music option is on, as long as its category
    /// holds more than one clip.
    /// </summary>
    public bool playOnStreamerMode = true;

}

public static class Music
{
    public static AudioSource AS;

    public static float battleMusicTimer = -1; // music will keep battle tempo for some seconds after a combat

    private static MusicData data;

    [Tooltip("0 == Main Menu, 1 == Lobby, 2 == Chill, 3 == Tense, 4 == Battle, 5 == CutScene")]
    private static int currType = -1;

    private static int sectorMusicType = -1;
    private static int nextMenu = 0;
    private static int nextLobby = 0;
    private static int nextChill = 0;
    private static int nextTense = 0;
    private static int nextBattle = 0;
    private static int nextCutscene = 0;

    static void Validate()
    {
        // The lookup runs only once: after AS is found, data keeps the value read at that moment.
        if (AS == null)
        {
            // Requires GameManager.instance to have a first child with an AudioSource.
            AS = GameManager.instance.transform.GetChild(0).GetComponent<AudioSource>();
            data = GameManager.instance.musicData;
        }
    }

    public static bool IsPlaying()
    {
        Validate();

        if (AS == null)
        {
            return false;
        }

        return AS.isPlaying;
    }

    public static void Setup()
    {
        Validate();
    }

    public static void SetSectorTypeMusic(int type, bool keepPlaying)
    {
        // Storing the type lets PlaySectorTypeMusic return to it later, for example after battle
        // music.
        AS.volume = SetupControl.musicVolume;
        sectorMusicType = type;
        Play(type, keepPlaying);
    }

    public static void PlaySectorTypeMusic()
    {
        AS.volume = SetupControl.musicVolume;
        Play(sectorMusicType, true);
    }

    public static void PlayBattleMusic()
    {
        AS.volume = SetupControl.musicVolume;
        battleMusicTimer = 3;
        Play(4, true);
    }

    public static void PlayCutSceneMusic(int index)
    {
        Validate();
        AS.volume = SetupControl.musicVolume;
        // Plays the requested cutscene clip directly, without the streamer check, and leaves
        // nextCutscene one past it with wraparound. With three clips, index 2 leaves it at 0.
        nextCutscene = index;
        AS.clip = data.cutscene[index].clip;
        nextCutscene++;
        if (nextCutscene > data.cutscene.Length - 1)
        {
            nextCutscene = 0;
        }
        // Unlike Play with type 5, this path loops the cutscene clip.
        AS.loop = true;
        currType = 5;
        if (AS.clip != null)
        {
            AS.Play();
        }
    }

    public static void Play(int type, bool keepPlaying = false)
    {
        Validate();

        // Without loaded game data the skip rule stays on, so early menu music respects
        // playOnStreamerMode.
        bool safe = true;

        if (GameData.data != null)
            safe = GameOptions.safeMusic;

        // A request for the current category is ignored only when keepPlaying is true; otherwise
        // the next clip in that category starts.
        if (type == currType)
        {
            if (keepPlaying)
            {
                return;
            }
        }

        // Main menu
        if (type == 0)
        {            
            AS.clip = data.mainMenu[nextMenu].clip;

            // Steps forward with wraparound until it reaches an allowed clip. With three clips
            // where only index 2 is allowed and nextMenu at 0, it moves 0 to 1 to 2, plays index 2
            // and ends with nextMenu at 0.
            while (safe && (!data.mainMenu[nextMenu].playOnStreamerMode && data.mainMenu.Length > 1))
            {
                nextMenu++;
                
                if (nextMenu > data.mainMenu.Length - 1)
                {
                    nextMenu = 0;
                }

                AS.clip = data.mainMenu[nextMenu].clip;
            }

            // Moving past the chosen clip makes the next call in this category start from the
            // following one.
            nextMenu++;
            if (nextMenu > data.mainMenu.Length - 1)
            {
                nextMenu = 0;
            }
            // Only main menu music loops; the other categories play their clip once unless
            // PlayNext or another Play call starts a new one.
            AS.loop = true;
        }

        // Lobby
        if (type == 1)
        {
            AS.clip = data.lobby[nextLobby].clip;

            while (safe && (!data.lobby[nextLobby].playOnStreamerMode && data.lobby.Length > 1))
            {
                nextLobby++;

                if (nextLobby > data.lobby.Length - 1)
                {
                    nextLobby = 0;
                }

                AS.clip = data.lobby[nextLobby].clip;
            }

            nextLobby++;
            if (nextLobby > data.lobby.Length - 1)
            {
                nextLobby = 0;
            }
            AS.loop = false;
        }

        // Chill
        if (type == 2)
        {
            AS.clip = data.chill[nextChill].clip;

            while (safe && (!data.chill[nextChill].playOnStreamerMode && data.chill.Length > 1))
            {
                nextChill++;

                if (nextChill > data.chill.Length - 1)
                {
                    nextChill = 0;
                }

                AS.clip = data.chill[nextChill].clip;
            }

            nextChill++;
            if (nextChill > data.chill.Length - 1)
            {
                nextChill = 0;
            }
            AS.loop = false;
        }

        // Tense
        if (type == 3)
        {
            AS.clip = data.tense[nextTense].clip;

            while (safe && (!data.tense[nextTense].playOnStreamerMode && data.tense.Length > 1))
            {
                nextTense++;

                if (nextTense > data.tense.Length - 1)
                {
                    nextTense = 0;
                }

                AS.clip = data.tense[nextTense].clip;
            }

            nextTense++;
            if (nextTense > data.tense.Length - 1)
            {
                nextTense = 0;
            }
            AS.loop = false;
        }

        // Battle
        if (type == 4)
        {
            AS.clip = data.battle[nextBattle].clip;

            while (safe && (!data.battle[nextBattle].playOnStreamerMode && data.battle.Length > 1))
            {
                nextBattle++;

                if (nextBattle > data.battle.Length - 1)
                {
                    nextBattle = 0;
                }

                AS.clip = data.battle[nextBattle].clip;
            }
            nextBattle++;
            if (nextBattle > data.battle.Length - 1)
            {
                nextBattle = 0;
            }
            AS.loop = false;
        }

        // Cutscene
        if (type == 5) // See also: 	AudioManager.CutSceneMusic()
        {
            AS.clip = data.cutscene[nextCutscene].clip;

            while (safe && (!data.cutscene[nextCutscene].playOnStreamerMode && data.cutscene.Length > 1))
            {
                nextCutscene++;

                if (nextCutscene > data.cutscene.Length - 1)
                {
                    nextCutscene = 0;
                }

                AS.clip = data.cutscene[nextCutscene].clip;
            }

            nextCutscene++;
            if (nextCutscene > data.cutscene.Length - 1)
            {
                nextCutscene = 0;
            }
            AS.loop = false;
        }

        // currType is updated even when the chosen clip is null and nothing plays.
        currType = type;

        if (AS.clip != null)
        {
            AS.Play();
        }
    }

    public static void PlayNext()
    {
        Validate();

        // At zero volume PlayNext picks no new clip, so the round-robin indexes stay put while
        // music is muted.
        if (AS.volume > 0)
        {
            Play(currType, false);
        }
    }

    public static void ChangeVolume(float volume)
    {
        AS.volume = volume;        
    }
}
