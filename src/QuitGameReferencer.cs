/*
 * Sits on the quit overlay prefab and exposes its animated parts to QuitGame: background,
 * question, three visual states for each of the yes and no buttons, the black fade and two sounds.
 * QuitGame toggles the ON/OFF/PRESS objects and restarts tweens on these by the ids "Appear" and
 * "Disappear".
 */
using UnityEngine;
using DG.Tweening;

public class QuitGameReferencer : MonoBehaviour
{
    public DOTweenAnimation quitGame_background_DOTweenAnimation;
    public DOTweenAnimation quitGame_question_DOTweenAnimation;
    [Space(10)]
    public DOTweenAnimation quitGame_input_YES_OFF;
    public DOTweenAnimation quitGame_input_YES_ON;
    public DOTweenAnimation quitGame_input_YES_PRESS;
    [Space(10)]
    public DOTweenAnimation quitGame_input_NO_OFF;
    public DOTweenAnimation quitGame_input_NO_ON;
    public DOTweenAnimation quitGame_input_NO_PRESS;
    [Space(10)]
    public DOTweenAnimation quitGame_blackFade;
    [Space(10)]
    public DelayedEvent quitGame_disappearSound;
    public DelayedEvent quitGame_fadeToBlackSound;
}
