/*
 * Shows a skin and its pose through a SkinDisplay.
 */
using UnityEngine;

public class SkinSettingDisplay : MonoBehaviour
{
    public SkinDisplay m_skinDisplay;

    public void SetSetting(SkinSetting p_setting)
    {
        m_skinDisplay.SetSkin(p_setting);
    }

    public void SetState(SkinState p_state)
    {
        m_skinDisplay.SetState(p_state);
    }
}
