/// <summary>
/// Difficulty tiers of a pattern: three graded ones plus two special ones.
/// </summary>
public enum PatternDifficulty { Easy, Normal, Hard, Special1, Special2 }
