using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class MenuTests : EngineTest
{
    static void Tap(KeyCode key)
    {
        Host.Press(key);
        Host.Frame();
        Host.Release(key);
        Host.Frame();
    }

    static CameraEffectsTriggerer MainCamera()
    {
        Camera camera = Spawn<Camera>("Main Camera", c => c.tag = "MainCamera");
        CameraEffectsTriggerer effects = camera.gameObject.AddComponent<CameraEffectsTriggerer>();
        effects.glitchComponent = camera.gameObject.AddComponent<Colorful.Glitch>();
        effects.negativeComponent = camera.gameObject.AddComponent<Colorful.Negative>();
        effects.grayscaleComponent = camera.gameObject.AddComponent<Colorful.Grayscale>();
        return effects;
    }

    // The user's preferences, their editable copy and the graphics manager with its cameras.
    static OptionsUserPreferences Options()
    {
        Audio().gameObject.AddComponent<MasterAudioExtensions_Runtime>();
        CamerasShaker();
        MainCamera();
        GameObject cameras = new GameObject("Cameras");
        new GameObject("GameCamera").AddComponent<Camera>().transform.SetParent(cameras.transform);
        GraphicsManager graphics = Spawn<GraphicsManager>("GraphicsManager", g => g.adjustCamerasFromOptions_overlay = new GameObject("Overlay"));
        Spawn<OptionsUserPreferences>("Options_UserPreferences_Copy", o => o.isCopy = true);
        return Spawn<OptionsUserPreferences>("Options", o => o.graphicsManager = graphics);
    }

    [Fact]
    public void M2_OptionsAreChangedOnTheCopyAppliedAndReverted()
    {
        OptionsUserPreferences options = Options();
        OptionsScreen screen = Spawn<OptionsScreen>("OptionsScreen", o => { Fill(o); o.sfxVolume_soundGroupName = "Tick"; o.sfxVolume_soundGroupName_excess = "Bump"; });
        Host.Frame();
        screen.AllowToSelectHeader();
        screen.AllowSwiping(true);
        Assert.True(screen.PlayerIsAllowedToSwipe());
        Host.Frame();
        Assert.Equal(new[] { "OFF", "3", "ON" }, new[] { screen.fullscreen_inputText.text, screen.screenSize_inputText.text, screen.focusMode_inputText.text });

        // Fullscreen on; the screen multiplier round the allowed ones, 3 to 4 to 1 and back to 4.
        Tap(KeyCode.DownArrow);
        Assert.True(screen.fullscreen_header_ON.activeSelf);
        Tap(KeyCode.RightArrow);
        Assert.Equal("ON", screen.fullscreen_inputText.text);
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.RightArrow);
        Tap(KeyCode.RightArrow);
        Assert.Equal("1", screen.screenSize_inputText.text);
        Tap(KeyCode.LeftArrow);
        Assert.Equal("4", screen.screenSize_inputText.text);
        // SFX up past 1 is held at 1 with a bump; down once; BGM down to 0 and no further.
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.RightArrow);
        Assert.Equal(new[] { 1, 1 }, new[] { PlayCount("Bump"), PlayCount("Tick") });
        Tap(KeyCode.LeftArrow);
        Assert.Equal(0.4f, screen.sfxVolume_gaugeCursor.transform.localPosition.x, 4);
        Tap(KeyCode.DownArrow);
        for (int i = 0; i < 11; i++) Tap(KeyCode.LeftArrow);
        Assert.Equal(-0.5f, screen.bgmVolume_gaugeCursor.transform.localPosition.x, 4);
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.LeftArrow);
        Assert.Equal("OFF", screen.focusMode_inputText.text);
        Assert.True(options.focusMode);

        // Apply: saved, cameras sized, volumes on the buses.
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.DownArrow);
        Assert.True(screen.applyButton_ON.activeSelf);
        Tap(KeyCode.Z);
        Host.Run(0.1f);
        Assert.Equal(0.9f, PlayerPrefs.GetFloat("Options_SFXVolume"), 4);
        Assert.Equal(new[] { 0, 4, 1, 1 }, new[] { PlayerPrefs.GetInt("Options_FocusMode"), PlayerPrefs.GetInt("Options_ScreenResolutionMultiplier"), PlayerPrefs.GetInt("Options_IsFullscreen"), PlayerPrefs.GetInt("Options_PlayerSubmittedTheirOwnPreferences") });
        Assert.Equal(new[] { 0.9f, 0f }, new[] { MasterAudio.BusVolumes["SFX"], MasterAudio.BusVolumes["BGM"] }, new FloatEquality());
        Assert.Equal(new Rect(0, 0, 600, 800).width, GameObject.Find("GameCamera").GetComponent<Camera>().pixelRect.width);
        Assert.False(options.focusMode);

        // Defaults bring the preferences and the copy back.
        Tap(KeyCode.UpArrow);
        Tap(KeyCode.Z);
        Host.Frame();
        Assert.True(options.focusMode);
        Assert.Equal(new[] { "OFF", "3", "ON" }, new[] { screen.fullscreen_inputText.text, screen.screenSize_inputText.text, screen.focusMode_inputText.text });
        Assert.Equal(0.5f, screen.sfxVolume_gaugeCursor.transform.localPosition.x, 4);
        NoExceptions();
    }

    class FloatEquality : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return Mathf.Abs(a - b) < 1e-4f; }
        public int GetHashCode(float f) { return 0; }
    }
}
