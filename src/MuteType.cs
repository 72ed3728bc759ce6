/// <summary>
/// An enum with two members, Music and SFX, valued 0 and 1.
/// </summary>
public enum MuteType { Music, SFX }
