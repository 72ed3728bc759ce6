/*
 * The race and what follows it (tutorial, game-over screen, ads, leaderboard) through the
 * example's scenes, and the race's progress rules (RaceSystem).
 */
using System.Collections.Generic;
using System.Linq;
using Bloop;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class RaceTests
{
    /// <summary>
    /// Collects every published event whose type has an overload here, in arrival order, so tests
    /// can check both how many of each type arrived and which came first.
    /// </summary>
    private class Log
    {
        /// <summary>
        /// One list for all types, so positions of different event types can be compared with
        /// IndexOf and FindIndex.
        /// </summary>
        public readonly List<object> m_events = new List<object>();
        public List<T> Of<T>() => m_events.OfType<T>().ToList();
        public void HandleEvent(StartGameEvent p_event) => m_events.Add(p_event);
        public void HandleEvent(TutoEndEvent p_event) => m_events.Add(p_event);
        public void HandleEvent(FinishEvent p_event) => m_events.Add(p_event);
        public void HandleEvent(GameOverEvent p_event) => m_events.Add(p_event);
        public void HandleEvent(RaceUpdateEvent p_event) => m_events.Add(p_event);
        public void HandleEvent(RewardLeagueEvent p_event) => m_events.Add(p_event);
        public void HandleEvent(VideoAdDisplayEvent p_event) => m_events.Add(p_event);
        public void HandleEvent(VideoAdSkippableCompleteEvent p_event) => m_events.Add(p_event);
        public void HandleEvent(VideoAdCompleteEvent p_event) => m_events.Add(p_event);
    }

    /// <summary>
    /// A single static log is shared by every test in the class.
    /// </summary>
    private static readonly Log _log = new Log();

    /// <summary>
    /// Subscribing here rather than in the instance constructor keeps one subscription while xUnit
    /// builds a new RaceTests for every test.
    /// </summary>
    static RaceTests()
    {
        NotificationSystem.Subscribe(_log);
    }

    /// <summary>
    /// The log is static, so events left from an earlier test would otherwise break the Single and
    /// Empty checks.
    /// </summary>
    public RaceTests()
    {
        _log.m_events.Clear();
    }

    [Fact]
    public void RaceRunsToGameOverAndScoresThePlayersRank()
    {
        Play.Boot(1);
        Assert.True(Program.PlayRace());

        Assert.Single(_log.Of<StartGameEvent>());
        // Find returns the first event that is either a start or a finish, so this proves the
        // start came before every finish.
        Assert.IsType<StartGameEvent>(_log.m_events.Find(e => e is StartGameEvent || e is FinishEvent));
        List<Blob> l_finished = _log.Of<FinishEvent>().ConvertAll(f => f.m_blob);
        Assert.Equal(4, l_finished.Count);
        Assert.Equal(4, l_finished.Distinct().Count());
        Assert.Equal(new[] { 1, 2, 3, 4 }, GameController.RankingResults.Select(r => r.m_rank));
        // Rank is the player's 1-based position among the finish events: a player finishing second
        // is at index 1, giving rank 2.
        int l_rank = l_finished.FindIndex(b => b.m_player) + 1;
        // The ranking row at the player's rank carries no opponent, which marks it as the player's
        // own row.
        Assert.Null(GameController.RankingResults[l_rank - 1].m_opponent);
        GameOverEvent l_over = Assert.Single(_log.Of<GameOverEvent>());
        // The game-over event must be published after the player's own finish event.
        Assert.True(_log.m_events.IndexOf(l_over) > _log.m_events.FindIndex(e => e is FinishEvent f && f.m_blob.m_player));
        Assert.Equal(l_rank, l_over.m_rank);
        Assert.False(l_over.m_displayForcedAd);
        // Stars are 4 minus the rank: first place gives 3 stars, fourth gives 0.
        Assert.Equal(4 - l_rank, GameController.Stars);

        // Rebooting with true keeps the saved profile, so the following checks read what the race
        // saved: one game counted, and the stars added to both league points and race progression.
        Play.Boot(1, true);
        Assert.Equal(1, Game.User.m_gameCounter);
        Assert.Equal(4 - l_rank, Game.User.m_leaguePoint);
        Assert.Equal(4 - l_rank, Game.User.RaceCurrent.m_progression);
    }

    [Fact]
    public void FirstRaceWaitsForTheTutorial()
    {
        Play.Boot();
        Play.Scene("SceneGame");
        Tutorial l_tutorial = Play.Find<Tutorial>();
        Assert.NotNull(l_tutorial);
        // Without a tap the race stays unstarted for 3 seconds.
        Host.Run(3f);
        Assert.False(GameController.IsStarted);
        Assert.Empty(_log.Of<StartGameEvent>());

        // Tapping the tutorial ends it. Within 2.6 s one TutoEndEvent is published, the tutorial
        // is gone and the race has started.
        Host.PointerDown(l_tutorial.gameObject);
        Host.Run(2.6f);
        Assert.Single(_log.Of<TutoEndEvent>());
        Assert.Null(Play.Find<Tutorial>());
        Assert.Single(_log.Of<StartGameEvent>());

        // Once a game has been counted, the scene loads without a tutorial and starts on its own.
        Game.User.m_gameCounter = 1;
        Play.Scene("SceneGame");
        Assert.Null(Play.Find<Tutorial>());
        Host.Run(2.6f);
        Assert.Equal(2, _log.Of<StartGameEvent>().Count);
    }

    [Fact]
    public void GameOverShowsRanksLeagueUpStarsAndTheRaceChest()
    {
        Play.Boot();
        // Starting from 8 league points, this race's points reach the next league, which the first
        // Continue reports as Silver.
        Game.m_animationLeagueUnlocked = false;
        Game.User.m_gameCounter = 1;
        Game.User.m_leaguePoint = 8;
        Play.Scene("SceneGame");
        GameOver l_over = RunToGameOver();
        Assert.Equal(new[] { "1st", "2nd", "3rd", "4th" }, l_over.m_rankingDisplayList.Select(d => d.m_rank.text));

        // The first Continue shows the league reward while the rank content stays visible. The
        // second Continue swaps it for the stars.
        l_over.Continue();
        Assert.Equal("Silver", Assert.Single(_log.Of<RewardLeagueEvent>()).m_name);
        Assert.Equal("Silver", Play.Find<LeagueDataDisplay>().m_name.text);
        Assert.True(l_over.m_contentRank.activeSelf);

        l_over.Continue();
        Assert.False(l_over.m_contentRank.activeSelf);
        Assert.True(l_over.m_contentStars.activeSelf);
        // After 1.8 s each star has played exactly one animation.
        Host.Run(1.8f);
        Assert.All(l_over.m_stars, s => Assert.Single(s.played));
        Assert.Equal(1, l_over.m_skinSettingDisplay.m_skinDisplay.m_animator.parameters["Animation"]);
        // The race is not yet succeeded, so no reward chest appears.
        Assert.False(Game.User.RaceCurrent.Success);
        Assert.Single(l_over.m_bottomBarEnd.played);
        Assert.Null(Play.Find<RewardController>());

        Assert.True(Play.Find<BlurScreen>().m_blur.enabled);
        // PlayAgain reloads SceneGame, and the blur that the popup turned on is off again.
        l_over.PlayAgain();
        Assert.True(Host.RunUntil(() => Play.Find<GameOver>() == null && !GameController.IsGameOver, 3f));
        Assert.Equal("SceneGame", Host.ActiveScene);
        Assert.False(Play.Find<BlurScreen>().m_blur.enabled);
        // The second race makes the current race succeed. The league reward is not repeated, so a
        // single Continue reaches the stars.
        l_over = RunToGameOver();
        Assert.True(Game.User.RaceCurrent.Success);
        l_over.Continue();
        Assert.Single(_log.Of<RewardLeagueEvent>());
        Assert.True(l_over.m_contentStars.activeSelf);
        // The chest appears between 1.4 s and 1.8 s after the stars screen opens.
        Host.Run(1.4f);
        Assert.Null(Play.Find<RewardController>());
        Host.Run(0.4f);
        Assert.NotNull(Play.Find<RewardController>());
    }

    /// <summary>
    /// Cases: a non-VIP with 2 games already counted gets the ad on this third game; a non-VIP with
    /// 31 seconds counted gets it too; a VIP gets none even with both counts met.
    /// </summary>
    [Theory]
    [InlineData(false, 2, 0, true)]
    [InlineData(false, 0, 31, true)]
    [InlineData(true, 2, 31, false)]
    public void ForcedAdAfterThreeGamesOrThirtySeconds(bool p_vip, int p_games, int p_seconds, bool p_ad)
    {
        Play.Boot();
        Game.User.m_gameCounter = 1;
        Game.User.m_vip = p_vip;
        Game.User.m_forcedAdGameCount = p_games;
        Game.User.m_forcedAd = p_seconds;
        Play.Scene("SceneGame");
        RunToGameOver();
        // Gives the skippable ad time to play to completion.
        Host.Run(0.6f);

        Assert.Equal(p_ad, Assert.Single(_log.Of<GameOverEvent>()).m_displayForcedAd);
        Assert.Equal(p_ad ? 1 : 0, _log.Of<VideoAdDisplayEvent>().Count);
        // A shown ad resets the game count to 0. Otherwise the count goes up by one, so 2 becomes
        // 3.
        Assert.Equal(p_ad ? 0 : p_games + 1, Game.User.m_forcedAdGameCount);
        Assert.Equal(p_ad ? 1 : 0, Game.User.m_forcedAdCounter);
        if (p_ad)
        {
            Assert.Equal(0, Game.User.m_forcedAd);
            Assert.True(Assert.Single(_log.Of<VideoAdSkippableCompleteEvent>()).m_complete);
        }
    }

    [Fact]
    public void RewardedVideoEchoesItsSenderAndIgnoresRequestsWhileWatching()
    {
        Play.Boot();
        Object l_first = Play.Find<Shop>(), l_second = Play.Find<Leaderboard>();
        // The second request arrives while the first video is still playing and is dropped. Only
        // one display happens, and its completion carries the first sender.
        AdSystem.DisplayAdVideo(l_first);
        AdSystem.DisplayAdVideo(l_second);
        Host.Run(0.6f);
        Assert.Single(_log.Of<VideoAdDisplayEvent>());
        VideoAdCompleteEvent l_complete = Assert.Single(_log.Of<VideoAdCompleteEvent>());
        Assert.Same(l_first, l_complete.m_sender);
        Assert.True(l_complete.m_complete);

        // Once the video has finished, a new request goes through and is echoed with its own
        // sender.
        AdSystem.DisplayAdVideo(l_second);
        Host.Run(0.6f);
        Assert.Same(l_second, _log.Of<VideoAdCompleteEvent>().Last().m_sender);
    }

    [Fact]
    public void LeaguePointsReportedAfterAGameAndLeaderboardNeedsSignIn()
    {
        Play.Boot();
        // Setting league points 10 above the current best makes this game's report the new top
        // score. A nonzero game counter also skips the tutorial.
        Game.User.m_gameCounter = Game.User.m_leaguePoint = (int)BestScore() + 10;
        Play.Scene("SceneGame");
        RunToGameOver();
        Assert.Equal(Game.User.m_leaguePoint, BestScore());

        Play.Scene("SceneMenu");
        Play.Find<Leaderboard>().Open();
        // Without a sign-in, opening the leaderboard instantiates the no-social popup. Unity names
        // the instance after its prefab with "(Clone)" appended.
        Assert.Contains(Object.FindObjectsOfType<Popup>(), p => p.name == UISystem.Settings.m_popupNoSocialGameService.name + "(Clone)");
    }

    [Fact]
    public void RaceRefreshesWhenNoneOrSucceededAndItsProgressIsSaved()
    {
        Play.Boot();
        // The race starts at 0. Progressing to one short of the goal is not a success.
        int l_goal = Game.User.RaceCurrent.m_goal;
        Assert.Equal(0, Game.User.RaceCurrent.m_progression);
        RaceSystem.ProgressRace(l_goal - 1);
        Assert.False(Game.User.RaceCurrent.Success);

        // The progression survives a reboot, and each ProgressRace call publishes one
        // RaceUpdateEvent.
        Play.Boot(1, true);
        Assert.Equal(l_goal - 1, Game.User.RaceCurrent.m_progression);
        RaceSystem.ProgressRace(l_goal);
        Assert.True(Game.User.RaceCurrent.Success);
        Assert.Equal(2, _log.Of<RaceUpdateEvent>().Count);

        // A race that has succeeded is replaced at the next boot, so progression reads 0 again.
        Play.Boot(1, true);
        Assert.Equal(0, Game.User.RaceCurrent.m_progression);
    }

    // Once the race started, puts the blobs just before the finish, the player ahead, and runs to the game-over popup.
    private static GameOver RunToGameOver()
    {
        // Allows up to 5 s for the race to start.
        Host.RunUntil(() => GameController.IsStarted, 5f);
        Vector3 l_finish = Play.Find<Finish>().transform.position;
        // The player is placed 1 unit left of the finish. Each opponent decrements l_x before it
        // is used, so opponents land at -4, -6 and -8, all 8 units below the finish.
        float l_x = -2f;
        foreach (Blob l_blob in Object.FindObjectsOfType<Blob>())
        {
            l_blob.GetComponent<Move>().TeleportTo(l_finish + new Vector3(l_blob.m_player ? -1f : l_x -= 2f, -8f));
        }
        // The popup can appear before all four ranking rows are filled, so both are awaited, for
        // up to 10 s.
        Host.RunUntil(() => Play.Find<GameOver>() != null && GameController.RankingResults.Count == 4, 10f);
        return Play.Find<GameOver>();
    }

    // The best league points reported to the game's leaderboard (the stand-in keeps the local user's best).
    private static long BestScore()
    {
        // Range 1..1 asks for the top entry only. The scores are read straight after LoadScores
        // without waiting on its callback, and 0 is returned when there are none.
        ILeaderboard l_board = Social.CreateLeaderboard();
        l_board.id = Game.Data.m_leaderboardAndroid;
        l_board.range = new Range(1, 1);
        l_board.LoadScores(p_success => { });
        return l_board.scores.Length > 0 ? l_board.scores[0].value : 0;
    }
}
