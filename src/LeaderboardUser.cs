/// <summary>
/// One leaderboard entry with player id, score and rank; the constructor leaves m_name null.
/// </summary>
public class LeaderboardUser
{
    public string m_id;
    public string m_name;
    public int m_score;
    public int m_rank;

    public LeaderboardUser(string p_id, int p_score, int p_rank)
    {
        m_id = p_id;
        m_score = p_score;
        m_rank = p_rank;
    }
}
