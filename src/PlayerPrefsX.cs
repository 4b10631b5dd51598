/*
 * Reads a PlayerPrefs int, giving defaultValue when the key is unset.
 */
using UnityEngine;

public static class PlayerPrefsX
{
    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }
}
