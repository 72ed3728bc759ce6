/// <summary>
/// Broad styles of a power: defensive, aggressive or utility.
/// </summary>
public enum PowerStyle { Defensive, Aggressive, Utility }
