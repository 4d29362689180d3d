/*
 * Keeps at most one gunner object of the list active, switching by list index or by object, with
 * optional debug keys where key i selects gunner i.
 */
using System.Collections.Generic;
using UnityEngine;

public class GunnerSwitcher : MonoBehaviour
{
    public GameObject activated_gunner;
    public int activated_gunner_index;
    public List<GameObject> gunners_GO = new List<GameObject>();
    [Space(10)]
    public bool debugSwitch = true;
    public List<KeyCode> correspondingSwitchingKeys = new List<KeyCode>();

    void Update()
    {
        if (debugSwitch)
        {
            for (int i = 0; i < correspondingSwitchingKeys.Count; i++)
            {
                if (Input.GetKeyDown(correspondingSwitchingKeys[i]))
                {
                    SwitchToGunner(i);
                    // Only the first pressed key in list order is handled each frame.
                    break;
                }
            }
        }
    }

    public void SwitchToGunner(int requested_index)
    {
        DeactivateAllGunners();
        // An index at or beyond the list size leaves every gunner deactivated and the active
        // fields unchanged.
        if (requested_index < gunners_GO.Count)
        {
            activated_gunner = gunners_GO[requested_index];
            activated_gunner_index = requested_index;
            activated_gunner.SetActive(true);
        }
    }

    public void SwitchToGunner(GameObject requestedGunner_GO)
    {
        DeactivateAllGunners();
        activated_gunner = requestedGunner_GO;
        // The index comes from the last character of the name, so "Gunner2" gives 2; a non-digit
        // character gives -1.
        activated_gunner_index = (int)char.GetNumericValue(requestedGunner_GO.name[requestedGunner_GO.name.Length - 1]);
        requestedGunner_GO.SetActive(true);
    }

    void DeactivateAllGunners()
    {
        for (int i = 0; i < gunners_GO.Count; i++)
        {
            gunners_GO[i].SetActive(false);
        }
    }
}
