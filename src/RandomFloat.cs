/*
 * Serializable min and max pair whose randomValue draws a fresh Random.Range(min, max) on every
 * read.
 */
using UnityEngine;

[System.Serializable]
public class RandomFloat
{
    public float min;
    public float max;

    public float randomValue
    {
        get {
            return Random.Range(min, max);
        }
        private set {
            randomValue = value;
        }
    }
}
