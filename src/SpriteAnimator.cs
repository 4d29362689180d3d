/*
 * Plays named animations, each a list of sprite frames at a frame rate, on the SpriteRenderer of
 * this object. Play starts one from a given frame, looping or stopping on its last frame;
 * GetAnimationTime gives how long one play lasts. When enabled, it plays its first animation
 * once if playOnEnable is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteAnimator : MonoBehaviour
{
    [System.Serializable]
    public class SpriteAnimation
    {
        public string name;
        public float framesPerSecond = 12f;
        public List<Sprite> frames = new List<Sprite>();
    }

    public List<SpriteAnimation> animations = new List<SpriteAnimation>();
    public bool playOnEnable = true;

    SpriteRenderer spriteRenderer;
    SpriteAnimation currentAnimation;
    bool looping;
    int startFrame;
    float timer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        if (playOnEnable && animations.Count > 0)
        {
            Play(animations[0].name, false, 0);
        }
    }

    void Update()
    {
        if (currentAnimation != null)
        {
            timer += Time.deltaTime;
            ShowFrame();
        }
    }

    public void Play(string animationName, bool loop, int frame)
    {
        currentAnimation = animations.Find(a => a.name == animationName);
        looping = loop;
        startFrame = frame;
        timer = 0f;
        if (currentAnimation != null)
        {
            ShowFrame();
        }
    }

    /* One play's length in seconds; a looping play never ends. */
    public float GetAnimationTime(string animationName, bool loop)
    {
        SpriteAnimation requestedAnimation = animations.Find(a => a.name == animationName);
        if (requestedAnimation == null)
        {
            return 0f;
        }
        return loop ? Mathf.Infinity : requestedAnimation.frames.Count / requestedAnimation.framesPerSecond;
    }

    void ShowFrame()
    {
        SpriteAnimation playing = currentAnimation;
        if (playing.frames.Count == 0)
        {
            return;
        }
        int frame = startFrame + (int)(timer * playing.framesPerSecond);
        if (frame >= playing.frames.Count)
        {
            if (looping)
            {
                frame %= playing.frames.Count;
            }
            else
            {
                frame = playing.frames.Count - 1;
                currentAnimation = null;
            }
        }
        spriteRenderer.sprite = playing.frames[frame];
    }
}
