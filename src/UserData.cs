/*
 * Defines the serializable player save and the token records it holds, plus three empty event
 * types used as notifications. UserData starts with skin 1 and its three power tokens, derives the
 * selected skin and the current or previous league from GameData, and keeps league points and
 * currency clamped. Each league-point change is also pushed into a short buffer that
 * Game.Difficulty averages.
 */
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LeaguePointUpdateEvent { }

public class CurrencyUpdateEvent { }

public class BestScoreUpdateEvent { }

[Serializable]
public class TokenData
{
    public int m_skinId;
    public int m_indexPower;
    public int m_count;

    public TokenData(int p_skinId, int p_indexPower)
    {
        m_skinId = p_skinId;
        m_indexPower = p_indexPower;
        m_count = 0;
    }

    /// <summary>
    /// Counts required per power: skin 1's power 0 needs 1, any skin's power 1 needs 2, and power 2
    /// needs 4; every other case needs 0, so such a token is unlocked at count 0, e.g. skin 3 power
    /// 0.
    /// </summary>
    public static int Max(int p_skinId, int p_indexPower)
    {
        int _max = 0;

        if(p_skinId == 1 && p_indexPower == 0)
        {
            _max = 1;
        }
        else if (p_indexPower == 1)
        {
            _max = 2;
        }
        else if (p_indexPower == 2)
        {
            _max = 4;
        }

        return _max;
    }

    public bool Unlocked
    {
        get
        {
            return m_count >= Max(m_skinId, m_indexPower);
        }
    }
}

[Serializable]
public class UserData
{
    public bool m_localNotificationReminderAsked;
    /// <summary>
    /// Static, so it is neither saved nor per user; AddLeaguePoint trims the buffer below this
    /// before appending, holding the last 4 changes.
    /// </summary>
    public static float DifficultyBufferSize = 4;
    public List<int> m_difficultyBuffer;
    public List<int> m_animationSkinUnlocked;
    public int m_raceCount;
    public int m_consecutivePlay;
    public int m_lastSession;
    public int m_forcedAd;
    public int m_forcedAdGameCount;
    public int m_forcedAdCounter;
    public int m_adWatchCount;
    public int m_playTime;
    public int m_gameCounter;
    public int m_giftCounter;
    public int m_rewardCommonCounter;
    public int m_rewardRareCounter;
    public int m_rewardEpicCounter;
    public int m_rewardCounter;
    public int m_currency;
    public List<int> m_skins;
    public List<TokenData> m_tokens;
    public int m_skinSelected;
    public int m_nextGiftTimestamp;
    public int m_nextDailyTimestamp;
    public Race m_race;
    public int m_purchaseCount;
    public bool m_musicMute;
    public bool m_sfxMute;
    public bool m_vip;
    public int m_leaguePoint;
    public int m_leaguePointPrevious;

    public UserData()
    {
        m_difficultyBuffer = new List<int>();
        m_nextGiftTimestamp = 0;
        m_nextDailyTimestamp = 0;
        m_animationSkinUnlocked = new List<int>();
        // Skin 1 and its tokens for powers 0 to 2 are the starting state; a loaded save overwrites
        // these lists.
        m_skins = new List<int>() { 1 };
        m_tokens = new List<TokenData>() { new TokenData(1, 0), new TokenData(1, 1), new TokenData(1, 2) };
        m_race = null;
    }

    public Race RaceCurrent
    {
        get
        {
            return m_race;
        }
    }

    private static string _path;
    public static string Path
    {
        get
        {
            if (_path == null)
            {
                // Built once and cached, inside Unity's persistent data folder.
                _path = Application.persistentDataPath + "/user.dat";
            }
            return _path;
        }
    }

    public SkinSetting SkinSelected
    {
        get
        {
            SkinSetting _setting = null;
            // A zero or negative selection is reset to 1 and stays changed; an id missing from
            // GameData returns null.
            if (m_skinSelected <= 0) m_skinSelected = 1;
            for (int i = 0; i < Bloop.Game.Data.m_skins.Count; i++)
            {
                SkinSetting s = Bloop.Game.Data.m_skins[i];
                if (m_skinSelected > 0 && m_skinSelected == s.m_id)
                {
                    _setting = s;
                    break;
                }
            }
            return _setting;
        }
    }

    public League LeaguePrevious
    {
        get
        {
            // Falls back to the first league, so GameData must list at least one; otherwise the
            // last league in list order whose threshold the previous points meet wins.
            League _league = Bloop.Game.Data.m_leagues[0];
            for (int i = 0; i < Bloop.Game.Data.m_leagues.Count; i++)
            {
                League l = Bloop.Game.Data.m_leagues[i];
                if(m_leaguePointPrevious >= l.m_threshold)
                {
                    _league = l;
                }
            }
            return _league;
        }
    }

    public League LeagueCurrent
    {
        get
        {
            League _league = Bloop.Game.Data.m_leagues[0];
            for (int i = 0; i < Bloop.Game.Data.m_leagues.Count; i++)
            {
                League l = Bloop.Game.Data.m_leagues[i];
                if (m_leaguePoint >= l.m_threshold)
                {
                    _league = l;
                }
            }
            return _league;
        }
    }

    public void AddLeaguePoint(int p_leaguePoint)
    {
        League _previous = LeagueCurrent;
        m_leaguePoint = Mathf.Clamp(m_leaguePoint + p_leaguePoint, 0, 99999999);
        // Compared by reference: moving to a different league object sets
        // Game.m_animationLeagueUnlocked.
        if (_previous != LeagueCurrent) Bloop.Game.m_animationLeagueUnlocked = true;
        while (m_difficultyBuffer.Count >= DifficultyBufferSize)
        {
            m_difficultyBuffer.RemoveAt(0);
        }
        // Stores the change itself, which may be negative, not the running total; e.g. changes 5,
        // 8, -3, 10, 7 leave [8, -3, 10, 7].
        m_difficultyBuffer.Add(p_leaguePoint);
    }

    public void AddCurrency(int p_currency)
    {
        // Negative amounts spend currency but cannot take it below 0; the total caps at 99999999.
        m_currency = Mathf.Clamp(m_currency + p_currency, 0, 99999999);
    }
}
