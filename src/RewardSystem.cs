/*
 * What is left to win: the skins the user lacks that his league has unlocked, and the locked power
 * tokens of his skins. Chests draw among those of one rarity, the daily offer among all of them.
 */
using System;
using System.Collections.Generic;
using Bloop;

public static class RewardSystem
{
    public static bool RewardAvailable(Rarity p_rarity)
    {
        SkinSetting l_skin;
        TokenData l_token;
        Draw(p_rarity, p_count => 0, out l_skin, out l_token);
        return l_skin != null || l_token != null;
    }

    public static void RandomDaily(out SkinSetting p_skin, out TokenData p_token)
    {
        Draw(null, new Random(DailyOfferSystem.TimestampQuarter).Next, out p_skin, out p_token);
    }

    // Picks entry p_random(count) of what is left to win of p_rarity (of every rarity when null); both null when nothing is left.
    public static void Draw(Rarity? p_rarity, Func<int, int> p_random, out SkinSetting p_skin, out TokenData p_token)
    {
        List<SkinSetting> l_skins = new List<SkinSetting>();
        List<TokenData> l_tokens = new List<TokenData>();
        foreach (SkinSetting l_setting in Game.Data.m_skins)
        {
            if (p_rarity == null || l_setting.m_rarity == p_rarity)
            {
                if (!Game.HasSkin(l_setting.m_id))
                {
                    if (Game.AvailableSkin(l_setting.m_id) == 0)
                    {
                        l_skins.Add(l_setting);
                    }
                }
                else
                {
                    l_tokens.AddRange(Game.User.m_tokens.FindAll(t => t.m_skinId == l_setting.m_id && !t.Unlocked));
                }
            }
        }

        p_skin = null;
        p_token = null;
        if (l_skins.Count + l_tokens.Count > 0)
        {
            int l_index = p_random(l_skins.Count + l_tokens.Count);
            if (l_index < l_skins.Count)
            {
                p_skin = l_skins[l_index];
            }
            else
            {
                p_token = l_tokens[l_index - l_skins.Count];
            }
        }
    }
}
