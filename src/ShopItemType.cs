public enum ShopItemType { Currency, GameCurrency, Daily, Bundle, Reward }
