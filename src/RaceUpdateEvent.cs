/// <summary>
/// Empty event that RaceSystem.ProgressRace publishes after setting race progression.
/// </summary>
public class RaceUpdateEvent { }
