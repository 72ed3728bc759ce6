/*
 * The reward chest popup: opens at once when m_auto (the shop's chests), else on Open (its button after
 * a race goal), grants a skin or a power token of m_type (of the next rarity up when none is left),
 * counts it and closes.
 */
using Bloop;
using UnityEngine;

public class RewardController : MonoBehaviour
{
    public Rarity m_type;
    public bool m_auto;

    private void Start()
    {
        if (m_auto)
        {
            Open();
        }
    }

    public void Open()
    {
        SkinSetting l_skin;
        TokenData l_token;
        Rarity l_rarity = m_type;
        do
        {
            RewardSystem.Draw(l_rarity, p_count => Random.Range(0, p_count), out l_skin, out l_token);
        }
        while (l_skin == null && l_token == null && l_rarity++ < Rarity.Legendary);
        if (l_skin != null)
        {
            Game.UnlockSkin(l_skin);
            NotificationSystem.Publish(new NewSkinEvent(SkinUnlockType.Reward, l_skin.m_id));
        }
        else
        {
            Game.UnlockToken(l_token);
        }

        Game.User.m_rewardCounter++;
        switch (m_type)
        {
            case Rarity.Common: Game.User.m_rewardCommonCounter++; break;
            case Rarity.Rare: Game.User.m_rewardRareCounter++; break;
            default: Game.User.m_rewardEpicCounter++; break;
        }
        NotificationSystem.Publish(new ClaimRewardEvent());

        if (!m_auto)
        {
            RaceSystem.RefreshRace();
        }
        Game.SaveUser();
        Popup.ClosePopup(transform, true);
    }
}
