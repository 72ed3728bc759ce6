/*
 * Keeps the most recently awakened instance in a static field so any code can turn its blur
 * component on or off.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class BlurScreen : MonoBehaviour {
    private static BlurScreen Instance;

    public BlurOptimized m_blur;

    void Awake() {
        Instance = this;
    }

    public static void Activate(bool p_activate) {
        if (Instance != null) {
            Instance.m_blur.enabled = p_activate;
        }
    }
}
