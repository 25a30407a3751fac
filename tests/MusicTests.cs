using UnityEngine;
using Xunit;

// Music: a sector's mood plays its track (Music.SetSectorTypeMusic, as the sector's set-up calls it); when a track ends the
// GameManager's music check plays the mood's next one, skipping a track not safe for streams in streamer mode; at volume 0
// no next track plays.
public class MusicTests : GameTest
{
    [Fact]
    public void TheMoodsTracksPlayInTurnSkippingStreamUnsafeOnesInStreamerModeAndNoneAtVolumeZero()
    {
        // The music volume is static and shared across tests. It is put back in finally.
        float volume = SetupControl.musicVolume;
        try
        {
            GameManager gm = NewGameTests.Manager().GetComponent<GameManager>();
            // Next reports a track by these names.
            AudioClip a = new AudioClip { name = "A" }, b = new AudioClip { name = "B" }, c = new AudioClip { name = "C" }, n = new AudioClip { name = "N" };
            gm.musicData.chill = new[] { new AudioClipData { clip = n } };
            gm.musicData.tense = new[] { new AudioClipData { clip = a }, new AudioClipData { clip = b, playOnStreamerMode = false }, new AudioClipData { clip = c } };
            GameData.data = new GameDataInfo();                                     // in game: the streamer option counts
            Music.battleMusicTimer = 0f;                                            // no battle going on
            PlayerLoop.RunFrame();                                                  // the manager starts: Music finds its audio source
            // Child 0 is the "Music" object that Manager builds.
            AudioSource music = gm.transform.GetChild(0).GetComponent<AudioSource>();
            SetupControl.musicVolume = 0.5f;                                        // the options' music volume
            GameOptions.SetSafeMusic(true);                                         // streamer mode

            Music.SetSectorTypeMusic(2, false);                                     // a normal sector: chill
            Assert.Same(n, music.clip);
            Assert.True(music.isPlaying);
            Assert.Equal(0.5f, music.volume);
            Music.SetSectorTypeMusic(3, true);                                      // a pitch-black sector: tense
            Assert.Same(a, music.clip);
            // The tracks go in array order; from A the next is B, which streamer mode skips.
            Assert.Equal("C", Next(music));                                         // B is not safe for streams
            // After the last track the order wraps round to the first.
            Assert.Equal("A", Next(music));
            GameOptions.SetSafeMusic(false);
            // With streamer mode off, B is no longer skipped.
            Assert.Equal("B", Next(music));
            Assert.Equal("C", Next(music));
            Music.ChangeVolume(0f);                                                 // the options' music slider at 0
            // At volume 0 the check starts nothing, so Next returns null.
            Assert.Null(Next(music));
            Assert.Empty(PlayerLoop.exceptions);
        }
        finally { GameOptions.SetSafeMusic(false); SetupControl.musicVolume = volume; }
    }

    // the track ends: within a tenth of a second the manager's music check plays the next, if any
    static string Next(AudioSource music)
    {
        // Stopping the source stands for the track ending. A null return means nothing was started
        // again.
        music.Stop();
        Scene1.Frames(7);
        return music.isPlaying ? music.clip.name : null;
    }
}
