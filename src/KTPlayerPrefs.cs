using UnityEngine;

/// <summary>
/// The one door to PlayerPrefs; Controller saves and reads all progress through it.
/// </summary>
public static class KTPlayerPrefs
{
    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
}
