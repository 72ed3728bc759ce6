/*
 * Keeps one persistent game object that owns the player's save: it holds the UserData and the
 * lazily loaded GameData as statics, loads and decrypts the save on the first Awake, and
 * re-encrypts and writes it on pause and after the events it is subscribed to. Purchase, ad,
 * game-over and other notifications arrive through the HandleEvent overloads, which update user
 * counters or grant rewards and then save. Static helpers add skins with their tokens, query power
 * unlocks and league gates, show unlock popups, and compute a difficulty value from recent
 * league-point changes. Data and the skin helpers need the first instance to have run Awake.
 */
using System.IO;
using UnityEngine;
using Facebook.Unity;
using System;
using Random = System.Random;

namespace Bloop
{
    /// <summary>
    /// Carries no data; published after a bundle purchase grants VIP status.
    /// </summary>
    public class VIPUpdateEvent
    {

    }

    public class Game : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Game to wake; later copies destroy themselves, so one instance survives
        /// across scene loads.
        /// </summary>
        private static Game Instance;
        /// <summary>
        /// Static so the helpers can reach it without an instance; ResetUser replaces it wholesale.
        /// </summary>
        private static UserData _user;
        private GameData _data;
        public static UserData User
        {
            get
            {
                return _user;
            }
        }
        public static GameData Data
        {
            get
            {
                // Loads the GameData asset from Resources on first access and caches it; throws if
                // no Game has woken, because Instance is read first.
                if (Instance._data == null)
                {
                    Instance._data = Resources.Load<GameData>("GameData");
                }
                return Instance._data;
            }
        }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                Application.targetFrameRate = 60;
                DontDestroyOnLoad(gameObject);
                NotificationSystem.Subscribe(this);
                // A fresh UserData is created before loading because FromJsonOverwrite fills an
                // existing object; fields absent from the save keep these defaults.
                _user = new UserData();
                LoadUser();
                FB.Init(null, null, null);
                // Race and language setup run only after the save has been loaded.
                RaceSystem.RefreshRace();
                LanguageManager.Init();
            }
            else
            {
                // A second Game removes its whole GameObject, not just this component.
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Set by UserData.AddLeaguePoint when the current league changes.
        /// </summary>
        public static bool m_animationLeagueUnlocked = false;
        public static int m_lastDailyCheck = 0;
        /// <summary>
        /// Prefers the file at UserData.Path and falls back to the keychain value; a null or empty
        /// result leaves the current _user untouched, and decrypted JSON overwrites only the fields
        /// it contains.
        /// </summary>
        public static void LoadUser()
        {
            string _data = string.Empty;
            if (File.Exists(UserData.Path))
            {
                _data = File.ReadAllText(UserData.Path);
            }
            else
            {
                _data = KeychainWrapper.GetValue("save");
            }
            if (!string.IsNullOrEmpty(_data))
            {
                string _save = CryptoSystem.Decryption(_data);
                JsonUtility.FromJsonOverwrite(_save, _user);
            }
        }

        /// <summary>
        /// Replaces the user with defaults, refreshes race state and immediately overwrites the
        /// save.
        /// </summary>
        public static void ResetUser()
        {
            _user = new UserData();
            RaceSystem.RefreshRace();
            SaveUser();
        }

        /// <summary>
        /// Writes the same encrypted JSON both to the file and to the keychain under the key that
        /// LoadUser reads.
        /// </summary>
        public static void SaveUser()
        {
            if(File.Exists(UserData.Path))
            {
                File.Delete(UserData.Path);
            }
            string _data = JsonUtility.ToJson(_user);
            string _save = CryptoSystem.Encryption(_data);
            File.WriteAllText(UserData.Path, _save);
            KeychainWrapper.SetValue(_save, "save");
        }

        /// <summary>
        /// Saves when the app goes to the background; resuming does nothing.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                SaveUser();
            }
        }

        public static void AddSkin(int p_skinId)
        {
            // Looks the setting up by id; an unknown id gives null, which the overload below
            // ignores.
            SkinSetting _setting = Data.m_skins.Find(delegate (SkinSetting s) { return (s.m_id == p_skinId); });
            AddSkin(_setting);
        }

        public static void AddSkin(SkinSetting p_setting)
        {
            // Adding a skin that is already owned does nothing, so its tokens are never
            // duplicated.
            if (Instance != null && p_setting != null && !HasSkin(p_setting.m_id))
            {
                _user.m_skins.Add(p_setting.m_id);
                //WARNING : WE ASSUME THAT SKINS NEED 3 TOKENS
                _user.m_tokens.Add(new TokenData(p_setting.m_id, 0));
                // Tokens for power indexes 0, 1 and 2 each start at count 0; TokenData.Max decides
                // how many counts each one needs.
                _user.m_tokens.Add(new TokenData(p_setting.m_id, 1));
                _user.m_tokens.Add(new TokenData(p_setting.m_id, 2));
                SaveUser();
            }
        }

        public static bool HasSkin(int p_skinId)
        {
            return (_user.m_skins.Contains(p_skinId));
        }

        /// <summary>
        /// Returns the league-point threshold that gates the skin: 0 when the player has reached it
        /// or no league lists the skin, otherwise the threshold. Only the first league in list
        /// order that lists the skin counts; e.g. threshold 200 with 150 points returns 200.
        /// </summary>
        public static int AvailableSkin(int p_skinId)
        {
            int _leaguePoint = 0;
            //Search skin in league to find threshold
            for(int l = 0; l < Data.m_leagues.Count; l++)
            {
                League _league = Data.m_leagues[l];
                if(_league.m_unlockedSkinId.Contains(p_skinId))
                {
                    if(User.m_leaguePoint >= _league.m_threshold)
                    {
                        _leaguePoint = 0;
                    }
                    else
                    {
                        _leaguePoint = _league.m_threshold;
                    }
                    break;
                }
            }

            return _leaguePoint;
        }

        /// <summary>
        /// Resolves the token and setting by id, then defers to the three-argument overload; a
        /// missing token or skin counts as locked.
        /// </summary>
        public static bool HasPower(int p_skinId, int p_power)
        {
            TokenData _token = _user.m_tokens.Find(delegate (TokenData t) { return (t.m_skinId == p_skinId && t.m_indexPower == p_power); });
            SkinSetting _skin = Data.m_skins.Find(delegate (SkinSetting s) { return (s.m_id == p_skinId); });
            return HasPower(_skin, _token, p_power);
        }

        public static bool HasPower(SkinSetting p_setting, int p_power)
        {
            TokenData _token = _user.m_tokens.Find(delegate (TokenData t) { return (t.m_skinId == p_setting.m_id && t.m_indexPower == p_power); });
            return HasPower(p_setting, _token, p_power);
        }

        public static bool HasPower(SkinSetting p_setting, TokenData p_token, int p_power)
        {
            bool _power = false;
            if (p_token != null && p_setting != null)
            {
                // Unlocked compares the token's count with TokenData.Max for its skin and power.
                _power = p_token.Unlocked;
            }
            return _power;
        }


        public void HandleEvent (PurchaseEvent p_event)
        {
            // Matching is by substring and pack is checked first, so an id containing both words
            // is treated as a pack.
            if(p_event.m_id.Contains("pack"))
            {
                ShopItem _item = Data.m_shopItems.Find(delegate (ShopItem i) { return (i.m_itemId == p_event.m_id); });
                if (_item != null)
                {
                    // The reward prefab's display is configured before Popup.Display shows it.
                    RewardDisplay _display = Data.m_rewardCurrency.GetComponent<RewardDisplay>();
                    _display.m_forceClose = true;
                    _display.m_freeReward = false;
                    _display.SetReward(_item.m_amount);
                    Popup.Display(Data.m_rewardCurrency, true);
                    User.AddCurrency(_item.m_amount);
                    NotificationSystem.Publish(new CurrencyUpdateEvent());
                }
                // The purchase count still rises and the save still happens when no shop item
                // matches.
                User.m_purchaseCount += 1;
                SaveUser();
            }
            else if(p_event.m_id.Contains("bundle"))
            {
                // VIP is granted once; a later bundle purchase changes nothing, not even the
                // purchase count.
                if (!User.m_vip)
                {
                    User.m_vip = true;
                    RewardDisplay _display = Data.m_rewardCurrency.GetComponent<RewardDisplay>();
                    _display.m_forceClose = true;
                    _display.m_freeReward = false;
                    _display.SetReward(1000);
                    Popup.Display(Data.m_rewardCurrency, true);
                    User.AddCurrency(1000);
                    NotificationSystem.Publish(new CurrencyUpdateEvent());
                    NotificationSystem.Publish(new VIPUpdateEvent());
                    User.m_purchaseCount += 1;
                    SaveUser();
                }    
            }
        }

        public void HandleEvent(WatchAdEvent p_event)
        {
            User.m_adWatchCount++;
            SaveUser();
        }

        public void HandleEvent(PurchaseCurrencyEvent p_event)
        {
            SaveUser();
        }

        public void HandleEvent(GameOverEvent p_event)
        {
            // The forced ad is requested before the counters update and the save.
            if (p_event.m_displayForcedAd) AdSystem.DisplayAdSkippableVideo();
            User.m_gameCounter++;
            User.m_playTime += p_event.m_timer;
            SaveUser();
        }

        public void HandleEvent (SkinSelectionEvent p_event)
        {
            SaveUser();
        }

        public void HandleEvent (NewSkinEvent p_event)
        {
            SaveUser();
        }

        public void HandleEvent (CurrencyUpdateEvent p_event)
        {
            // Currency changes during play are not saved here; only those made after game over
            // are.
            if (GameController.IsGameOver)
            {
                SaveUser();
            }
        }

        public void HandleEvent (RaceUpdateEvent p_event)
        {
            SaveUser();
        }

        public void HandleEvent (AudioMuteEvent p_event)
        {
            SaveUser();
        }

        /// <summary>
        /// Shows the unlock popup for the skin, then grants it; AddSkin skips skins already owned.
        /// </summary>
        public static void UnlockSkin (SkinSetting p_setting)
        {
            if (p_setting != null)
            {
                AudioSystem.PlaySFX("Reward");
                GameObject _gift = Popup.Display(Data.m_skinUnlocked, true);
                _gift.GetComponent<RewardDisplay>().m_skin = p_setting;
                _gift.GetComponent<Canvas>().worldCamera = Camera.main;
                _gift.GetComponent<SkinSettingDisplay>().SetSetting(p_setting);
                _gift.GetComponent<SkinSettingDisplay>().SetState(SkinState.Victory);
                AddSkin(p_setting);
            }
        }

        public static void UnlockToken (TokenData p_token)
        {
            if (p_token != null)
            {
                AudioSystem.PlaySFX("Reward");
                // Increments the given token in place; nothing is saved here.
                p_token.m_count++;
                GameObject _powerPop = Popup.Display(Data.m_tokenUnlocked, true);
                _powerPop.GetComponent<Canvas>().worldCamera = Camera.main;
                _powerPop.GetComponent<PowerDisplay>().SetSkin(p_token.m_skinId, p_token.m_indexPower);
            }
        }

        /// <summary>
        /// Averages the league-point changes in the buffer, divides by 3, adds a league modifier
        /// running from -0.1 at 0 points to 0.25 at 350 or more, and clamps to 0..1. E.g. buffer
        /// [1, 2] at 0 points: 1.5 / 3 = 0.5, minus 0.1 gives 0.4. An empty buffer leaves only the
        /// modifier.
        /// </summary>
        public static float Difficulty
        {
            get
            {
                float _difficulty = 0.0f;
                for(int i = 0; i < _user.m_difficultyBuffer.Count; i++)
                {
                    _difficulty += (_user.m_difficultyBuffer[i] / (float)_user.m_difficultyBuffer.Count);
                }
                _difficulty = _difficulty / 3f;

                float _modifier = Mathf.Lerp(-0.1f, 0.25f, (User.m_leaguePoint / 350f));
                _difficulty = Mathf.Clamp01(_difficulty + _modifier);
                return _difficulty;
            }
        }
    }
}
