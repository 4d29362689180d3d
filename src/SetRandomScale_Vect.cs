using UnityEngine;

/* This script scales the associated gameobject randomly on its local axes. */

public class SetRandomScale_Vect : MonoBehaviour
{
    /* Boundaries of the scale values. */
    public Vector3 minScale = new Vector3(1f, 1f, 1f);
    public Vector3 maxScale = new Vector3(10f, 10f, 10f);

    private void Start()
    {
        /* Scale the gameobject randomly. */
        SetRandomScale();
    }

    public void SetRandomScale()
    {
        /* Increase/decrease the local scale of the game object according to the random value. */
        Vector3 randomScale = new Vector3(Random.Range(minScale.x, maxScale.x), Random.Range(minScale.y, maxScale.y), Random.Range(minScale.z, maxScale.z));
        transform.localScale = randomScale;
    }
}
