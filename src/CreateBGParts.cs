/*
 * In edit mode, ticking create rebuilds a grid of background tiles under a fresh accumulator
 * child. All existing children are destroyed first. Tiles are then placed column by column, spaced
 * by the sprite's size in world units times each tile's scale. Each tile is tinted by the
 * channel-wise product of the x and y gradients. Pixel-perfect mode scales every tile by its depth
 * relative to the main camera.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode]
public class CreateBGParts : MonoBehaviour {

	public bool create;
	public GameObject BGPartPrefab;
	GameObject accumulator;
	GameObject[] accumulators;
	public int requestedPartsX;
	int lastRequestedPartsX = -1;
	public int requestedPartsY;
	int lastRequestedPartsY = -1;
     public bool maintainPixelPerfectScale = false;

	public Gradient xGradient;
	public Gradient yGradient;

	float pixelsPerUnit;
	void Update () {
		// Resetting create after one build makes the toggle act like a button.
		if (create) {
			Create ();
			create = false;
		}
	}

	void Create() {
		int transformChildCount = transform.childCount;
		// The count is read first and child 0 destroyed repeatedly, because childCount shrinks
		// with each DestroyImmediate.
		for (int i = 0; i < transformChildCount; i++) {
			DestroyImmediate (transform.GetChild (0).gameObject);
		}
		accumulator = new GameObject ((gameObject.name + " Accumulator"));
		accumulator.transform.parent = transform;
		accumulator.transform.localPosition = Vector3.zero;
		accumulator.transform.localEulerAngles = Vector3.zero;
		accumulator.transform.localScale = new Vector3 (1, 1, 1);
		pixelsPerUnit = BGPartPrefab.GetComponent<SpriteRenderer> ().sprite.pixelsPerUnit;
		// Pixel size divided by pixels per unit gives world size: a 256 px wide sprite at 100 ppu
		// is 2.56 units wide.
		Vector2 BGPartPixelDimensions = new Vector2 (BGPartPrefab.GetComponent<SpriteRenderer> ().sprite.rect.width / pixelsPerUnit, BGPartPrefab.GetComponent<SpriteRenderer> ().sprite.rect.height / pixelsPerUnit);	

		GameObject currentPart;
		// Tiles take the prefab's own z as an offset from this object's z.
		Vector3 currentIteratorPos = new Vector3 (transform.position.x, transform.position.y, (transform.position.z + BGPartPrefab.transform.position.z ));
		Vector3 currentIteratorScale = new Vector3 (1, 1,1);
		for (int x = 0; x < requestedPartsX; x++) {
			for (int y = 0; y < requestedPartsY; y++) {
				currentPart = Instantiate (BGPartPrefab);
				currentPart.transform.parent = accumulator.transform;
				currentPart.transform.position = currentIteratorPos;
				currentPart.transform.localEulerAngles = Vector3.zero;

                    if (maintainPixelPerfectScale)
                    {
                        PixelPerfectScale(currentPart);
                    }

				// The step to the next tile uses this tile's scale, so depth-scaled tiles still
				// sit edge to edge.
				currentIteratorScale = currentPart.transform.localScale;

				// Gradients are sampled at x / requestedPartsX, so with 4 columns they read 0,
				// 0.25, 0.5 and 0.75 and never reach 1.
				Color currentXGradientColor = xGradient.Evaluate ((float)x/(float)requestedPartsX);
				Color currentYGradientColor = yGradient.Evaluate ((float)y/(float)requestedPartsY);
				currentPart.GetComponent<SpriteRenderer> ().color = new Color (currentXGradientColor.r * currentYGradientColor.r, currentXGradientColor.g * currentYGradientColor.g, currentXGradientColor.b * currentYGradientColor.b, currentXGradientColor.a * currentYGradientColor.a);


				currentIteratorPos = new Vector3 (currentIteratorPos.x, currentIteratorPos.y + BGPartPixelDimensions.y * currentIteratorScale.y, currentIteratorPos.z);
			} 
			// After each column, x advances by one scaled tile width and y returns to this
			// object's y.
			currentIteratorPos = new Vector3 (currentIteratorPos.x + BGPartPixelDimensions.x * currentIteratorScale.x, transform.position.y, currentIteratorPos.z);
		}
		lastRequestedPartsX = requestedPartsX;
		lastRequestedPartsY = requestedPartsY;
	}

    /// <summary>
    /// Scale equals the tile's distance to the camera over the camera's distance to z = 0: with the
    /// camera at z -10 and a tile at z 5, the scale is 15 / 10 = 1.5.
    /// </summary>
    Vector3 PixelPerfectScale(GameObject GO)
    {
		Vector3 originalDistance = new Vector3(1f,1f,1f);
		float originalDistancefloat = -Camera.main.transform.position.z;
		float currentDistancefloat = (GO.transform.position.z - Camera.main.transform.position.z);
		GO.transform.localScale = (originalDistance / originalDistancefloat) * currentDistancefloat;
		return GO.transform.localScale;
    }
}
