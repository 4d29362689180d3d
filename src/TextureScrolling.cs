using UnityEngine;

public class TextureScrolling : MonoBehaviour
{
    public GameObject quad;

    public AnimationCurve movementFactorAtHeight;

    public float scrollFactor = 0.01005f;

    public GameObject referenceGO;
    public GameObject trackedHeightGO;

    private Material quadMaterial;

    private Vector2 simulatedPosition;

    private Vector2 lastReferencePosition;
    

    private void Start()
    {
        quadMaterial = this.quad.GetComponent<Renderer>().material;
        if (referenceGO) lastReferencePosition = referenceGO.transform.position;
    }

    private void LateUpdate()
    {
        if(referenceGO && trackedHeightGO)
        {
            Vector2 referencePositionChange = new Vector2(referenceGO.transform.position.x, referenceGO.transform.position.y) - lastReferencePosition;
            /* Amount of the position change effect on the texture simulation. */
            float affectFactor = movementFactorAtHeight.Evaluate(trackedHeightGO.transform.position.z);

            /* Calculate the new simulated position by taking into account the position change of our reference object
             * and the amount of its effect on the atmosphere simulation at the certain height. */
            simulatedPosition += referencePositionChange * affectFactor;

            /* Store the current position for later reference. */
            lastReferencePosition = referenceGO.transform.position;

            quadMaterial.mainTextureOffset = new Vector2((scrollFactor * simulatedPosition.x) % 1, (scrollFactor * simulatedPosition.y) % 1);
        }
    }
}
