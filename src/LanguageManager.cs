/*
 * Localized strings, read from Resources/Localization (one key=value per line); an unknown key
 * stands for itself.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LanguageManager
{
    private static Dictionary<string, string> _strings = new Dictionary<string, string>();

    public static void Init()
    {
        foreach (string l_line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
        {
            int l_index = l_line.IndexOf('=');
            if (l_index > 0)
            {
                _strings[l_line.Substring(0, l_index)] = l_line.Substring(l_index + 1).TrimEnd('\r');
            }
        }
    }

    public static string GetStringForKey(string p_key)
    {
        return _strings.TryGetValue(p_key, out string l_text) ? l_text : p_key;
    }
}
