/*
 * Builds the shop's scrolling pages and announces the daily offer. On Start, unless the previous
 * scene was SceneGame, it checks once per new DailyOfferSystem.TimestampQuarter value for a daily
 * reward. If there is one and it is not bought, it publishes DisplayDailyOfferEvent, and then it
 * publishes OpenShopEvent. The pages are built lazily: the first Update with _init false calls
 * UpdateDisplay, and the claim, VIP and daily-offer events clear the cells and reset _init to
 * force a rebuild. Moving to another page plays a scroll sound through UpdateCurrent.
 */
using System.Collections.Generic;
using UnityEngine;

public class OpenShopEvent
{

}

public class DisplayDailyOfferEvent
{
    public string m_type;
    public Rarity m_rarity;

    public DisplayDailyOfferEvent(string p_type, Rarity p_rarity)
    {
        m_type = p_type;
        m_rarity = p_rarity;
    }
}

public class Shop : MonoBehaviour
{
    public Transform m_root;
    public int m_startIndex;
    public bool m_displayBundle;
    public HorizontalScrollSnap m_horizontalScrollSnap;

    List<ScalableCell> _cells;

    int _index;
    bool _init;

    void Start()
    {
        if (SceneSystem.LastScene != "SceneGame")
        {
            // The timestamp is stored on Bloop.Game, so the daily offer is checked only once per
            // timestamp value.
            if(Bloop.Game.m_lastDailyCheck != DailyOfferSystem.TimestampQuarter)
            {
                Bloop.Game.m_lastDailyCheck = DailyOfferSystem.TimestampQuarter;
                SkinSetting skin;
                TokenData token;
                RewardSystem.RandomDaily(out skin, out token);

                string type = string.Empty;
                Rarity r = Rarity.Common;

                // A skin takes priority over a token when both are returned.
                if(skin != null)
                {
                    r = skin.m_rarity;
                    type = "skin";
                }
                else if(token != null)
                {
                    // A token takes its rarity from the matching skin and stays Common if no skin
                    // matches.
                    var data = Bloop.Game.Data.m_skins.Find(s => s.m_id == token.m_skinId);
                    if (data != null)
                    {
                        r = data.m_rarity;
                    }
                    type = "token";
                }

                if (!DailyOfferSystem.Bought)
                {
                    if (skin != null || token != null)
                    {
                        NotificationSystem.Publish(new DisplayDailyOfferEvent(type, r));
                    }
                }
            }
            
            NotificationSystem.Publish(new OpenShopEvent());
        }
        // _index starts at m_startIndex, and the first Update scrolls to that page.
        _cells = new List<ScalableCell>();
        _index = m_startIndex;
        NotificationSystem.Subscribe(this);
        if (m_displayBundle)
        {
            Popup.Display(Bloop.Game.Data.m_bundle, true);
        }
    }

    public void HandleEvent(ClaimRewardEvent p_event)
    {
        ClearCells();
        _init = false;
    }

    public void HandleEvent(Bloop.VIPUpdateEvent p_event)
    {
        ClearCells();
        _init = false;
    }

    public void HandleEvent(NotEnoughCurrencyEvent p_event)
    {
        m_horizontalScrollSnap.GoToScreen(6, true);
    }

    public void HandleEvent(DailyOfferUpdateEvent p_event)
    {
        ClearCells();
        _init = false;
    }

    void ClearCells()
    {
        // Children are detached before Destroy, which is deferred to the end of the frame, so they
        // no longer count as children of m_root.
        _cells.Clear();
        for (int i = m_root.childCount - 1; i >= 0; --i)
        {
            var child = m_root.GetChild(i);
            child.SetParent(null);
            Destroy(child.gameObject);
        }
    }

    void OnEnable()
    {
        // After the first build, re-enabling the shop calls UpdateCurrent on the current page,
        // which plays the scroll sound.
        if (_init)
        {
            UpdateCurrent(m_horizontalScrollSnap.CurrentPage);
        }
    }

    void UpdateDisplay()
    {
        if (m_root != null)
        {
            ClearCells();
            SkinSetting skin;
            TokenData token;
            RewardSystem.RandomDaily(out skin, out token);
            int count = 0;
            for (int i = 0; i < Bloop.Game.Data.m_shopItems.Count; ++i)
            {
                var item = Bloop.Game.Data.m_shopItems[i];
                // Coming from SceneGame, only GameCurrency items are listed.
                if (SceneSystem.LastScene != "SceneGame" || item.m_type == ShopItemType.GameCurrency)
                {
                    // Because && binds tighter than ||, ordinary items always show, Daily only
                    // when a daily skin or token exists, and Bundle only for users who are not
                    // VIP.
                    if (item.m_type != ShopItemType.Daily && item.m_type != ShopItemType.Bundle || 
                        (item.m_type == ShopItemType.Daily && (skin != null || token != null)) || 
                        (item.m_type == ShopItemType.Bundle && !Bloop.Game.User.m_vip))
                    {
                        var go = Instantiate(item.m_prefab);
                        go.transform.localPosition = Vector3.zero;

                        m_horizontalScrollSnap.AddChild(go);
                        var display = go.GetComponent<ShopItemDisplay>();

                        if (display != null)
                        {
                            display.SetShopItem(item);
                        }

                        // Every shown prefab needs a ScalableCell. m_index counts the shown items
                        // only, not positions in m_shopItems.
                        var cell = go.GetComponent<ScalableCell>();
                        cell.m_index = count;
                        _cells.Add(cell);
                        ++count;
                    }
                }
            }

            // The scroll positions are refreshed before each cell reads its reference position by
            // index.
            m_horizontalScrollSnap.RefreshPos();
            for (int i = 0; i < _cells.Count; ++i)
            {
                _cells[i].SetPosRef(m_horizontalScrollSnap.GetPositionFromIndex(_cells[i].m_index));
            }
        }
    }

    void Update()
    {
        if (m_root != null)
        {
            if (!_init)
            {
                _init = true;
                UpdateDisplay();
                m_horizontalScrollSnap.GoToScreen(_index, false);
                UpdateCurrent(_index);
            }
            else if (_index != m_horizontalScrollSnap.CurrentPage)
            {
                UpdateCurrent(m_horizontalScrollSnap.CurrentPage);
            }

            for (int i = 0; i < _cells.Count; ++i)
            {
                var cell = _cells[i];
                // Every frame, each cell is given m_root's current local position.
                cell.SetPosRef(m_root.localPosition);
            }
        }
    }

    void UpdateCurrent(int p_newIndex)
    {
        if (m_root != null)
        {
            AudioSystem.PlaySFX("UIScrollStep");
            _index = p_newIndex;
        }
    }

    public void BuyProduct(string p_productId)
    {
        IAPSystem.BuyProduct(p_productId);
    }
}
