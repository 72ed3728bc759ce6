/*
 * Loads the UISettings asset from Resources on first access and caches it, retrying each time
 * while the load gives null.
 */
using UnityEngine;

public static class UISystem
{
    private static UISettings _settings;

    public static UISettings Settings
    {
        get
        {
            if (_settings == null)
            {
                _settings = Resources.Load<UISettings>("UISettings");
            }
            return _settings;
        }
    }
}
