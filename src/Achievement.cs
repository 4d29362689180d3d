using UnityEngine;
using UnityEngine.UI;

/* Place this script on gameobjects that is supposed to fire when its world log is unlocked. */
public class Achievement : MonoBehaviour
{
    public WorldLogEntry associated_worldLog;
    /* Index of this achievement. */
    int index;
    bool isUnlocked = false;

    [TextArea(3, 10)]
    public string condition_text;

    public void SetIndex(int requested_index)
    {
        index = requested_index;
    }

    public int GetIndex()
    {
        return index;
    }

    private void Start()
    {
        if (associated_worldLog != null)
        {
            associated_worldLog.associated_achievement = this;
            if (PlayerPrefs.GetInt("Achievement" + index + "_Unlocked", 0) == 1)
            {
                isUnlocked = true;
                associated_worldLog.locked = false;
            }
        }
    }

    /* Marks this achievement as unlocked. */
    public void Unlock()
    {
        PlayerPrefs.SetInt("Achievement" + index + "_Unlocked", 1);
        isUnlocked = true;
        associated_worldLog.locked = false;
    }

    public bool IsUnlocked()
    {
        return isUnlocked;
    }
}
