/// <summary>
/// States of a preview: idle, hidden, or animating in or out.
/// </summary>
public enum PreviewState { Idle, Hide, AnimationAppear, AnimationHide }
