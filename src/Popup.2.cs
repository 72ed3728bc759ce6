using UnityEngine;

public class BuyRewardEvent
{
    public string m_type;

    public BuyRewardEvent(string p_type)
    {
        m_type = p_type;
    }
}

public class NotEnoughCurrencyEvent
{
}
