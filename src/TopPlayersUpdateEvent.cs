/// <summary>
/// An empty event class whose type alone is the message, carrying no data.
/// </summary>
public class TopPlayersUpdateEvent { }
