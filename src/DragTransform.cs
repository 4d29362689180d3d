/*
 * Lets the object be dragged with the left mouse button. A click on it starts a coroutine that
 * moves it with the cursor every frame until the button is released.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/DragTransform")]

public class DragTransform : MonoBehaviour
{

    protected IEnumerator OnMouseDown()
    {

        Vector3 screenSpace = Camera.main.WorldToScreenPoint(transform.position); //World to screen space
        Vector3 offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z)); //Calculation for offset between cursor and objects position.
        while (Input.GetMouseButton(0))
        {
            // screenSpace.z is the object's original camera depth, so the drag keeps that distance
            // from the camera.
            Vector3 curScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z); //Move object in x-y plane
            Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenSpace) + offset; //Getting mouse position within world space + taking objects offset from cursor into consideration
            transform.position = curPosition; //Updating object's position.
            yield return 1;
        }

    }
}
