/// <summary>
/// Empty event that DailyOfferSystem.Claim publishes once the user is saved.
/// </summary>
public class DailyOfferUpdateEvent { }
