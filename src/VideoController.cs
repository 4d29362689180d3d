using UnityEngine;

/* This script is responsible from the video visualization factor of the scene, and 
 * it provides control over the video as well. */

using DG.Tweening;



public class VideoController : MonoBehaviour
{
    public UnityEngine.Video.VideoPlayer videoPlayer;
    
    [Header("Alpha Tween Settings")]
    
    public float alphaTween_delay;
    public float alphaTween_duration;
    public Ease alphaTween_easeType;

    /* Changes the alpha of the video through a tweening transition. */
    public void Alpha_FadeTo(float destinationAlpha)
    {
        DOTween.To(() => videoPlayer.targetCameraAlpha, x => videoPlayer.targetCameraAlpha = x, destinationAlpha, alphaTween_duration).SetDelay(alphaTween_delay).SetEase(alphaTween_easeType);
    }
}
