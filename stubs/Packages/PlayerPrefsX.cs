// Stand-in for the PlayerPrefsX helper: bools and bool/int arrays kept through PlayerPrefs (arrays as comma separated text).
using System;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
    }

    public static bool GetBool(string name)
    {
        return PlayerPrefs.GetInt(name) == 1;
    }

    public static void SetBoolArray(string key, bool[] boolArray)
    {
        SetIntArray(key, Array.ConvertAll(boolArray, b => b ? 1 : 0));
    }

    public static bool[] GetBoolArray(string key)
    {
        return Array.ConvertAll(GetIntArray(key), i => i == 1);
    }

    public static void SetIntArray(string key, int[] intArray)
    {
        // Arrays are stored as comma-separated text here, whereas PlayerPrefsX packs them into
        // encoded bytes.
        PlayerPrefs.SetString(key, string.Join(",", intArray));
    }

    public static int[] GetIntArray(string key)
    {
        string text = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(text))
        {
            return new int[0];
        }
        return Array.ConvertAll(text.Split(','), int.Parse);
    }
}
