/// <summary>
/// Poses a skin display can take: idle, victory or defeat.
/// </summary>
public enum SkinState { Idle, Victory, Defeat }
