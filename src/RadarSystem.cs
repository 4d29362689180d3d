/*
 * On the "RadarSystem" object. AddArrow gives a target an arrow (a copy of arrow_prefab under this
 * object) that, while the target is off screen, sits on the screen's edge, pulled in by edgeMargin,
 * where the line from the screen's centre to the target crosses it, and points at the target. The
 * arrow hides while the target is on screen and goes when the target is destroyed. The screen is
 * the game's native one, in world units, around the main camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class RadarSystem : MonoBehaviour
{
    public GameObject arrow_prefab;
    public float edgeMargin = 0.5f;

    List<GameObject> targets = new List<GameObject>();
    List<GameObject> arrows = new List<GameObject>();

    public void AddArrow(GameObject target)
    {
        targets.Add(target);
        arrows.Add(Instantiate(arrow_prefab, transform));
    }

    void LateUpdate()
    {
        Vector2 center = Camera.main.transform.position;
        Vector2 halfScreen = HelperFunctions.GetNativeScreenSize(true) / 2f;

        for (int i = targets.Count - 1; i >= 0; i--)
        {
            if (!targets[i])
            {
                Destroy(arrows[i]);
                targets.RemoveAt(i);
                arrows.RemoveAt(i);
                continue;
            }

            Vector2 direction = (Vector2)targets[i].transform.position - center;
            bool offScreen = Mathf.Abs(direction.x) > halfScreen.x || Mathf.Abs(direction.y) > halfScreen.y;
            arrows[i].SetActive(offScreen);

            if (offScreen)
            {
                // The larger of the two ratios says which edge the line crosses first.
                Vector2 halfInside = halfScreen - new Vector2(edgeMargin, edgeMargin);
                float scale = Mathf.Max(Mathf.Abs(direction.x) / halfInside.x, Mathf.Abs(direction.y) / halfInside.y);
                arrows[i].transform.position = new Vector3(center.x + direction.x / scale, center.y + direction.y / scale, arrows[i].transform.position.z);
                arrows[i].transform.eulerAngles = new Vector3(0f, 0f, HelperFunctions.GetAngle(direction));
            }
        }
    }
}
