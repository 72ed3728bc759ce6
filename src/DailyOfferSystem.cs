/*
 * The daily offer: a new one every quarter of a day (RewardSystem.RandomDaily), bought once per period.
 */
using Bloop;

public static class DailyOfferSystem
{
    /// <summary>
    /// Length of a period in seconds; 21600 seconds is six hours, a quarter of a day.
    /// </summary>
    private const int Period = 21600;

    /// <summary>
    /// Index of the current period, e.g. timestamp 50000 gives 2; the same index seeds the daily
    /// draw.
    /// </summary>
    public static int TimestampQuarter
    {
        get { return Utils.Timestamp() / Period; }
    }

    public static int RemainingTime
    {
        // Seconds until the next period starts: at 50000 that is 21600 - 6800 = 14800.
        get { return Period - Utils.Timestamp() % Period; }
    }

    public static bool Bought
    {
        get { return Game.User.m_nextDailyTimestamp > Utils.Timestamp(); }
    }

    public static void Claim()
    {
        SkinSetting l_skin;
        TokenData l_token;
        RewardSystem.RandomDaily(out l_skin, out l_token);
        // Marks the offer bought until the start of the next period, which Bought compares
        // against.
        Game.User.m_nextDailyTimestamp = (TimestampQuarter + 1) * Period;
        if (l_skin != null)
        {
            Game.AddSkin(l_skin);
            NotificationSystem.Publish(new NewSkinEvent(SkinUnlockType.Daily, l_skin.m_id));
        }
        else if (l_token != null)
        {
            l_token.m_count++;
        }
        Game.SaveUser();
        NotificationSystem.Publish(new DailyOfferUpdateEvent());
    }
}
