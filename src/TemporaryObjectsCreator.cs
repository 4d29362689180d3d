/*
 * Spawns copies of a prefab as short-lived effect objects and returns each copy after placing,
 * rotating, optionally scaling, sorting and layering it, and possibly scheduling its destruction.
 * The four Create overloads run the same steps and differ only in whether a scale multiplier and a
 * parent are given. Every copy is appended to temporaryObjects and then read back as the last
 * entry. Copies destroyed since the last call are first removed from the list, so it holds only
 * the live ones. Without an explicit parent, copies go under temporaryObjectsAccumulator,
 * which must then be assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class TemporaryObjectsCreator : MonoBehaviour {

    public GameObject temporaryObjectsAccumulator;

    List<GameObject> temporaryObjects = new List<GameObject>();

    /// <summary>
    /// CustomTime destroys a copy after the given time; EternalTime never schedules destruction, so
    /// the copy lives until something else removes it.
    /// </summary>
    public enum DestructionMethod {CustomTime, EternalTime};


    // -------------------------------------------------- // BASIC

    public GameObject Create(GameObject prefab, Vector2 localPosition, float angle, DestructionMethod requestedDestructionMethod, float time = 0f, int sortingOrder = -1, int layer = -1) {

        // INSTANTIATE

        temporaryObjects.RemoveAll (temporaryObject => temporaryObject == null);
        temporaryObjects.Add (Instantiate (prefab));


        // SET PARENT

        temporaryObjects[temporaryObjects.Count-1].transform.parent = temporaryObjectsAccumulator.transform;


        // SET POSITION

        temporaryObjects[temporaryObjects.Count-1].transform.localPosition = localPosition;
        // Parenting happened first, so localPosition is relative to the accumulator: (2,3) under
        // an accumulator at (10,0) lands at world (12,3). Only the local z rotation becomes angle,
        // in degrees; x and y are carried over from the copy's current world rotation.
        temporaryObjects[temporaryObjects.Count-1].transform.localEulerAngles = new Vector3 (temporaryObjects [temporaryObjects.Count - 1].transform.eulerAngles.x, temporaryObjects [temporaryObjects.Count - 1].transform.eulerAngles.y, angle);


        // SET SORTING LAYER

        SpriteRenderer tempSP = temporaryObjects [temporaryObjects.Count - 1].GetComponent<SpriteRenderer> ();

        // The -1 defaults mean keep the prefab's values, so sorting order -1 and layer -1 cannot
        // be requested; the sorting order is also skipped when the copy has no SpriteRenderer.
        if (tempSP && sortingOrder != -1) {

            tempSP.sortingOrder = sortingOrder;

        }


        // SET LAYER

        if (layer != -1) {

            temporaryObjects [temporaryObjects.Count - 1].layer = layer;

        }


        // SET DESTRUCTION TIMER

        if (time > 0f) {

            // Destruction is scheduled only when time is above zero and CustomTime is chosen; time
            // 2 destroys the copy two seconds after creation.
            if (requestedDestructionMethod == DestructionMethod.CustomTime) {

                Destroy (temporaryObjects[temporaryObjects.Count-1], time);

            }

        }

        // Returns the same instance that was just appended to the list.
        return temporaryObjects [temporaryObjects.Count - 1];

    }


    // -------------------------------------------------- // WITH SCALE

    public GameObject Create(GameObject prefab, Vector2 localPosition, float angle, Vector3 requestedLocalScale, DestructionMethod requestedDestructionMethod, float time = 0f, int sortingOrder = -1, int layer = -1) {

        // INSTANTIATE

        temporaryObjects.RemoveAll (temporaryObject => temporaryObject == null);
        temporaryObjects.Add (Instantiate (prefab));


        // SET PARENT

        temporaryObjects[temporaryObjects.Count-1].transform.parent = temporaryObjectsAccumulator.transform;


        // SET POSITION

        temporaryObjects[temporaryObjects.Count-1].transform.localPosition = localPosition;
        temporaryObjects[temporaryObjects.Count-1].transform.localEulerAngles = new Vector3 (temporaryObjects [temporaryObjects.Count - 1].transform.eulerAngles.x, temporaryObjects [temporaryObjects.Count - 1].transform.eulerAngles.y, angle);


        // SET SCALE

        Vector3 currentScale = temporaryObjects[temporaryObjects.Count-1].transform.localScale;

        // Multiplies the prefab's own scale component by component: prefab scale (2,2,1) with
        // requestedLocalScale (0.5,1,1) gives (1,2,1).
        temporaryObjects [temporaryObjects.Count - 1].transform.localScale = new Vector3 (currentScale.x * requestedLocalScale.x, currentScale.y * requestedLocalScale.y, currentScale.z * requestedLocalScale.z);


        // SET SORTING LAYER

        SpriteRenderer tempSP = temporaryObjects [temporaryObjects.Count - 1].GetComponent<SpriteRenderer> ();

        if (tempSP && sortingOrder != -1) {

            tempSP.sortingOrder = sortingOrder;

        }


        // SET LAYER

        if (layer != -1) {

            temporaryObjects [temporaryObjects.Count - 1].layer = layer;

        }


        // SET DESTRUCTION TIMER

        if (time > 0f) {

            if (requestedDestructionMethod == DestructionMethod.CustomTime) {

                Destroy (temporaryObjects[temporaryObjects.Count-1], time);

            }

        }

        return temporaryObjects [temporaryObjects.Count - 1];

    }


    // -------------------------------------------------- // WITH PARENT

    public GameObject Create(GameObject prefab, Vector2 localPosition, float angle, Transform requestedParent, DestructionMethod requestedDestructionMethod, float time = 0f, int sortingOrder = -1, int layer = -1) {

        // INSTANTIATE

        temporaryObjects.RemoveAll (temporaryObject => temporaryObject == null);
        temporaryObjects.Add (Instantiate (prefab));


        // SET POSITION

        temporaryObjects[temporaryObjects.Count-1].transform.localPosition = localPosition;
        // Unlike the first two overloads, position and rotation are set while the copy has no
        // parent, so they act as world values. The later parenting through transform.parent keeps
        // the world pose, so localPosition (2,3) stays at world (2,3) whatever the parent's
        // position.
        temporaryObjects[temporaryObjects.Count-1].transform.localEulerAngles = new Vector3 (temporaryObjects [temporaryObjects.Count - 1].transform.eulerAngles.x, temporaryObjects [temporaryObjects.Count - 1].transform.eulerAngles.y, angle);


        // SET SORTING LAYER

        SpriteRenderer tempSP = temporaryObjects [temporaryObjects.Count - 1].GetComponent<SpriteRenderer> ();

        if (tempSP && sortingOrder != -1) {

            tempSP.sortingOrder = sortingOrder;

        }


        // SET LAYER

        if (layer != -1) {

            temporaryObjects [temporaryObjects.Count - 1].layer = layer;

        }


        // SET DESTRUCTION TIMER

        if (time > 0f) {

            if (requestedDestructionMethod == DestructionMethod.CustomTime) {

                Destroy (temporaryObjects[temporaryObjects.Count-1], time);

            }

        }


        // SET PARENT

        if (requestedParent) {
            
            // A null or destroyed requestedParent falls back to the accumulator; either way the
            // copy keeps the world position, rotation and scale it was given above.
            temporaryObjects[temporaryObjects.Count-1].transform.parent = requestedParent;

        }

        else {

            temporaryObjects[temporaryObjects.Count-1].transform.parent = temporaryObjectsAccumulator.transform;

        }

        return temporaryObjects [temporaryObjects.Count - 1];

    }


    // -------------------------------------------------- // WITH SCALE AND PARENT

    public GameObject Create(GameObject prefab, Vector2 localPosition, float angle, Vector3 requestedLocalScale, Transform requestedParent, DestructionMethod requestedDestructionMethod, float time = 0f, int sortingOrder = -1, int layer = -1) {

        // INSTANTIATE

        temporaryObjects.RemoveAll (temporaryObject => temporaryObject == null);
        temporaryObjects.Add (Instantiate (prefab));


        // SET POSITION

        temporaryObjects[temporaryObjects.Count-1].transform.localPosition = localPosition;
        // Same order as the parent overload: position, rotation and scale are applied before
        // parenting, so they hold in world terms and reparenting adjusts the local values to keep
        // them.
        temporaryObjects[temporaryObjects.Count-1].transform.localEulerAngles = new Vector3 (temporaryObjects [temporaryObjects.Count - 1].transform.eulerAngles.x, temporaryObjects [temporaryObjects.Count - 1].transform.eulerAngles.y, angle);
    

        // SET SCALE

        Vector3 currentScale = temporaryObjects[temporaryObjects.Count-1].transform.localScale;

        temporaryObjects [temporaryObjects.Count - 1].transform.localScale = new Vector3 (currentScale.x * requestedLocalScale.x, currentScale.y * requestedLocalScale.y, currentScale.z * requestedLocalScale.z);


        // SET SORTING LAYER

        SpriteRenderer tempSP = temporaryObjects [temporaryObjects.Count - 1].GetComponent<SpriteRenderer> ();

        if (tempSP && sortingOrder != -1) {

            tempSP.sortingOrder = sortingOrder;

        }


        // SET LAYER

        if (layer != -1) {

            temporaryObjects [temporaryObjects.Count - 1].layer = layer;

        }


        // SET DESTRUCTION TIMER

        if (time > 0f) {

            if (requestedDestructionMethod == DestructionMethod.CustomTime) {

                Destroy (temporaryObjects[temporaryObjects.Count-1], time);

            }

        }


        // SET PARENT

        if (requestedParent) {

            temporaryObjects[temporaryObjects.Count-1].transform.parent = requestedParent;

        }

        else {

            temporaryObjects[temporaryObjects.Count-1].transform.parent = temporaryObjectsAccumulator.transform;

        }

        return temporaryObjects [temporaryObjects.Count - 1];

    }

}
