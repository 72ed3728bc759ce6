/*
 * A league's name and the league points it starts at.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueDataDisplay : MonoBehaviour
{
    public Text m_name;
    public Text m_threshold;

    public void SetLeagueData(League p_league)
    {
        m_name.text = p_league.m_name;
        m_threshold.text = Bloop.Utils.FormatNumber(p_league.m_threshold);
    }
}
