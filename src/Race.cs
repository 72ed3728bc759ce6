/*
 * The user's current race: stars earned towards its goal, and the games and play time it took.
 */
using System;

[Serializable]
public class Race
{
    public int m_progression;
    public int m_goal;
    public int m_gameCount;
    public int m_gametimeCount;

    public Race()
    {
        m_goal = 6;
    }

    public bool Success
    {
        get { return m_progression >= m_goal; }
    }
}
