// Stand-in for the outside PlayerPrefsX helper, written for this project from the scripts' calls:
// string arrays kept in PlayerPrefs, one key each.
using UnityEngine;

public static class PlayerPrefsX
{
    const char Separator = '\u001f';

    public static bool SetStringArray(string key, string[] stringArray)
    {
        PlayerPrefs.SetString(key, string.Join(Separator.ToString(), stringArray));
        return true;
    }

    /// <summary>The array kept under the key; a missing key gives an empty array.</summary>
    public static string[] GetStringArray(string key)
    {
        string value = PlayerPrefs.GetString(key, "");
        return value.Length == 0 ? new string[0] : value.Split(Separator);
    }
}
