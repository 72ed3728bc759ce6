/// <summary>
/// Blur style passed to BlurSystem.BlurScreen; Normal is its only value.
/// </summary>
public enum BlurMode { Normal }
