/// <summary>
/// Shop item kinds; IAPSystem registers only GameCurrency and Bundle with the store.
/// </summary>
public enum ShopItemType { GameCurrency, Daily, Bundle, Reward }
