/*
 * Asset holding shared UI sprites, rarity colours and popup objects, creatable from the editor's
 * Create menu; the Header attributes only group fields in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UISettings", menuName = "ScriptableObjects/UISetting", order = 1)]
public class UISettings : ScriptableObject
{
    public Sprite m_button;
    public Sprite m_buttonLarge;
    public Sprite m_buttonDisabled;
    public Sprite m_buttonLargeDisabled;
    [Header("Rarity")]
    public Color m_colorUnknown;
    public Color m_colorCommon;
    public Color m_colorRare;
    public Color m_colorEpic;
    public Color m_colorPowerDisabled;
    /// <summary>
    /// Legendary rarity uses a gradient where the other rarities use a single colour.
    /// </summary>
    public Gradient m_gradientLegendary;
    [Header("Skins")]
    public Sprite m_frameOff;
    public Sprite m_frameOn;
    public Sprite m_playerIcon;
    [Header("Leagues")]
    public Sprite m_frameLeagueOff;
    public Sprite m_frameLeagueOn;
    public Sprite m_reward1;
    public Sprite m_reward2;
    public Sprite m_reward3;
    [Header("Power Icons")]
    public Sprite m_powerCounterDefensive;
    public Sprite m_powerCounterAggressive;
    public Sprite m_powerCounterUtility;
    public Sprite m_tokenStar;
    [Header("Play Buttons")]
    public Sprite m_play;
    public Sprite m_offline;
    public Sprite m_playButton;
    public Sprite m_playButtonOff;
    [Header("Popups")]
    public GameObject m_popupNoSocialGameService;
    public GameObject m_popupBundle;
    public GameObject m_popupOffline;
}
