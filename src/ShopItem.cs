/*
 * Describes a shop entry. Its display name is looked up from the key "shop." plus the item id. Its
 * price text comes either from the formatted in-game currency price or from the store.
 */
using UnityEngine;

[System.Serializable]
public class ShopItem
{
    public string m_itemId;
    public ShopItemType m_type;
    public Rarity m_rarity;
    public GameObject m_prefab;
    public Sprite m_sprite;
    public int m_gameCurrencyPrice;
    public int m_amount;

    public ShopItem() { }

    public string Name
    {
        get { return LanguageManager.GetStringForKey("shop." + m_itemId); }
    }
    public string Price
    {
        // Reward items show m_gameCurrencyPrice. Every other type asks IAPSystem for the store
        // price of m_itemId.
        get { return m_type == ShopItemType.Reward ? Bloop.Utils.FormatNumber(m_gameCurrencyPrice) : IAPSystem.Price(m_itemId); }
    }
}
