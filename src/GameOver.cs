/*
 * Drives the end-of-race screen. Start snapshots the star count and reward availability, fills the
 * ranking panel, reports league points and schedules the league and rank animations. It then
 * subscribes, so late finishers refresh the ranking. Continue shows a pending league-unlock reward
 * first; otherwise it switches to the stars panel. That panel's animation plays one star per
 * earned star and ends with either the reward popup or the closing bar.
 */
using UnityEngine;
using Draterex;
using Bloop;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class RankingResultEvent
{
	public RankingResultEvent()
	{

	}
}

public class AnimationStarEndEvent
{
	public AnimationStarEndEvent()
	{

	}
}

public class RewardLeagueEvent
{
	public string m_name;

	public RewardLeagueEvent(string p_name)
	{
		m_name = p_name;
	}
}

public class GameOver : MonoBehaviour
{
	public GameObject m_contentRank;
	public GameObject m_contentStars;
	public GameObject m_rewardProgress;
	public GameObject m_rewardUnavailable;
	public List<RankingResultDisplay> m_rankingDisplayList;
	public SkinSettingDisplay m_skinSettingDisplay;
	public Animation m_bottomBarContinue;
	public Animation m_bottomBarEnd;
	public List<Animation> m_stars;
	public LeagueDisplay m_leagueDisplay;
	public RaceDataDisplay m_raceDataDisplay;
	public Text m_raceCount;
	public GameObject m_halo;
	private int _stars;
	private bool _rewardAvailable;
	public HorizontalLayoutGroup m_horizontalLayoutGroup;

	private void Start()
	{
		_stars = GameController.Stars;
		_rewardAvailable = RewardSystem.RewardAvailable(Rarity.Common) || RewardSystem.RewardAvailable(Rarity.Rare) || RewardSystem.RewardAvailable(Rarity.Legendary);
		m_contentRank.SetActive(true);
		m_contentStars.SetActive(false);
		UpdateContentRank();
		UpdateContentStars();

		// update leaderboard
		string l_leaderboard = string.Empty;

		// Points are reported only while below three per game played; after 10 games, only totals
		// under 30 are reported.
		if (Game.User.m_leaguePoint < Game.User.m_gameCounter * 3)
		{
			SocialGameSystem.ReportScore(Game.User.m_leaguePoint, l_leaderboard);
		}

		Invoke("StartAnimationLeague", 1f);
		Invoke("StartAnimationRank", 1.5f);
		NotificationSystem.Subscribe(this);
	}

	private void OnEnable()
	{
		UpdateContentRank();
	}

	public void HandleEvent(RankingResultEvent p_event)
	{
		UpdateContentRank();
	}

	private void UpdateContentRank()
	{
		// Entry i goes to display slot i, so the display list must hold at least as many slots as
		// there are results.
		for (int i = 0; i < GameController.RankingResults.Count; i++)
		{
			m_rankingDisplayList[i].SetRank(GameController.RankingResults[i], i);
		}

		m_horizontalLayoutGroup.spacing = 32f;
		// Forcing a canvas update and a layout pass reflows the row at once after the rank entries
		// change.
		Canvas.ForceUpdateCanvases();
		m_horizontalLayoutGroup.CalculateLayoutInputHorizontal();
		m_horizontalLayoutGroup.SetLayoutHorizontal();
	}

	private void UpdateContentStars()
	{
		if (m_halo != null)
		{
			m_halo.SetActive(_stars == 3);
		}

		if (m_raceDataDisplay != null)
		{
			m_raceDataDisplay.SetRace(Game.User.RaceCurrent);
		}

		// Start is the only caller, so each game-over screen counts one game for the current race.
		Game.User.RaceCurrent.m_gameCount++;
		m_skinSettingDisplay.SetSetting(Game.User.SkinSelected);
		m_rewardProgress.SetActive(_rewardAvailable);
		m_rewardUnavailable.SetActive(!_rewardAvailable);
	}

	public void Continue()
	{
		if (Game.m_animationLeagueUnlocked)
		{
			NotificationSystem.Publish(new RewardLeagueEvent(Game.User.LeagueCurrent.m_name));
			// Clearing the flag makes the next Continue go to the stars panel.
			Game.m_animationLeagueUnlocked = false;
			LeagueDataDisplay l_leagueDataDisplay = Game.Data.m_rewardLeague.GetComponent<LeagueDataDisplay>();
			l_leagueDataDisplay.SetLeagueData(Game.User.LeagueCurrent);
			Popup.Display(Game.Data.m_rewardLeague, true);
			m_leagueDisplay.Init();
		}
		else
		{
			m_contentRank.SetActive(false);
			m_contentStars.SetActive(true);
			Invoke("StartAnimationStars", 0.5f);

			// Three stars show the victory pose, none the defeat pose, and one or two the idle
			// pose.
			if (_stars == 3)
			{
				m_skinSettingDisplay.SetState(SkinState.Victory);
			}
			else if (_stars == 0)
			{
				m_skinSettingDisplay.SetState(SkinState.Defeat);
			}
			else
			{
				m_skinSettingDisplay.SetState(SkinState.Idle);
			}
		}
	}

	public void PlayAgain()
	{
		// Resets the shared environment selection before the game scene reloads.
		EnvironmentController.RefreshEnvironment();
		SceneSystem.Load("SceneGame");
	}

	private void StartAnimationLeague()
	{
		m_leagueDisplay.StartAnimation();
	}

	private void StartAnimationRank()
	{
		if (m_bottomBarContinue != null)
		{
			m_bottomBarContinue.Play();
		}
	}

	private void StartAnimationStars()
	{
		StartCoroutine(AnimationStar(0));
	}

	private IEnumerator AnimationStar(int p_index)
	{
		// With 2 stars, stars 0 and 1 play 0.2 s apart, then index 2 waits 0.5 s and calls
		// AnimationEnd; every played star publishes an AnimationStarEndEvent.
		if (p_index < _stars)
		{
			m_stars[p_index].Play();
			NotificationSystem.Publish(new AnimationStarEndEvent());
			yield return new WaitForSeconds(0.2f);
			StartCoroutine(AnimationStar(p_index + 1));
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
			AnimationEnd();
		}
	}

	private void AnimationEnd()
	{
		// The reward popup's controller on the prefab is set for a common, non-automatic reward
		// before the popup is displayed.
		if (Game.User.RaceCurrent.Success && _rewardAvailable)
		{
			RewardController l_controller = Game.Data.m_reward.GetComponent<RewardController>();
			l_controller.m_type = Rarity.Common;
			l_controller.m_auto = false;
			Popup.Display(Game.Data.m_reward, true);
		}
		else if (m_bottomBarEnd != null)
		{
			m_bottomBarEnd.Play();
		}
	}
}
