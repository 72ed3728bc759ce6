/// <summary>
/// Holds a reward amount and a flag marking the reward as a skin.
/// </summary>
public class Reward
{
    public bool m_skin;
    public int m_value;
}
