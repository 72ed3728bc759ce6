/// <summary>
/// Two fade directions, In and Out, for callers choosing a fade.
/// </summary>
public enum FadeMode { In, Out }
