/*
 * One skin of GameData.m_skins: its powers, look and coin price by rarity.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinSetting
{
    /// <summary>
    /// Key checked by Game.HasSkin and stored as the user's selected skin.
    /// </summary>
    public int m_id;
    public string m_name;
    /// <summary>
    /// Decides Price and which chests can draw this skin.
    /// </summary>
    public Rarity m_rarity;
    public Sprite m_icon;
    public PowerType m_powerA;
    public PowerType m_powerB;
    public PowerType m_powerC;
    public bool m_disableEyes;
    public GameObject m_particle;
    public Gradient m_gradientUlti;

    /// <summary>
    /// Coin price by rarity: 300 common, 900 rare, 2500 legendary, with the default arm covering
    /// any other value.
    /// </summary>
    public int Price
    {
        get
        {
            switch (m_rarity)
            {
                case Rarity.Rare: return 900;
                case Rarity.Legendary: return 2500;
                default: return 300;
            }
        }
    }
}
