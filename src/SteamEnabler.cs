/*
 * Toggles the Steam manager object from inspector buttons; steam_enabled reports that object's own
 * active flag, so an inactive parent still reads as enabled.
 */
using UnityEngine;

public class SteamEnabler : MonoBehaviour
{
    public GameObject steamManager_GO;

    [Space(10)]

    [InspectorButton("EnableSteam", ButtonWidth = 140)]
    public bool enableSteam;
    [InspectorButton("DisableSteam", ButtonWidth = 140)]
    public bool disableSteam;

    public bool steam_enabled
    {
        get
        {
            return steamManager_GO.activeSelf;
        }
    }

    public void EnableSteam()
    {
        steamManager_GO.SetActive(true);
    }
    public void DisableSteam()
    {
        steamManager_GO.SetActive(false);
    }
}
