/*
 * Runs one race's lifecycle and defines its notification types. Awake resets the static race
 * values and exposes this instance through static properties. Start shows the tutorial on the
 * first game or starts the countdown, and the tutorial's end event also starts it; StartGame
 * follows 2.5 s later, after which Update accumulates race time. Each FinishEvent appends a
 * ranking result in arrival order. The player's finish schedules DisplayGameOver, which awards
 * stars and league points, advances race progress, decides on a forced ad and shows the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Bloop;
using Draterex;

public class StartGameEvent
{
	public StartGameEvent()
	{

	}
}

public class CollectEvent
{
	public CollectEvent()
	{

	}
}

public class RankUpdateEvent 
{
	public RankUpdateEvent()
	{

	}
}

public class GameOverEvent
{
	public int m_rank;
	public int m_timer;
	public bool m_displayForcedAd;

	public GameOverEvent(int p_rank, float p_timer, bool p_displayForcedAd)
	{
		m_rank = p_rank;
		// The timer is truncated, so 12.9 seconds becomes 12.
		m_timer = (int)p_timer;
		m_displayForcedAd = p_displayForcedAd;
	}
}

public class GameController : MonoBehaviour
{
	private static GameController Instance;
	public static int Rank;
	public static float CurrentTime;
	public static int CollectAmount;
	public static int Stars;
	public Animator m_start;
	public GameObject m_gameOver;
	private bool _gameOver;
	private bool _started;
	private bool _displayForcedAd;
	private GameObject _notConnected;
	private List<RankingResult> _rankingResults;
	private int _rankingCount;

	public static List<RankingResult> RankingResults
	{
		get
		{ 
			if (Instance != null)
			{
				return Instance._rankingResults;
			}

			return null;
		}
	}

	public static bool DisplayForcedAd
	{
		get
		{ 
			if (Instance != null)
			{
				return Instance._displayForcedAd;
			}

			return false;
		}
	}

	public static bool IsGameOver
	{
		get
		{ 
			if (Instance == null)
			{
				return true;
			}
			else
			{
				return Instance._gameOver;
			}
		}
	}

	public static bool IsStarted
	{
		get
		{ 
			if (Instance == null)
			{
				return false;
			}
			else
			{
				return Instance._started;
			}
		}
	}

	private void Awake()
	{
		_rankingResults = new List<RankingResult>();
		_gameOver = false;
		_started = false;
		Instance = this;
		NotificationSystem.Subscribe(this);
		// Static fields keep their values across scene loads, so Init clears them for each new
		// race.
		Init();
	}

	private void Start()
	{
		if (Game.User.m_gameCounter == 0)
		{
			AudioSystem.EnableMixer(true);
			Popup.Display(Game.Data.m_tuto, true);
		}
		else
		{
			AudioSystem.EnableMixer(false);
			StartTimer();
		}

		AudioSystem.PlayMusic("MusicGame");
	}

	public void HandleEvent(TutoEndEvent p_event)
	{
		AudioSystem.EnableMixer(false);
		StartTimer();
	}

	private void StartTimer()
	{
		m_start.SetTrigger("Start");
		// Invoke finds the method by name, so renaming StartGame breaks this without a compile
		// error.
		Invoke("StartGame", 2.5f);
	}

	private void Init()
	{
		_rankingCount = 0;
		CollectAmount = 0;
		Rank = 0;
		CurrentTime = 0f;
		_gameOver = false;
	}

	private void StartGame()
	{
		if (Instance != null && !IsStarted && !IsGameOver)
		{
			Instance._started = true;
			Game.User.m_leaguePointPrevious = Game.User.m_leaguePoint;
			NotificationSystem.Publish(new StartGameEvent());
		}
	}

	public void HandleEvent(CollectEvent p_event)
	{
		AudioSystem.PlaySFX("Currency");
	}

	public void HandleEvent(FinishEvent p_event)
	{
		_rankingCount++;
		// The counter gives finishing order: the first arrival gets 1, the second 2.
		_rankingResults.Add(new RankingResult(_rankingCount, p_event.m_blob.m_opponentSetting, CurrentTime, p_event.m_blob.m_setting));
		NotificationSystem.Publish(new RankingResultEvent());

		// Only the first player finish schedules the game-over screen; other blobs' finishes just
		// add results.
		if (p_event.m_blob.m_player && !_gameOver)
		{
			_gameOver = true;
			Invoke("DisplayGameOver", 1.25f);
		}
	}

	private void DisplayGameOver()
	{
		AudioSystem.EnableMixer(true);
		Game.User.m_forcedAd += (int)CurrentTime;
		Game.User.m_forcedAdGameCount++;
		Stars = 0;

		int l_leaguePoints = 0;

		// Rank 1 earns 3 stars and 3 league points, rank 2 earns 2, rank 3 earns 1, and any other
		// rank, including the reset value 0, earns nothing.
		if (Rank == 1)
		{
			Stars = 3;
			l_leaguePoints = 3;
		}
		else if (Rank == 2)
		{
			Stars = 2;
			l_leaguePoints = 2;
		}
		else if (Rank == 3)
		{
			Stars = 1;
			l_leaguePoints = 1;
		}

		Game.User.AddLeaguePoint(l_leaguePoints);
		NotificationSystem.Publish(new LeaguePointUpdateEvent());

		RaceSystem.ProgressRace(Game.User.RaceCurrent.m_progression + Stars);
		Game.User.RaceCurrent.m_gametimeCount += (int)CurrentTime;

		if (!Game.User.m_vip && Game.User.m_gameCounter > 0)
		{
			// A forced ad needs a non-VIP user past the first counted game and either three
			// counted games or over 30 accumulated seconds; two races of 16 s give 32.
			if (Game.User.m_forcedAdGameCount >= 3 || Game.User.m_forcedAd > 30)
			{
				if (AdSystem.IsReadySkippableVideo())
				{
					_displayForcedAd = true;
					Game.User.m_forcedAdCounter++;
				}
			}
		}

		NotificationSystem.Publish(new GameOverEvent(Rank, CurrentTime, _displayForcedAd));
		Popup.Display(m_gameOver, true);
	}

	private void Update()
	{
		if (IsStarted)
		{
			CurrentTime += Time.deltaTime;
		}
	}
}
