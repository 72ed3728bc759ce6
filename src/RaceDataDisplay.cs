/*
 * A race's stars towards its goal, as text and bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaceDataDisplay : MonoBehaviour
{
	public Text m_progress;
	public Slider m_slider;

	public void SetRace(Race p_race)
	{
		int l_progression = Mathf.Min(p_race.m_progression, p_race.m_goal);
		m_progress.text = l_progression + "/" + p_race.m_goal;
		m_slider.value = l_progression / (float)p_race.m_goal;
	}
}
