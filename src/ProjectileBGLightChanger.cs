/*
 * Switches a projectile between a white and a black background light object; each change activates
 * one, deactivates the other and updates isWhite. Plain change calls take effect only when the
 * focus-mode user option is off or discardOption is true. Start forces white when the option is
 * on, and the inspector buttons always force the change.
 */
using UnityEngine;

public class ProjectileBGLightChanger : MonoBehaviour
{
    public GameObject BGLight_white;
    public GameObject BGLight_black;

    OptionsUserPreferences optionsUserPreferences;

    [Space(10)]
    [InspectorButton("ChangeToWhite", ButtonWidth = 160)]
    public bool changeToWhite;

    [Space(10)]
    [InspectorButton("ChangeToBlack", ButtonWidth = 160)]
    public bool changeToBlack;

    public bool isWhite = true; // true means white; false means black

    bool focusMode_optionEnabled = true;

    public void ChangeToWhite()
    {
        ChangeLight_toWhite(true);
    }

    public void ChangeToBlack()
    {
        ChangeLight_toBlack(true);
    }

    void Awake()
    {
        GameObject Options_GO = GameObject.Find("Options");
        if (Options_GO)
        {
            optionsUserPreferences = Options_GO.GetComponent<OptionsUserPreferences>();

            if (optionsUserPreferences)
            {
                // If the Options object exists but lacks the component, the default true is kept.
                focusMode_optionEnabled = optionsUserPreferences.focusMode;
            }
        }
        else
        {
            focusMode_optionEnabled = true;
        }
    }

    void Start()
    {
        // Start to white always
        if (focusMode_optionEnabled)
        {
            ChangeLight_toWhite(true);
        }
    }

    public void ChangeLight_toBlack(bool discardOption = false)
    {
        if (!focusMode_optionEnabled || discardOption)
        {
            BGLight_white.SetActive(false);
            BGLight_black.SetActive(true);
            isWhite = false;
        }
    }

    public void ChangeLight_toWhite(bool discardOption = false)
    {
        if (!focusMode_optionEnabled || discardOption)
        {
            BGLight_white.SetActive(true);
            BGLight_black.SetActive(false);
            isWhite = true;
        }
    }
}
