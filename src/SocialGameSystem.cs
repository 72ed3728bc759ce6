/*
 * The platform's game service: league points reported to its leaderboard, the leaderboard shown when
 * the user is signed in, and the top players that LeaguePanel loads.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SocialGameSystem
{
    private static List<LeaderboardUser> _topPlayers = new List<LeaderboardUser>();

    public static List<LeaderboardUser> TopPlayers
    {
        get { return _topPlayers; }
    }

    public static void ReportScore(long p_score, string p_leaderboard)
    {
        Social.ReportScore(p_score, string.IsNullOrEmpty(p_leaderboard) ? Bloop.Game.Data.m_leaderboardAndroid : p_leaderboard, p_success => { });
    }

    public static void ShowLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Popup.Display(UISystem.Settings.m_popupNoSocialGameService, true);
        }
    }
}
