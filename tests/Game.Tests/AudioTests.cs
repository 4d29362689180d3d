/*
 * Drives the audio components through simulated time and checks what they do to their audio
 * sources and to the log of plays. The tests cover music playback and fades, the sound helpers
 * (delays, fades, curves, speed-driven pitch and repeated events), and a mixer snapshot with a
 * reverb zone that follows the ship. The first two tests call Audio() before spawning anything.
 * Components are configured in the callback passed to Spawn, and time moves either by Host.Run for
 * a span of seconds or by Host.Frame for one frame. Each test ends by asserting that no exceptions
 * were raised.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class AudioTests : EngineTest
{
    /// <summary>
    /// A straight curve from (0,0) to (1,1), so every value read from it equals the position along
    /// it; the volume, pitch and invoke-spacing curves below rely on this to make their expected
    /// numbers plain.
    /// </summary>
    static AnimationCurve Rising() { return AnimationCurve.Linear(0f, 0f, 1f, 1f); }

    [Fact]
    public void MusicPlaysPausesResumesAndFadesOut()
    {
        Audio();
        // One profile: volume 0.8, a one-second fade-out, and a pitch fade that ends at 0.5.
        MusicManager music = Spawn<MusicManager>("MusicManager", m => m.musicProfiles.Add(new MusicManager.MusicProfile
        {
            tag = "Level", soundGroupName = "Music_Level", volume = 0.8f, fadeOutTime = 1f, pitchFade_destination = 0.5f
        }));
        music.PlayMusic("Level");
        // Keeps the source itself, so the asserts after the stop still reach it once the manager
        // has dropped its current music.
        AudioSource source = music.currentMusic_soundState.ActingVariation.VarAudio;
        Assert.Equal(1, PlayCount("Music_Level"));
        Assert.True(source.isPlaying);
        Assert.Equal(0.8f, source.volume);
        music.PauseCurrentMusicInstantly();
        Assert.False(source.isPlaying);
        music.ResumeCurrentMusicInstantly();
        Assert.True(source.isPlaying);

        music.StopCurrentMusic_withFadeOut();
        // The index is cleared to -1 as soon as the stop is asked for, while the fade has not yet
        // run.
        Assert.Equal(-1, music.currentMusic_index);
        // Half way through the one-second fade the volume lies between 0.8 and 0; the range 0.1 to
        // 0.7 tolerates the fade's curve.
        Host.Run(0.5f);
        Assert.InRange(source.volume, 0.1f, 0.7f);
        Assert.True(source.isPlaying);
        // 0.5 + 0.6 = 1.1 s passes the fade's end, so the volume is 0, the pitch has reached the
        // 0.5 destination and the source has stopped.
        Host.Run(0.6f);
        Assert.Equal(0f, source.volume);
        Assert.Equal(0.5f, source.pitch);
        Assert.False(source.isPlaying);

        // Music without a pitch fade is no longer current once faded out; stopping music that never
        // played only clears the current one.
        music.musicProfiles.Add(new MusicManager.MusicProfile { tag = "Menu", soundGroupName = "Music_Menu", pitchFade = false });
        music.musicProfiles.Add(new MusicManager.MusicProfile { tag = "Boss", soundGroupName = "Music_Boss" });
        music.PlayMusic("Menu");
        music.StopCurrentMusic_withFadeOut();
        Assert.Equal(-1, music.currentMusic_index);
        music.PlayMusic("Menu");
        music.StopMusicInstantly("Boss");
        Assert.Equal(string.Empty, music.currentMusic_tag);
        NoExceptions();
    }

    [Fact]
    public void SoundHelpersPlayWithTheirVolumesCurvesAndFades()
    {
        Audio();
        // Player volume 0.5, a one-second linear fade to 0.9, and a registered delay of 0.5 s.
        SoundPlayer player = Spawn<SoundPlayer>("Player", p => { p.volume = 0.5f; p.fade_duration = 1f; p.fade_destination = 0.9f; p.fade_easeType = Ease.Linear; p.registered_delay = 0.5f; });
        player.PlaySound("Shot");
        // The first logged play carries the player's volume of 0.5 and an unchanged pitch of 1.
        Assert.Equal(new[] { 0.5f, 1f }, new[] { MasterAudio.Played[0].volume, MasterAudio.Played[0].pitch });
        player.PlaySound_withRegisteredDelay("Later");
        player.PlaySound_withFade("Hum");
        // The siren lasts 2 s, with volume rising from 0 to 1 and pitch from 1 to 3 over that
        // time.
        SoundWithCurvedVolumeAndPitch curved = Spawn<SoundWithCurvedVolumeAndPitch>("Curved", c => { c.soundGroupName = "Siren"; c.durationOfSound = 2f; c.volumeOverDuration = Rising(); c.pitchOverDuration = AnimationCurve.Linear(0f, 1f, 1f, 3f); });
        SoundBasedOnVelocity engine = Spawn<SoundBasedOnVelocity>("Engine", e => { e.velocitySoundGroup_name = "Wind"; e.velocitySoundMaxSpeed = 10f; e.velocitySoundMaxPitch = 3f; });
        FrequentSoundEvent frequent = Spawn<FrequentSoundEvent>("Frequent", f => { f.soundName = "Tick"; f.invokeCount = 4; f.timeSpan = 2f; f.invokesOverTimeSpan = Rising(); f.volumeOverInvokes = Rising(); f.pitchOverInvokes = Rising(); });

        // At 0.4 s the 0.5 s delay has not passed; at 0.6 s it has, so exactly one play is logged.
        Host.Run(0.4f);
        Assert.Equal(0, PlayCount("Later"));
        Host.Run(0.2f);
        Assert.Equal(1, PlayCount("Later"));
        AudioSource hum = GameObject.Find("MasterAudio/Hum").GetComponent<AudioSource>();
        // The fade starts from silence: 0.9 × 0.6 s of the one-second linear fade gives 0.54.
        // Precision 1 compares at one decimal.
        Assert.Equal(0.54f, hum.volume, 1);
        AudioSource siren = GameObject.Find("MasterAudio/Siren").GetComponent<AudioSource>();
        // 0.6 s of the 2 s siren is 0.3 along the curves, giving volume 0.3 and pitch 1 + 2 × 0.3
        // = 1.6.
        Assert.Equal(0.3f, siren.volume, 1);
        Assert.Equal(1.6f, siren.pitch, 1);

        // The engine's pitch follows its speed: 5 units a second is half way to the top.
        AudioSource wind = GameObject.Find("MasterAudio/Wind").GetComponent<AudioSource>();
        // Each frame moves the engine 5/60 units. The pitch runs from 1 at rest to the maximum of
        // 3 at 10 units a second, so half speed gives 1 + 2 × 0.5 = 2.
        for (int i = 0; i < 6; i++) { engine.transform.position += new Vector3(5f / 60f, 0, 0); Host.Frame(); }
        Assert.Equal(2f, wind.pitch, 2);
        // A frame without time (a freeze or the pause) keeps the last pitch.
        Time.timeScale = 0f;
        Host.Frame();
        Assert.Equal(2f, wind.pitch, 2);
        Time.timeScale = 1f;
        // While the sound is disabled, even a one-unit jump in a single frame leaves the pitch at
        // 2 and the sound stopped.
        engine.DisableSound();
        engine.transform.position += new Vector3(1f, 0, 0);
        Host.Frame();
        Assert.False(wind.isPlaying);
        Assert.Equal(2f, wind.pitch, 2);
        // The re-enabling frame has no movement, so the speed is 0 and the pitch falls back to 1.
        engine.EnableSound();
        Host.Frame();
        Assert.True(wind.isPlaying);
        Assert.Equal(1f, wind.pitch, 2);

        // By now more than the 2 s time span has passed, so all four ticks have played, their
        // volumes stepping up along the rising curve.
        Host.Run(1.5f);
        Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f }, MasterAudio.Played.FindAll(p => p.group == "Tick").ConvertAll(p => p.volume).ToArray());
        // The delayed play became the current sound, so it is the one faded out and paused.
        AudioSource later = GameObject.Find("MasterAudio/Later").GetComponent<AudioSource>();
        // The pause fades over the player's one-second fade duration, so 1.1 s later the source is
        // silent and paused, while Hum still plays.
        player.PauseCurrentSound_withFade();
        Host.Run(1.1f);
        Assert.False(later.isPlaying);
        Assert.Equal(0f, later.volume);
        Assert.True(hum.isPlaying);
        player.PauseSound("Wind");
        Assert.False(wind.isPlaying);
        player.PlaySound("Hum");
        // Destroying the player and the curved sound stops the siren and leaves the last variation
        // under MasterAudio not playing.
        Object.Destroy(player.gameObject);
        Object.Destroy(curved.gameObject);
        Host.Frame();
        Assert.False(siren.isPlaying);
        Transform variations = GameObject.Find("MasterAudio").transform;
        Assert.False(variations.GetChild(variations.childCount - 1).GetComponent<SoundGroupVariation>().IsPlaying);

        // A fade-out on destruction ends with the sound stopped.
        SoundPlayer fading = Spawn<SoundPlayer>("Fading", p => p.onDestroy_fadeOutTime = 0.2f);
        fading.PlaySound("Drone");
        AudioSource drone = GameObject.Find("MasterAudio/Drone").GetComponent<AudioSource>();
        Object.Destroy(fading.gameObject);
        Host.Run(0.3f);
        Assert.False(drone.isPlaying);

        // A sound that can't be played (no Master Audio in the scene) is no failure.
        Object.DestroyImmediate(engine.gameObject);
        Object.DestroyImmediate(GameObject.Find("MasterAudio"));
        Spawn<SoundWithCurvedVolumeAndPitch>("Mute", c => c.soundGroupName = "Siren");
        Spawn<SoundPlayer>("MutePlayer").PlaySound_withFade("Hum");
        Host.Frame();
        NoExceptions();
    }

    [Fact]
    public void MixerSnapshotAndReverbZoneFollowTheTarget()
    {
        // The assertions read back from the mixer which snapshot it was sent to and over what
        // time.
        AudioMixer mixer = new AudioMixer();
        Spawn<AudioMixerSnapshotTransition>("Transition", t => { t.onStart = true; t.audioMixer = mixer; t.destinationSnapshot = "Paused"; t.transitionDuration = 0.5f; });
        // No gravity, so the ship stays wherever the test puts it; its circle collider is what the
        // zone's trigger box detects.
        GameObject ship = Spawn<Rigidbody2D>("Aircraft", r => { r.gravityScale = 0f; r.gameObject.AddComponent<CircleCollider2D>(); }).gameObject;
        CustomShapeReverbZone zone = Spawn<CustomShapeReverbZone>("Zone", z =>
        {
            z.target = ship;
            z.gameObject.AddComponent<AudioReverbZone>();
            z.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        });
        // The zone sits at x = 5 while the ship starts at the origin, outside the box, so the
        // reverb starts disabled.
        zone.transform.position = new Vector3(5, 0, 0);
        Host.Frame();
        Assert.Equal("Paused", mixer.transitionedTo.name);
        Assert.Equal(0.5f, mixer.transitionTime);
        AudioReverbZone reverb = zone.GetComponent<AudioReverbZone>();
        Assert.False(reverb.enabled);
        // Each move is followed by one frame: inside the box at x = 5 the reverb turns on, and at
        // x = 10 it turns off again.
        ship.transform.position = new Vector3(5, 0, 0);
        Host.Frame();
        Assert.True(reverb.enabled);
        ship.transform.position = new Vector3(10, 0, 0);
        Host.Frame();
        Assert.False(reverb.enabled);
        NoExceptions();
    }
}
