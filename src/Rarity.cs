/// <summary>
/// Skin rarity from lowest to highest; RewardController steps up through this order.
/// </summary>
public enum Rarity { Common, Rare, Legendary }
