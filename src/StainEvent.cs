/// <summary>
/// An event object that carries which stain type occurred, set once when it is constructed.
/// </summary>
public class StainEvent
{
    public StainType m_type;

    public StainEvent(StainType p_type)
    {
        m_type = p_type;
    }
}
