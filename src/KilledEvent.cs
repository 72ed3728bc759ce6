/// <summary>
/// Event payload holding one Blob reference supplied to the constructor.
/// </summary>
public class KilledEvent
{
    public Blob m_blob;

    public KilledEvent(Blob p_blob)
    {
        m_blob = p_blob;
    }

}
