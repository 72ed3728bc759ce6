/*
 * Shows one shop entry and runs its purchase. The item comes either from the inspector id in Start
 * or from a caller through SetShopItem, which caches the price, the price text and, for daily
 * items, a randomly drawn skin or token. UpdateDisplay then works out availability from that
 * cached state and sets the labels, icons and button to match. It runs again when a reward is
 * claimed or a popup hides. The countdown label is refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemDisplay : MonoBehaviour 
{
    public string m_id;
    public Text m_name;
    public Text m_subtitle;
    public Image m_image;
    public GameObject m_gameCurrencyIcon;
    public Text m_price;
    public ButtonDisplay m_buttonDisplay;
    public Text m_timeLeft;
    public SkinSettingDisplay m_skinSettingDisplay;
    public PowerDisplay m_powerDisplay;

    public Animation m_animation;

    ShopItem _shopItem;
    /// <summary>
    /// Computed by UpdateDisplay; BuyDaily and reward purchases in BuyProduct act only while it is
    /// true.
    /// </summary>
    bool _available;
    /// <summary>
    /// Set only for daily items; when a token is drawn, this holds the skin named by the token's
    /// m_skinId.
    /// </summary>
    SkinSetting _skin;
    TokenData _token;
    int _price;
    string _priceText;

    void Start()
    {
        // Fills the countdown label before the first Update call.
        UpdateTime();

        // An empty m_id, or an id that matches no item, leaves the entry unset until a caller
        // passes an item to SetShopItem.
        if(!string.IsNullOrEmpty(m_id))
        {
            ShopItem shopItem = Bloop.Game.Data.m_shopItems.Find((i) => { return i.m_itemId == m_id; });
            if(shopItem != null)
            {
                SetShopItem(shopItem);
            }
        }

        NotificationSystem.Subscribe(this);
    }

    /// <summary>
    /// Both event handlers recompute availability, so a claimed reward or a closed popup can change
    /// the stock state and the price label.
    /// </summary>
    public void HandleEvent(ClaimRewardEvent p_event)
    {
        UpdateDisplay();
    }

    public void HandleEvent(PopupHideEvent p_event)
    {
        UpdateDisplay();
    }

    public void SetShopItem(ShopItem p_shopItem)
    {
        _shopItem = p_shopItem;

        if(_shopItem.m_type == ShopItemType.Daily)
        {
            RewardSystem.RandomDaily(out _skin, out _token);

            // A token is priced and shown through the skin its m_skinId names; if no skin matches,
            // _skin becomes null and the price falls to 0.
            if(_token != null)
            {
                _skin = Bloop.Game.Data.m_skins.Find((s) => { return s.m_id == _token.m_skinId; });
            }

            _price = _skin != null ? _skin.Price : 0;

            if(_token != null)
            {
                m_powerDisplay.SetSkin(_token.m_skinId, _token.m_indexPower);
            }
            else if(_skin != null)
            {
                m_skinSettingDisplay.SetSetting(_skin);
                m_skinSettingDisplay.SetState(SkinState.Victory);
            }

            _priceText = Bloop.Utils.FormatNumber(_price);
        }
        else
        {
            // The shown text comes from the item's Price property, while _price keeps the
            // game-currency amount.
            _price = _shopItem.m_gameCurrencyPrice;
            _priceText = _shopItem.Price;
        }

        UpdateDisplay();
    }

    void Update()
    {
        UpdateTime();
    }

    private void UpdateTime()
    {
        if(m_timeLeft != null)
        {
            m_timeLeft.text = Bloop.Utils.FormatTime(DailyOfferSystem.RemainingTime);
        }
    }

    void UpdateDisplay()
    {
        if(_shopItem != null)
        {
            // Any type other than Reward and Daily is always available. A reward needs
            // RewardSystem to report its rarity as available. A daily item needs an unbought offer
            // with a drawn skin or token.
            _available = (_shopItem.m_type != ShopItemType.Reward && _shopItem.m_type != ShopItemType.Daily)
                || (_shopItem.m_type == ShopItemType.Reward && RewardSystem.RewardAvailable(_shopItem.m_rarity))
                || (_shopItem.m_type == ShopItemType.Daily && !DailyOfferSystem.Bought && (_token != null || _skin != null));

            if(m_animation != null && !m_animation.isPlaying && _shopItem.m_type == ShopItemType.Reward)
            {
                // Starting at a random point keeps several reward entries from animating in step;
                // a clip that is already playing is left alone, so refreshes don't restart it.
                m_animation[m_animation.clip.name].normalizedTime = Random.Range(0f, 1f);
                m_animation.Play();
            }

            if(m_skinSettingDisplay != null)
            {
                // Daily entries show either the skin preview or the power display, depending on
                // whether a token was drawn; both stay hidden for other types.
                m_skinSettingDisplay.gameObject.SetActive(_shopItem.m_type == ShopItemType.Daily && _token == null);
            }

            if(m_powerDisplay != null)
            {
                m_powerDisplay.gameObject.SetActive(_shopItem.m_type == ShopItemType.Daily && _token != null);
            }

            if(m_gameCurrencyIcon != null)
            {
                m_gameCurrencyIcon.SetActive((_shopItem.m_type == ShopItemType.Reward || _shopItem.m_type == ShopItemType.Daily) && _available);
            }

            if(m_buttonDisplay != null)
            {
                m_buttonDisplay.SetEnable(_available);
            }

            if(m_image != null)
            {
                m_image.sprite = _shopItem.m_sprite;
            }

            if(m_price != null)
            {
                // Unavailable items show the out-of-stock string instead of a price.
                m_price.text = _available ? _priceText : LanguageManager.GetStringForKey("shop.outofstock");
            }

            if(m_subtitle != null)
            {
                // Daily items get no subtitle or name here, so those labels keep what they already
                // hold.
                if(_shopItem.m_type == ShopItemType.Bundle)
                {
                    m_subtitle.text = LanguageManager.GetStringForKey("shop.bundle.subtitle");
                }
                else if(_shopItem.m_type == ShopItemType.Reward)
                {
                    m_subtitle.text = Bloop.Game.User.LeagueCurrent.m_name;
                }
                else if(_shopItem.m_type == ShopItemType.GameCurrency)
                {
                    m_subtitle.text = string.Empty;
                }
            }

            if(m_name != null)
            {
                if(_shopItem.m_type == ShopItemType.Bundle)
                {
                    m_name.text = "VIP PASS";
                }
                else if(_shopItem.m_type == ShopItemType.Reward)
                {
                    m_name.text = LanguageManager.GetStringForKey("rarity." + _shopItem.m_rarity.ToString().ToLower());
                }
                else if(_shopItem.m_type == ShopItemType.GameCurrency)
                {
                    m_name.text = Bloop.Utils.FormatNumber(_shopItem.m_amount);
                }
            }
        }
    }

    public void BuyProduct()
    {
        // Reward items are paid in game currency and open the reward popup; every other type is
        // passed to IAPSystem by its item id.
        if(_shopItem.m_type == ShopItemType.Reward)
        {
            if(_available)
            {
                if(Bloop.Game.User.m_currency >= _shopItem.m_gameCurrencyPrice)
                {
                    Bloop.Game.User.AddCurrency(-_shopItem.m_gameCurrencyPrice);
                    NotificationSystem.Publish(new CurrencyUpdateEvent());

                    // The shared reward object's controller is configured before Popup.Display, so
                    // the popup opens with this rarity and m_auto set.
                    RewardController reward = Bloop.Game.Data.m_reward.GetComponent<RewardController>();
                    reward.m_type = _shopItem.m_rarity;
                    reward.m_auto = true;

                    Popup.Display(Bloop.Game.Data.m_reward, true);

                    NotificationSystem.Publish(new BuyRewardEvent(_shopItem.m_rarity.ToString()));
                }
                else
                {
                    NotificationSystem.Publish(new NotEnoughCurrencyEvent());
                }
            }
        }
        else
        {
            IAPSystem.BuyProduct(_shopItem.m_itemId);
        }
    }

    public void BuyDaily()
    {
        // Nothing happens while the item is unavailable or before network time is synchronized.
        if(_available && NetworkSystem.TimeSynchronized)
        {
            // With 500 currency and a price of 300, 300 is deducted and the offer is claimed; with
            // 200, nothing is spent and NotEnoughCurrencyEvent is published.
            if(Bloop.Game.User.m_currency >= _price)
            {
                Bloop.Game.User.AddCurrency(-_price);
                NotificationSystem.Publish(new CurrencyUpdateEvent());

                DailyOfferSystem.Claim();
            }
            else
            {
                NotificationSystem.Publish(new NotEnoughCurrencyEvent());
            }
        }
    }
}
