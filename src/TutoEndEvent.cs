/// <summary>
/// An empty event class that the tutorial popup publishes when it closes.
/// </summary>
public class TutoEndEvent { }
