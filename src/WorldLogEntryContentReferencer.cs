/*
 * Groups inspector references for an entry's content view: intro overlay and title disappear
 * events, the title text and the image.
 */
using UnityEngine;

public class WorldLogEntryContentReferencer : MonoBehaviour
{
	[SpaceAttribute(10)]
	public DelayedEvent intro_overlays_disappearEvent;

	[SpaceAttribute(10)]
	public TextMesh title_textMesh;
	public DelayedEvent title_textMesh_disappearEvent;

	public SpriteRenderer image_SP;
}
