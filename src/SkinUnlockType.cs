/// <summary>
/// How a new skin was unlocked, sent in NewSkinEvent: by chest or by daily offer.
/// </summary>
public enum SkinUnlockType { Reward, Daily }
