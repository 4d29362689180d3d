/*
 * Gives each log entry a 1-based index at Start and reports whether a log number maps to an
 * unlocked entry; numbers below 1 or above the count return false, and number 1 reads entries[0].
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldLogEntriesManager : MonoBehaviour
{
    public List<WorldLogEntry> entries = new List<WorldLogEntry>();

    void Start()
    {
        for (int i = 0; i < entries.Count; i++)
        {
            entries[i].SetIndex(i + 1);
        }
    }

    public bool Contains_LogNumber(int requested_logNumber)
    {
        if (requested_logNumber - 1 < 0 || requested_logNumber > entries.Count)
        {
            return false;
        }
        else
        {
            return !entries[requested_logNumber - 1].locked;
        }
    }
}
