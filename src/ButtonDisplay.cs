/*
 * A button shown enabled or disabled (sprite from UISettings) and taking presses only when enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonDisplay : MonoBehaviour
{
    public Image m_image;
    public Button m_button;

    public void SetEnable(bool p_enable)
    {
        m_image.sprite = p_enable ? UISystem.Settings.m_button : UISystem.Settings.m_buttonDisabled;
        m_button.interactable = p_enable;
    }
}
