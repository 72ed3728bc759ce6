/// <summary>
/// Carries a currency purchase's id and the source it came from.
/// </summary>
public class PurchaseCurrencyEvent
{
    public string m_id;
    public string m_source;

    public PurchaseCurrencyEvent(string p_id, string p_source)
    {
        m_id = p_id;
        m_source = p_source;
    }
}
