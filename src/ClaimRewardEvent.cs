/// <summary>
/// Empty event published through NotificationSystem after a reward chest is opened.
/// </summary>
public class ClaimRewardEvent { }
