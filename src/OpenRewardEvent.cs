/// <summary>
/// Carries a reward type string to whoever receives the event.
/// </summary>
public class OpenRewardEvent
{
    public string m_type;

    public OpenRewardEvent(string p_type)
    {
        m_type = p_type;
    }
}
