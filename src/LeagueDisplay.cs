/*
 * The game-over league bar: the share of a league's span that the points reach. It starts in the
 * league of the previous points, StartAnimation moves it to the current points, Init switches it to
 * the current league.
 */
using Bloop;
using UnityEngine;
using UnityEngine.UI;

public class LeagueDisplay : MonoBehaviour
{
	private const float Duration = 1f;

	public Slider m_slider;

	private League _league;
	private float _time = Duration;

	private void Start()
	{
		_league = Game.User.LeaguePrevious;
		m_slider.value = Progress(Game.User.m_leaguePointPrevious);
	}

	public void Init()
	{
		_league = Game.User.LeagueCurrent;
		_time = Duration;
		m_slider.value = Progress(Game.User.m_leaguePoint);
	}

	public void StartAnimation()
	{
		_time = 0f;
	}

	private void Update()
	{
		if (_time < Duration)
		{
			_time += Time.deltaTime;
			m_slider.value = Progress(Mathf.Lerp(Game.User.m_leaguePointPrevious, Game.User.m_leaguePoint, _time / Duration));
		}
	}

	// Share of _league's span that p_points reach, 1 in the last league.
	private float Progress(float p_points)
	{
		int l_next = Game.Data.m_leagues.IndexOf(_league) + 1;
		return l_next < Game.Data.m_leagues.Count ? Mathf.InverseLerp(_league.m_threshold, Game.Data.m_leagues[l_next].m_threshold, p_points) : 1f;
	}
}
