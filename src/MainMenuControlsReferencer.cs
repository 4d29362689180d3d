/*
 * Holds the parts of one spawned control set so MainMenuControls can copy them after instantiating
 * the prefab, and passes the launch gradient tween on to QuitGame.
 */
using UnityEngine;
using DG.Tweening;

public class MainMenuControlsReferencer : MonoBehaviour
{

	public GameObject launchControl_idle;
	public GameObject launchControl_hover;
	public GameObject launchControl_press;

	public DOTweenAnimation launchControl_disappearTween;

	public GameObject logsControl_idle;
	public GameObject logsControl_hover;
	public GameObject logsControl_press;

	public DOTweenAnimation logsControl_disappearTween;

	public GameObject optionsControl_idle;
	public GameObject optionsControl_hover;
	public GameObject optionsControl_press;

	public DOTweenAnimation optionsControl_disappearTween;

	public DOTweenAnimation launchControl_gradientOverlay; // For Sending (to QuitGame) before making any invokes




	public void SetReferencesToQuitGame ()
	{
		// Finds the object by the exact name QuitGame; if none exists, this line throws
		// NullReferenceException.
		GameObject.Find("QuitGame").GetComponent<QuitGame>().quitGame_launchControl_gradientOverlay = launchControl_gradientOverlay;

	} // SetReferencesToQuitGame () End

}
