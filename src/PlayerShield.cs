/*
 * The ship's shield, on the "Shields" object. While it is on, PlayerHealthSystem lets it take the
 * next hit instead of the ship, which turns it off. Its visual is its children, shown only while
 * it is on.
 */
using UnityEngine;

public class PlayerShield : MonoBehaviour
{
    public bool shieldActivated;

    void Start()
    {
        ShowVisual(shieldActivated);
    }

    public void EnableShield()
    {
        shieldActivated = true;
        ShowVisual(true);
    }

    public void DisableShield()
    {
        shieldActivated = false;
        ShowVisual(false);
    }

    void ShowVisual(bool show)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(show);
        }
    }
}
