/// <summary>
/// Published by Kill.Strike when a blob is killed, with the seconds it stays killed.
/// </summary>
public class KillEvent
{
    public Blob m_blob;
    public float m_timer;

    public KillEvent(Blob p_blob, float p_timer)
    {
        m_blob = p_blob;
        m_timer = p_timer;
    }
}
