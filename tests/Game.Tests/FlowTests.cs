/*
 * Drives a three-element intro (story video, title, menu) with the video's end event and simulated
 * Z and Escape presses. At each step it checks which element is active, the transition camera and
 * TV vignette during a switch, the video's camera alpha fade, and how often the switch and
 * final-element events fire.
 */
using System.Collections.Generic;
using Colorful;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

public class FlowTests : EngineTest
{
    [Fact]
    public void IntroMovesOnWithTheVideoEndFireAndExit()
    {
        List<GameObject> shown = new List<GameObject> { new GameObject("StoryVideo"), new GameObject("Title"), new GameObject("Menu") };
        // Only the story video starts active.
        shown[1].SetActive(false);
        shown[2].SetActive(false);
        VideoPlayer video = Spawn<VideoPlayer>("Video");
        VideoController controller = Spawn<VideoController>("VideoController", v => { v.videoPlayer = video; v.alphaTween_delay = 0.25f; v.alphaTween_duration = 0.5f; v.alphaTween_easeType = Ease.Linear; });
        int switches = 0, finals = 0;
        IntroSequencer intro = Spawn<IntroSequencer>("Intro", i =>
        {
            i.storyIntro_videoPlayer = video;
            i.transitionCamera = new GameObject("TransitionCamera");
            i.fade_TVvignette = i.transitionCamera.AddComponent<TVVignette>();
            foreach (GameObject element in shown)
                i.elements.Add(new IntroSequencer.IntroElement_withEvents { element_GO = element, inputAllowance_delay = 0.2f, onSwitchToNext_events = new UnityEngine.Events.UnityEvent() });
            i.onSwitchToNext_events.AddListener(() => switches++);
            i.onSwitchEvents_reachedFinalElement.AddListener(() => finals++);
        });
        // Turned off after Spawn has run Awake, so the later check shows that the second Z press
        // brings it on.
        intro.transitionCamera.SetActive(false);
        Host.Frame();
        controller.Alpha_FadeTo(0f);
        // Invokes the video's end event directly; the intro must then leave the story video for
        // the title.
        video.loopPointReached(video);
        Assert.True(shown[1].activeSelf && !shown[0].activeSelf);

        Host.Press(KeyCode.Z);
        Host.Frame();
        Assert.False(shown[2].activeSelf);
        // Released so the next Press is a fresh key-down rather than a held key.
        Host.Release(KeyCode.Z);
        Host.Run(0.3f);
        // Alpha_FadeTo(0) has a 0.25 s delay and a 0.5 s linear fade, so about 0.3 s in only about
        // a tenth of it is done; by the end of the switch the alpha is 0.
        Assert.InRange(video.targetCameraAlpha, 0.8f, 0.95f);
        Host.Press(KeyCode.Z);
        Host.Frame();
        Assert.True(intro.transitionCamera.activeSelf);
        Assert.Equal(1f, intro.fade_TVvignette.Offset);
        Host.Run(0.45f);
        Assert.True(shown[2].activeSelf && !shown[1].activeSelf);
        Assert.False(intro.transitionCamera.activeSelf);
        Assert.Equal(0f, intro.fade_TVvignette.Offset);
        Assert.Equal(0f, video.targetCameraAlpha);

        Host.Release(KeyCode.Z);
        Host.Run(0.3f);
        Host.Press(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.Equal(new[] { 2, 1 }, new[] { switches, finals });
        Assert.False(shown[2].activeSelf);
        NoExceptions();
    }
}
