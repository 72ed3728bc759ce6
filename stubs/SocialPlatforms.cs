/*
 * Stand-in for Unity's social platform API (UnityEngine.Social, UnityEngine.SocialPlatforms), not a
 * real game service. The local user is not signed in; reported scores are kept in memory (the best of
 * each user per leaderboard) and a leaderboard loads them ranked by value, within its range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly UserProfile _localUser = new UserProfile("0", "Player");

        public static ILocalUser localUser
        {
            get { return _localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Dictionary<string, long> l_scores;
            if (!Leaderboard.Boards.TryGetValue(board, out l_scores))
            {
                Leaderboard.Boards[board] = l_scores = new Dictionary<string, long>();
            }
            long l_best;
            l_scores[_localUser.id] = l_scores.TryGetValue(_localUser.id, out l_best) ? Math.Max(l_best, score) : score;
            callback(true);
        }

        public static void ShowLeaderboardUI()
        {
        }

        public static ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard();
        }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            // Every user other than the local one gets their id as their userName, whereas Unity
            // answers the names the platform holds.
            callback(Array.ConvertAll(userIDs, i => (IUserProfile)new UserProfile(i, i == _localUser.id ? _localUser.userName : i)));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }

    public struct Range
    {
        public int from;
        public int count;

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
            count = valueCount;
        }
    }

    public interface IUserProfile
    {
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        TimeScope timeScope { get; set; }
        Range range { get; set; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    internal class UserProfile : ILocalUser
    {
        public string id { get; }
        public string userName { get; }
        public bool authenticated
        {
            get { return false; }
        }

        public UserProfile(string id, string userName)
        {
            this.id = id;
            this.userName = userName;
        }
    }

    internal class Score : IScore
    {
        public string userID { get; }
        public long value { get; }
        public int rank { get; }

        public Score(string userID, long value, int rank)
        {
            this.userID = userID;
            this.value = value;
            this.rank = rank;
        }
    }

    internal class Leaderboard : ILeaderboard
    {
        // Best score of each user, per leaderboard id.
        internal static readonly Dictionary<string, Dictionary<string, long>> Boards = new Dictionary<string, Dictionary<string, long>>();

        public string id { get; set; }
        public TimeScope timeScope { get; set; }
        public Range range { get; set; }
        public IScore[] scores { get; private set; } = new IScore[0];

        public void LoadScores(Action<bool> callback)
        {
            Dictionary<string, long> l_scores;
            Boards.TryGetValue(id, out l_scores);
            // timeScope is never read, so every kept score counts whatever the scope, whereas
            // Unity's platforms can limit scores to today or to this week.
            scores = (l_scores ?? new Dictionary<string, long>()).OrderByDescending(s => s.Value)
                .Select((s, i) => (IScore)new Score(s.Key, s.Value, i + 1))
                .Skip(range.from - 1).Take(range.count).ToArray();
            callback(true);
        }
    }
}
