/*
 * Steps through a list of intro elements, advancing on a Fire or Exit press or when the story
 * video ends. A press blocks further input, shows the transition camera, fires the global and
 * per-element events, sets the vignette offset to 1, and after transitionTime runs both
 * SwitchToNext and DisableTransitionCamera. SwitchToNext hides the current element, shows the next
 * and blocks input again for that element's own delay; going past the last element raises the
 * final-element event and stops further switching.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using Colorful;

public class IntroSequencer : MonoBehaviour
{
    private bool allowInput;
    private int elements_activeIndex;

    public VideoPlayer storyIntro_videoPlayer;

	private bool isTransitioning;
	private bool reachedFinalElement;


    [SpaceAttribute(10)]
    public GameObject transitionCamera;
    public TVVignette fade_TVvignette;


    public List<IntroElement_withEvents> elements = new List<IntroElement_withEvents>();


    [SpaceAttribute(10)]
    public float transitionTime = 0.4f;


    [SpaceAttribute(10)]
    public UnityEngine.Events.UnityEvent onSwitchToNext_events;
    public UnityEngine.Events.UnityEvent onSwitchEvents_reachedFinalElement;


    void Start()
    {
        // The video ending advances the sequence directly, without the transition camera or the
        // vignette change.
        storyIntro_videoPlayer.loopPointReached += OnStoryIntro_Finished;


        // Input stays blocked until the first element's delay has passed; an empty list makes this
        // indexer throw.
        Invoke("AllowInput", elements[elements_activeIndex].inputAllowance_delay);
    }


    void Update()
    {
        if (allowInput)
        {
            if (!isTransitioning)
            {
				if (!reachedFinalElement)
				{
					if (InputBundle.GetKeyDown(KeyCodeBundles.Fire) || InputBundle.GetKeyDown(KeyCodeBundles.Exit))
					{
						// Set before scheduling, so presses during transitionTime are ignored
						// until DisableTransitionCamera clears it.
						IsTransitioning(true);

						transitionCamera.SetActive(true);
						onSwitchToNext_events.Invoke();
						elements[elements_activeIndex].onSwitchToNext_events.Invoke();
						fade_TVvignette.Offset = 1;
						Invoke("SwitchToNext", transitionTime);
						Invoke("DisableTransitionCamera", transitionTime);
					}
				}
            }
        }
    }


    void AllowInput()
    {
        allowInput = true;
    }



	public void IsTransitioning(bool requested_isTransitioning)
	{
		isTransitioning = requested_isTransitioning;
	}




    public void CancelSwitchingInvocation()
    {
        CancelInvoke("SwitchToNext");
    }

    public void SwitchToNext()
    {
        // Drops any pending scheduled switch, so a video-end call and a key-press call landing
        // close together advance only once.
        CancelSwitchingInvocation();

		if (!reachedFinalElement)
		{
			elements[elements_activeIndex].element_GO.SetActive(false);
			elements_activeIndex = elements_activeIndex + 1;

			// With three elements, leaving index 2 makes the index 3, past Count - 1 = 2, so the
			// final path runs and later calls do nothing.
			if (elements_activeIndex > elements.Count - 1)
			{
				reachedFinalElement = true;
				onSwitchEvents_reachedFinalElement.Invoke();
			}

			else
			{
				elements[elements_activeIndex].element_GO.SetActive(true);
				fade_TVvignette.Offset = 0;

				allowInput = false;
				Invoke("AllowInput", elements[elements_activeIndex].inputAllowance_delay);
			}
		}
    }



    void OnStoryIntro_Finished(VideoPlayer caller_videoPlayer)
    {
        SwitchToNext();
    }

	void DisableTransitionCamera()
	{
		transitionCamera.SetActive(false);
        IsTransitioning(false);
	}



    [System.Serializable]
    public class IntroElement_withEvents
    {
        public GameObject element_GO;
        public float inputAllowance_delay;
        public UnityEngine.Events.UnityEvent onSwitchToNext_events;
    }
}
