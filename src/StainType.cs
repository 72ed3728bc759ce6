/// <summary>
/// The two stain kinds that a StainEvent can carry.
/// </summary>
public enum StainType { Slime, Poo }
