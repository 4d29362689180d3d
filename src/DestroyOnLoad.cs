/*
 * Destroys its own GameObject immediately in Awake, so it never reaches Start.
 */
using UnityEngine;

public class DestroyOnLoad : MonoBehaviour {

    private void Awake () {
        DestroyImmediate(gameObject);
    }
}
