/*
 * The menu's jobs through the example's SceneMenu and prefabs: reward chest, shop, skin collection,
 * leagues and top players, free gift, admin panel, offline popup; then the rules they rest on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bloop;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test begins with Boot or Play.Boot, which reset the host and delete the saved profile, so
/// no test relies on what an earlier one left behind.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Records, in order of arrival, the published events that the tests check. Each HandleEvent
    /// overload names one event type to keep.
    /// </summary>
    private class Events
    {
        /// <summary>
        /// All event types share one list, so Count and Last filter it by type.
        /// </summary>
        public readonly List<object> m_all = new List<object>();
        public void HandleEvent(ClaimRewardEvent p_event) => m_all.Add(p_event);
        public void HandleEvent(NewSkinEvent p_event) => m_all.Add(p_event);
        public void HandleEvent(DisplayDailyOfferEvent p_event) => m_all.Add(p_event);
        public void HandleEvent(NotEnoughCurrencyEvent p_event) => m_all.Add(p_event);
        public void HandleEvent(DailyOfferUpdateEvent p_event) => m_all.Add(p_event);
        public void HandleEvent(VIPUpdateEvent p_event) => m_all.Add(p_event);
        public void HandleEvent(PurchaseEvent p_event) => m_all.Add(p_event);
        public void HandleEvent(SkinSelectionEvent p_event) => m_all.Add(p_event);
        public int Count<T>() => m_all.OfType<T>().Count();
        /// <summary>
        /// Enumerable.Last throws when no event of that type was recorded, so a missing event fails
        /// the test here.
        /// </summary>
        public T Last<T>() => m_all.OfType<T>().Last();
    }

    // Boots to the menu, lets p_setup change the profile or data before the menu starts, runs its first frame.
    private static Events Boot(Action p_setup = null)
    {
        // The order matters. p_setup runs after the boot and before the subscription, so events it
        // raises are not recorded. The single frame runs after the subscription, so events the
        // menu raises on start (the daily offer announcement) are recorded.
        Play.Boot();
        p_setup?.Invoke();
        Events l_events = new Events();
        NotificationSystem.Subscribe(l_events);
        Host.Frame();
        return l_events;
    }

    /// <summary>
    /// Loads the scene through SceneSystem and lets half a second pass. Unlike Play.Scene, it does
    /// not wait for the scene to become active.
    /// </summary>
    private static void Reload(string p_scene = "SceneMenu")
    {
        SceneSystem.Load(p_scene);
        Host.Run(0.5f);
    }

    /// <summary>
    /// Returns every child of the shop's root in sibling order. A child without a ShopItemDisplay
    /// gives a null entry.
    /// </summary>
    private static ShopItemDisplay[] Cells()
    {
        Transform l_root = Play.Find<Shop>().m_root;
        return Enumerable.Range(0, l_root.childCount).Select(i => l_root.GetChild(i).GetComponent<ShopItemDisplay>()).ToArray();
    }

    // The shop cell by its title (the daily offer's is empty).
    private static ShopItemDisplay Cell(string p_name) => Array.Find(Cells(), c => c.m_name.text == p_name);

    // Opens the chest popup as its openers do (GameOver after a race goal, the shop's chest cells).
    private static void Chest(Rarity p_type, bool p_auto)
    {
        // The type and the auto flag are set on the component of Game.Data.m_reward itself, before
        // that same object is passed to Popup.Display.
        RewardController l_chest = Game.Data.m_reward.GetComponent<RewardController>();
        l_chest.m_type = p_type;
        l_chest.m_auto = p_auto;
        Popup.Display(Game.Data.m_reward, true);
    }

    [Fact]
    public void RewardChest_GrantsASkinOrATokenOfItsRarityCountsItAndCloses()
    {
        Events l_events = Boot(() =>
        {
            // 60 league points reach the last league (Crystal, threshold 60, as the league test
            // shows), so legendary rewards are open. Skins 2 and 6 are owned before the menu
            // starts.
            Game.User.m_leaguePoint = 60;
            Game.AddSkin(2);
            Game.AddSkin(6);
        });
        Chest(Rarity.Legendary, true);
        Host.Run(0.1f);
        // A skin that is won is appended to m_skins, so the last entry is the chest's reward.
        int l_skin = Game.User.m_skins.Last();
        Assert.Contains(l_skin, new[] { 5, 8 });
        Assert.Equal(l_skin, l_events.Last<NewSkinEvent>().m_id);
        Assert.Equal(l_skin, Play.Find<RewardDisplay>().m_skin.m_id);
        // A Legendary chest raises m_rewardEpicCounter. One chest gives one ClaimRewardEvent.
        Assert.Equal((1, 1, 1), (Game.User.m_rewardCounter, Game.User.m_rewardEpicCounter, l_events.Count<ClaimRewardEvent>()));
        // An auto chest closes by itself within 0.1 s.
        Assert.Null(Play.Find<RewardController>());

        // The race chest, all common skins owned: a token, once its button is pressed; then a new race.
        Race l_race = Game.User.m_race;
        // Setting the progression to the goal completes the race. After the chest opens, a new
        // Race object is expected (checked below).
        l_race.m_progression = l_race.m_goal;
        // Tokens are summed over every entry, because the drawn token may belong to any skin or
        // power.
        int l_tokens = Game.User.m_tokens.Sum(t => t.m_count);
        Chest(Rarity.Common, false);
        Host.Run(0.1f);
        // A chest that is not auto grants nothing until Open is called, so the counter is still 1.
        Assert.Equal(1, Game.User.m_rewardCounter);
        Play.Find<RewardController>().Open();
        Host.Frame();
        Assert.Equal(l_tokens + 1, Game.User.m_tokens.Sum(t => t.m_count));
        // The shown power name must be looked-up text, not an empty string and not a raw "power."
        // key.
        Assert.Contains(Object.FindObjectsOfType<PowerDisplay>(), p => p.m_name.text.Length > 0 && !p.m_name.text.StartsWith("power."));
        // Four skins: the starting skin 1, skins 2 and 6, and the legendary skin. The common chest
        // added no skin.
        Assert.Equal(4, Game.User.m_skins.Count);
        // The counters read 2 rewards, 1 common and 2 claims, and there is still only one
        // NewSkinEvent.
        Assert.Equal((2, 1, 2, 1), (Game.User.m_rewardCounter, Game.User.m_rewardCommonCounter, l_events.Count<ClaimRewardEvent>(), l_events.Count<NewSkinEvent>()));
        Assert.NotSame(l_race, Game.User.m_race);
        Assert.Null(Play.Find<RewardController>());

        // Nothing common left to win: the race chest draws from the next rarity up.
        Game.User.m_tokens.ForEach(t => t.m_count = TokenData.Max(t.m_skinId, t.m_indexPower));
        Chest(Rarity.Common, false);
        Host.Run(0.1f);
        Play.Find<RewardController>().Open();
        // No frame runs after Open, so the grant happens inside the Open call.
        Assert.Equal(Rarity.Rare, Game.Data.m_skins.Find(s => s.m_id == Game.User.m_skins.Last()).m_rarity);
    }

    [Fact]
    public void Shop_AnnouncesTheDailyOfferOncePerPeriodAndListsTheItemsThatApply()
    {
        // Cleared before booting so that the first menu frame counts as a new period and announces
        // the offer.
        Game.m_lastDailyCheck = 0;
        Events l_events = Boot();
        // Drawing again in the same period gives the same result (see the RewardSystem test), so
        // this reveals which kind the menu announced.
        RewardSystem.RandomDaily(out SkinSetting l_skin, out TokenData l_token);
        Assert.Equal(l_skin != null ? "skin" : "token", l_events.Last<DisplayDailyOfferEvent>().m_type);
        // Six cells in order: the daily offer (empty title), the three chests, the VIP pass, then
        // the 500-coin pack.
        Assert.Equal(new[] { "", "Common", "Rare", "Legendary", "VIP PASS", "500" }, Cells().Select(c => c.m_name.text));
        Assert.Equal("100", Cell("Common").m_price.text);
        // No rare or legendary skin is left to win in the first league.
        Assert.Equal(new[] { true, true, false, false, true, true }, Cells().Select(c => c.m_buttonDisplay.m_button.interactable));

        // A reload within the same period must not announce the offer a second time.
        Reload();
        Assert.Equal(1, l_events.Count<DisplayDailyOfferEvent>());
    }

    [Fact]
    public void Shop_SpendsCoinsOnAChestAndTheDailyOfferButNotCoinsTheUserLacks()
    {
        // With 150 coins, a common chest at 100 leaves 50. A second chest is then unaffordable.
        Events l_events = Boot(() => Game.User.m_currency = 150);
        Cell("Common").BuyProduct();
        RewardController l_chest = Play.Find<RewardController>();
        Assert.True(l_chest.m_auto && l_chest.m_type == Rarity.Common);
        Assert.Equal(50, Game.User.m_currency);
        // Lets the auto chest close before the next purchase.
        Host.Run(0.1f);

        Cell("Common").BuyProduct();
        // The failed purchase raises NotEnoughCurrencyEvent, takes no coins and opens no chest.
        Assert.Equal(1, l_events.Count<NotEnoughCurrencyEvent>());
        Assert.Equal(50, Game.User.m_currency);
        Assert.Null(Play.Find<RewardController>());

        Game.User.m_currency = 5000;
        NetworkSystem.TimeDiffMinutes = 0; // the daily offer needs the clock in time with the server
        RewardSystem.RandomDaily(out SkinSetting l_skin, out TokenData l_token);
        // The token's count is read before buying, so the token case can check for exactly one
        // more.
        int l_count = l_token?.m_count ?? 0;
        // The price is a skin's Price: either the drawn skin's or, for a token, that of the skin
        // it belongs to.
        int l_price = (l_skin ?? Game.Data.m_skins.Find(s => s.m_id == l_token.m_skinId)).Price;
        ShopItemDisplay l_daily = Cell("");
        l_daily.BuyDaily();
        Assert.Equal(5000 - l_price, Game.User.m_currency);
        Assert.True(l_skin != null ? Game.HasSkin(l_skin.m_id) : l_token.m_count == l_count + 1);
        Assert.True(DailyOfferSystem.Bought);
        Assert.Equal(1, l_events.Count<DailyOfferUpdateEvent>());
        Host.Frame();
        // UnityEngine.Object overloads ==, so a destroyed cell compares equal to null. Assert.Null
        // would not see that. After a frame the cell has been rebuilt and shows the out-of-stock
        // text.
        Assert.True(l_daily == null);
        Assert.Equal(LanguageManager.GetStringForKey("shop.outofstock"), Cell("").m_price.text);
    }

    [Fact]
    public void Shop_GrantsPacksAndVipOnlyForPaidPurchases_AndRestoresNothing()
    {
        RestorePurchase l_restore = null;
        Events l_events = Boot(() => l_restore = Play.Find<RestorePurchase>());
        // UnityEngine.Object equality again: the object found during setup is expected to be
        // destroyed once the menu runs.
        Assert.True(l_restore == null); // its button is for iOS only
        Cell("500").BuyProduct();
        Cell("VIP PASS").BuyProduct();
        l_restore.Reset();
        // With no approver, neither product grants coins or VIP, Reset restores nothing, and no
        // PurchaseEvent is raised.
        Assert.Equal((0, false, 0), (Game.User.m_currency, Game.User.m_vip, l_events.Count<PurchaseEvent>()));

        // PaymentApprover is static, so the finally block clears it. Otherwise every later test
        // would see purchases approved.
        StandardPurchasingModule.PaymentApprover = p => true;
        try
        {
            Cell("500").BuyProduct();
            Assert.Equal(500, Game.User.m_currency);
            Assert.Equal("500", Play.Find<RewardDisplay>().m_amount.text);
            Cell("VIP PASS").BuyProduct();
            Assert.True(Game.User.m_vip);
            // The pack gave 500, and the VIP pass brings the total to 1500 with two purchases
            // counted.
            Assert.Equal((1500, 2, 1), (Game.User.m_currency, Game.User.m_purchaseCount, l_events.Count<VIPUpdateEvent>()));
            Host.Frame();
            // Once VIP is owned, its cell is no longer listed after a frame.
            Assert.Null(Cell("VIP PASS"));
        }
        finally
        {
            StandardPurchasingModule.PaymentApprover = null;
        }
    }

    [Fact]
    public void Collection_PutsOwnedSkinsFirstRecyclesItsCellsSelectsAndRebuilds()
    {
        Events l_events = Boot(() =>
        {
            // Four more skins than cells, so that cells move between holders.
            for (int i = 9; i <= 12; i++)
            {
                Game.Data.m_skins.Add(new SkinSetting { m_id = i });
            }
            Game.AddSkin(5);
        });
        Collection l_collection = Play.Find<Collection>();
        Transform l_root = l_collection.m_root;
        // Returns the cell under holder i, or null when that holder has none.
        Func<int, CollectionCell> l_cell = i => l_root.GetChild(i).GetComponentInChildren<CollectionCell>();

        // The profile is deleted first, so its reappearance proves that selecting a skin saves.
        File.Delete(Play.ProfilePath);
        // Owned skins come first, so holder 0 holds skin 1 and holder 1 holds skin 5.
        l_cell(1).Select();
        Assert.Equal(5, Game.User.m_skinSelected);
        Assert.Equal(5, l_events.Last<SkinSelectionEvent>().m_setting.m_id);
        Assert.True(File.Exists(Play.ProfilePath));
        // Holder 2 holds an unowned skin. Selecting it changes nothing and raises no event.
        l_cell(2).Select();
        Assert.Equal((5, 1), (Game.User.m_skinSelected, l_events.Count<SkinSelectionEvent>()));

        l_collection.m_horizontalScrollSnap.GoToScreen(10, false);
        Host.Frame();
        // With page 10 shown, holders 0 to 3 are empty and holders 4 to 11 each hold one of the 8
        // recycled cells.
        Assert.Equal("000011111111", string.Concat(Enumerable.Range(0, 12).Select(i => l_root.GetChild(i).childCount)));
        Assert.Equal(11, l_cell(11).m_index);
        Assert.Equal(8, Object.FindObjectsOfType<CollectionCell>().Length);

        l_collection.m_horizontalScrollSnap.GoToScreen(0, false);
        Host.Frame();
        Game.AddSkin(8);
        // The event is published by hand after AddSkin, which is what makes the collection
        // rebuild.
        NotificationSystem.Publish(new NewSkinEvent(SkinUnlockType.Reward, 8));
        Host.Run(0.1f);
        // The rebuild keeps 12 holders and 8 cells. Owned skins 1, 5 and 8 now fill holders 0 to
        // 2, so holder 2 selects skin 8.
        Assert.Equal(12, l_root.childCount);
        Assert.Equal(8, Object.FindObjectsOfType<CollectionCell>().Length);
        l_cell(2).Select();
        Assert.Equal(8, Game.User.m_skinSelected);
    }

    [Fact]
    public void LeaguePanel_ShowsEveryLeagueFromTheCurrentOneAndTheTopPlayersAboveTheLast()
    {
        Boot(() =>
        {
            Game.Data.m_leaderboardIOS = "menu-tests";
            SocialGameSystem.ReportScore(60, "menu-tests");
            // A stale entry is added before the menu starts, to show that the panel replaces the
            // list rather than appending to it.
            SocialGameSystem.TopPlayers.Add(new LeaderboardUser("stale", 1, 1));
            Game.User.m_leaguePoint = 35;
        });
        LeaguePanel l_panel = Play.Find<LeaguePanel>();
        Assert.Equal(new[] { "Bronze 0", "Silver 9", "Gold 30", "Crystal 60" }, Enumerable.Range(0, l_panel.m_root.childCount)
            .Select(i => l_panel.m_root.GetChild(i).GetComponent<LeagueDataDisplay>()).Select(d => d.m_name.text + " " + d.m_threshold.text));
        // 35 points lie between the Gold threshold (30) and the Crystal threshold (60), so the
        // panel opens on page 2.
        Assert.Equal(2, l_panel.m_horizontalScrollSnap.CurrentPage);
        Assert.Empty(SocialGameSystem.TopPlayers);

        // Only after 75 is reported and the menu reloads does the list hold one entry with that
        // score, rank 1 and the name "Player".
        SocialGameSystem.ReportScore(75, "menu-tests");
        Reload();
        LeaderboardUser l_top = Assert.Single(SocialGameSystem.TopPlayers);
        Assert.Equal((75, 1, "Player"), (l_top.m_score, l_top.m_rank, l_top.m_name));
    }

    [Fact]
    public void Gift_ClaimsCoinsBySchedule_DoubledForVip()
    {
        Boot();
        // The menu's gift button is the Popup whose m_popup is the gift prefab.
        Popup l_button = Array.Find(Object.FindObjectsOfType<Popup>(), p => p.m_popup == Game.Data.m_gift);
        // The time is taken before claiming. The ranges below leave a few seconds for the
        // one-second runs and for rounding.
        int l_now = Utils.Timestamp();
        l_button.DisplayPopup();
        Host.Run(1f);
        // The first claim gives 25 coins, and the next gift becomes available 600 s later.
        Assert.Equal(25, Game.User.m_currency);
        Assert.InRange(Game.User.m_nextGiftTimestamp - l_now, 600, 602);
        Assert.Equal("25", Play.Find<RewardDisplay>().m_amount.text);
        Assert.Null(Play.Find<GiftController>());

        // The reward display is closed before the second claim.
        Play.Find<RewardDisplay>().Close();
        Game.User.m_vip = true;
        l_button.DisplayPopup();
        Host.Run(1f);
        // The VIP claim gives 20 (25 + 20 = 45), the counter reaches 2, and the next gift moves to
        // 14400 s later.
        Assert.Equal((45, 2), (Game.User.m_currency, Game.User.m_giftCounter));
        Assert.InRange(Game.User.m_nextGiftTimestamp - l_now, 14400, 14403);
        Assert.Equal("20", Play.Find<RewardDisplay>().m_amount.text);
    }

    [Fact]
    public void AdminPanel_UnlocksAllAddsCoinsResetsAndStaysOnAnUnknownScene()
    {
        Boot();
        ResetData l_admin = Play.Find<ResetData>();
        // The admin panel starts hidden, yet its methods are called directly.
        Assert.False(l_admin.m_adminPanel.activeSelf);
        l_admin.UnlockAll();
        Assert.Equal(Game.Data.m_skins.Count, Game.User.m_skins.Count);
        Assert.All(Game.Data.m_skins, s => Assert.True(Game.HasPower(s, 1) && Game.HasPower(s, 2)));
        l_admin.AddCurrency();
        // The coins go from 0 to 5000.
        Assert.Equal(5000, Game.User.m_currency);

        // Console output is captured to read the scene error. The finally block restores it even
        // if Minigame throws.
        TextWriter l_console = Console.Out;
        StringWriter l_log = new StringWriter();
        Console.SetOut(l_log);
        try
        {
            l_admin.Minigame();
            Host.Run(0.5f);
        }
        finally
        {
            Console.SetOut(l_console);
        }
        Assert.Contains("Error: Scene 'SceneMinigame'", l_log.ToString());
        // Loading the missing scene leaves the menu, and so this object, in place.
        Assert.True(l_admin != null);

        l_admin.Reset();
        Host.Run(0.5f);
        // Reset leaves a profile with no coins and only skin 1. The menu reloads, which destroys
        // the old panel and creates a new one.
        Assert.Equal((0, 1), (Game.User.m_currency, Game.User.m_skins.Single()));
        Assert.True(l_admin == null);
        Assert.Equal("SceneMenu", Host.ActiveScene);
        Assert.NotNull(Play.Find<ResetData>());
    }

    [Fact]
    public void OfflinePopup_ShowsItsTitleAndContinueClosesIt_OrLeavesTheGame()
    {
        Boot();
        OfflineMode l_popup = Popup.Display(UISystem.Settings.m_popupOffline).GetComponent<OfflineMode>();
        // The title is checked after a frame.
        Host.Frame();
        Assert.Equal(LanguageManager.GetStringForKey("info.notauthenticated"), l_popup.m_title.text);
        l_popup.Continue();
        Host.Frame();
        Assert.True(l_popup == null);
        // Popup.count is zeroed by Play.Boot and returns to 0 once the popup closes.
        Assert.Equal(0, Popup.count);

        Reload("SceneGame");
        l_popup = Popup.Display(UISystem.Settings.m_popupOffline).GetComponent<OfflineMode>();
        l_popup.m_forceQuit = true;
        l_popup.Continue();
        // In SceneGame with m_forceQuit set, Continue must bring the menu back within 2 s.
        Assert.True(Host.RunUntil(() => Host.ActiveScene == "SceneMenu", 2f));
    }

    [Fact]
    public void RewardSystem_LeavesToWinLackingSkinsOfUnlockedLeaguesAndLockedTokens_OneDailyDrawAPeriod()
    {
        // Boots without running a frame. The checks call RewardSystem directly.
        Play.Boot();
        Assert.True(RewardSystem.RewardAvailable(Rarity.Common));
        // A fresh profile sits in the first league, where no rare reward is open.
        Assert.False(RewardSystem.RewardAvailable(Rarity.Rare));
        RewardSystem.RandomDaily(out SkinSetting l_skin, out TokenData l_token);
        RewardSystem.RandomDaily(out SkinSetting l_skin2, out TokenData l_token2);
        // Two draws in one period give the same result, and the result holds a skin or a token.
        Assert.True(l_skin == l_skin2 && l_token == l_token2 && (l_skin != null || l_token != null));

        Game.User.m_leaguePoint = 60;
        Assert.True(RewardSystem.RewardAvailable(Rarity.Rare));
        Game.Data.m_skins.ForEach(Game.AddSkin);
        // With every skin owned and each token count at 4, the assertion shows that no rarity has
        // anything left to win.
        Game.User.m_tokens.ForEach(t => t.m_count = 4);
        // A frame lets the shop rebuild without its daily offer.
        Host.Frame();
        Assert.False(RewardSystem.RewardAvailable(Rarity.Common) || RewardSystem.RewardAvailable(Rarity.Rare) || RewardSystem.RewardAvailable(Rarity.Legendary));
        Assert.Null(Cell("")); // the shop lists no daily offer

        TokenData l_locked = Game.User.m_tokens.Find(t => t.m_skinId == 7 && t.m_indexPower == 2);
        l_locked.m_count = 0;
        // Clearing the one token for skin 7, power 2 reopens Rare but not Legendary. The next
        // daily draw returns that exact token and no skin.
        Assert.True(RewardSystem.RewardAvailable(Rarity.Rare));
        Assert.False(RewardSystem.RewardAvailable(Rarity.Legendary));
        RewardSystem.RandomDaily(out l_skin, out l_token);
        Assert.Null(l_skin);
        Assert.Same(l_locked, l_token);
    }

    [Fact]
    public void HorizontalScrollSnap_PagesOnePageWidthApart_CellsShrinkWithDistance()
    {
        Boot();
        HorizontalScrollSnap l_snap = Play.Find<LeaguePanel>().m_horizontalScrollSnap;
        Transform l_content = l_snap.m_content;
        // Child 1 sits at x = 600, so pages are 600 apart. Page 2 places the content at -2 × 600 =
        // -1200.
        Assert.Equal(600f, l_content.GetChild(1).localPosition.x);
        Assert.Equal(-1200f, l_snap.GetPositionFromIndex(2).x);

        l_snap.GoToScreen(2, true);
        Host.Frame();
        // The animated move has not reached page 2 after one frame. It does after a second, within
        // 0.5 of -1200.
        Assert.Equal(0, l_snap.CurrentPage);
        Host.Run(1f);
        Assert.Equal(2, l_snap.CurrentPage);
        Assert.Equal(-1200f, l_content.localPosition.x, 0.5f);
        // The centred page has scale 1; every other page has scale 0.8.
        Assert.Equal(new[] { 0.8f, 0.8f, 1f, 0.8f }, Enumerable.Range(0, 4).Select(i => (float)Math.Round(l_content.GetChild(i).localScale.x, 2)));

        l_snap.GoToScreen(9, false);
        // Index 9 is clamped to the last of the four pages, 3.
        Assert.Equal(3, l_snap.CurrentPage);
        ScalableCell l_cell = l_content.GetChild(1).GetComponent<ScalableCell>();
        // A reference at -900 puts child 1 (at 600) 300 away, half a page. Its scale is expected
        // at 0.9, between 1 at the centre and 0.8 a page away.
        l_cell.SetPosRef(new Vector3(-900f, 0f, 0f));
        Assert.Equal(0.9f, l_cell.transform.localScale.x, 0.001f);
    }
}
