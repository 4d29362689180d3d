/*
 * Groups inspector references for an entry description: the title text and its tween, three
 * press-prompt state objects, and the achievement text.
 */
using UnityEngine;

public class WorldLogEntryDescriptionReferencer : MonoBehaviour
{
	[HeaderAttribute("Title")]
	public TextMesh title_textMesh;
	public DG.Tweening.DOTweenAnimation title_tweenAnimation;

	[HeaderAttribute("Press Z To Load")]
	public GameObject pressZ_idle;
	public GameObject pressZ_press;
	public GameObject pressZ_release;

	[HeaderAttribute("Achievement")]
	public TextMesh achievement_textMesh;
}
