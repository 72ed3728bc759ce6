/// <summary>
/// Holds one finisher's rank, time and skin, with an opponent setting that is null for the player.
/// </summary>
public class RankingResult 
{
	public int m_rank;
	public OpponentSetting m_opponent;
	public float m_time;
	public SkinSetting m_skin;

	public RankingResult(int p_rank, OpponentSetting p_opponent, float p_time, SkinSetting p_skin)
	{
		m_rank = p_rank;
		m_opponent = p_opponent;
		m_time = p_time;
		m_skin = p_skin;
	}
}
