/*
 * The effect left where a blob died, showing its skin; ReleaseAfterDelay on the prefab returns it
 * to the pool.
 */
using UnityEngine;

public class DeathFx : MonoBehaviour
{
    public SpriteRenderer m_renderer;

    public void SetSkin(SkinSetting p_setting)
    {
        m_renderer.sprite = p_setting.m_icon;
    }
}
