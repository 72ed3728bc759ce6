/*
 * The user's race: a new one once the current has succeeded, and its progression.
 */
public static class RaceSystem
{
    public static void RefreshRace()
    {
        if (Bloop.Game.User.m_race == null || Bloop.Game.User.m_race.Success)
        {
            Bloop.Game.User.m_race = new Race();
        }
    }

    public static void ProgressRace(int p_progression)
    {
        Bloop.Game.User.RaceCurrent.m_progression = p_progression;
        NotificationSystem.Publish(new RaceUpdateEvent());
    }
}
