/*
 * The start: boots the game, presses Play in the menu and plays one race (Space every 0.6 s, A now
 * and then once the skin's first power is unlocked), then prints what the game computed. The first
 * argument, if any, seeds Random.
 */
using System;
using Bloop;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    public static int Main(string[] p_args)
    {
        Boot(p_args.Length > 0 ? int.Parse(p_args[0]) : 1);
        bool l_over = PlayRace();

        Console.WriteLine("Ranking:");
        foreach (RankingResult l_result in GameController.RankingResults)
        {
            Console.WriteLine("  {0}. {1,-10} {2,6:0.00} s", l_result.m_rank, l_result.m_opponent != null ? l_result.m_opponent.m_name : "You", l_result.m_time);
        }
        Console.WriteLine("Stars: " + GameController.Stars);
        Console.WriteLine("League points: " + Game.User.m_leaguePoint + " (" + Game.User.LeagueCurrent.m_name + ")");
        Console.WriteLine("Race progress: " + Game.User.RaceCurrent.m_progression + "/" + Game.User.RaceCurrent.m_goal);
        Console.WriteLine("Coins: " + Game.User.m_currency);
        Console.WriteLine("Games played: " + Game.User.m_gameCounter);
        Console.WriteLine("Profile saved to " + UserData.Path);
        return l_over ? 0 : 1;
    }

    /// <summary>Seeds Random, registers the prefabs and scenes, loads the boot scene and runs until the menu is up.</summary>
    public static void Boot(int p_seed)
    {
        UnityEngine.Random.InitState(p_seed);
        Scenes.Register();
        Host.LoadScene("Boot");
        Host.RunUntil(() => Host.ActiveScene == "SceneMenu", 10f);
    }

    /// <summary>Presses Play in the menu, dismisses the tutorial if it shows, and runs until the race has started.</summary>
    public static bool StartRace()
    {
        Array.Find(Object.FindObjectsOfType<LoadScene>(), l => l.m_sceneName == "SceneGame").Load();
        Host.RunUntil(() => GameController.IsStarted || Object.FindObjectOfType<Tutorial>() != null, 10f);
        Tutorial l_tutorial = Object.FindObjectOfType<Tutorial>();
        if (l_tutorial != null)
        {
            Host.PointerDown(l_tutorial.gameObject);
        }
        return Host.RunUntil(() => GameController.IsStarted, 10f);
    }

    /// <summary>Starts a race and plays until the game-over popup is up.</summary>
    public static bool PlayRace()
    {
        StartRace();
        float l_end = Time.time + 120f, l_jump = 0f, l_power = Time.time + 3f;
        Func<bool> l_over = () => GameController.IsGameOver && Object.FindObjectOfType<GameOver>() != null && GameController.RankingResults.Count == 4;
        while (!l_over() && Time.time < l_end)
        {
            if (Time.time >= l_jump)
            {
                Host.PressKey(KeyCode.Space);
                l_jump = Time.time + 0.6f;
            }
            if (Time.time >= l_power && Game.HasPower(Game.User.SkinSelected, 0))
            {
                Host.PressKey(KeyCode.A);
                l_power = Time.time + 7f;
            }
            Host.Frame();
        }
        return l_over();
    }
}
