/*
 * Thin wrappers over PlayerPrefs for ints and strings; a key that was never set returns the given
 * default.
 */
using UnityEngine;

/// <summary>
/// 本地持久化数据
/// </summary>
public static class PersistentDataMgr
{
    public static int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }
}
