/*
 * Tests of the boot's systems: profile, sound, share, scene transitions, opponent names, stickers,
 * network status, popups and blur, store review; then the rules of NotificationSystem, PoolManager,
 * Curve and LanguageManager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Agens.Stickers;
using Bloop;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SystemTests
{
    /// <summary>
    /// Empty event types, used only to exercise dispatch by overload.
    /// </summary>
    private class Ping { }
    private class Pong { }

    /// <summary>
    /// A subscriber with a single overload that counts the events of type T it receives.
    /// </summary>
    private class Got<T>
    {
        public int m_count;
        public void HandleEvent(T p_event) { m_count++; }
    }

    /// <summary>
    /// A MonoBehaviour, so that one instance can be destroyed to test that destroyed subscribers
    /// are dropped.
    /// </summary>
    private class Listener : MonoBehaviour
    {
        public readonly List<string> m_got = new List<string>();
        public void HandleEvent(Ping p_event) { m_got.Add("ping"); }
        public void HandleEvent(Pong p_event) { m_got.Add("pong"); }
    }

    /// <summary>
    /// Decrypts the saved profile so tests can match JSON fragments such as "m_currency":1234.
    /// </summary>
    private static string Saved() => CryptoSystem.Decryption(File.ReadAllText(Play.ProfilePath));

    // Saves with the profile deleted first: tells whether the handler wrote it again.
    private static bool Saves(object p_event)
    {
        File.Delete(Play.ProfilePath);
        NotificationSystem.Publish(p_event);
        return File.Exists(Play.ProfilePath);
    }

    [Fact]
    public void Profile_NewWhenMissing_SavedEncrypted_LoadedBack_Reset()
    {
        // A new profile owns only skin 1 and holds three tokens for it.
        Play.Boot();
        Assert.Equal(new[] { 1 }, Game.User.m_skins);
        Assert.Equal(3, Game.User.m_tokens.Count(t => t.m_skinId == 1));

        Game.User.m_currency = 1234;
        Game.User.m_skins.Add(4);
        // Pausing the application writes the profile.
        Host.SendMessage(Play.Find<Game>().gameObject, "OnApplicationPause", true);
        Assert.Contains("\"m_currency\":1234", Saved());

        // The reboot reloads the saved currency and skins.
        Play.Boot(1, true);
        Assert.Equal(1234, Game.User.m_currency);
        Assert.Equal(new[] { 1, 4 }, Game.User.m_skins);
        // In the menu, mute and currency events each write the profile. In SceneGame a currency
        // update does not.
        Assert.True(Saves(new AudioMuteEvent()));
        Assert.True(Saves(new CurrencyUpdateEvent()));
        Play.Scene("SceneGame");
        Assert.False(Saves(new CurrencyUpdateEvent()));

        // ResetUser zeroes the currency, creates a new race and writes the profile straight away.
        Game.ResetUser();
        Assert.Equal(0, Game.User.m_currency);
        Assert.NotNull(Game.User.RaceCurrent);
        Assert.Contains("\"m_currency\":0", Saved());
    }

    [Fact]
    public void Sound_ByKey_MuteTogglesSaved_MutedDuringAds()
    {
        Play.Boot();
        AudioSystem l_audio = Play.Find<AudioSystem>();
        // An unknown key leaves the current music playing, so epic_mode is still the clip after
        // the third call.
        AudioSystem.PlayMusic("MusicGame");
        AudioSystem.PlayMusic("EpicMode");
        AudioSystem.PlayMusic("NoSuchKey");
        Assert.Equal("epic_mode", l_audio.m_music.clip.name);
        Assert.True(l_audio.m_music.isPlaying);
        Assert.Null(AudioDB.Get("NoSuchKey"));

        // A click on an AudioClick plays ui_ok, and instantiating DeathFx plays death, in that
        // order.
        Host.PointerDown(Play.Find<AudioClick>().gameObject);
        Object.Instantiate(Resources.Load<GameObject>("DeathFx"));
        Assert.Equal(new[] { "ui_ok", "death" }, l_audio.m_sfx.oneShots.Select(c => c.name));

        Mute[] l_mutes = Object.FindObjectsOfType<Mute>();
        Host.Frame();
        // Switching every Mute silences both music and SFX, and both flags are saved together.
        foreach (Mute l_mute in l_mutes) l_mute.SwitchMute();
        Assert.True(l_audio.m_music.mute);
        Assert.Contains("\"m_musicMute\":true,\"m_sfxMute\":true", Saved());
        int l_played = l_audio.m_sfx.oneShots.Count;
        // With SFX muted, PlaySFX adds no one-shot.
        AudioSystem.PlaySFX("UIOk");
        Assert.Equal(l_played, l_audio.m_sfx.oneShots.Count);

        // Unmuting only the music clears m_musicMute. A skippable ad still mutes the music while
        // it plays and restores it within a second.
        Array.Find(l_mutes, m => m.m_type == MuteType.Music).SwitchMute();
        Assert.False(Game.User.m_musicMute);
        AdSystem.DisplayAdSkippableVideo();
        Assert.True(l_audio.m_music.mute);
        Host.Run(1f);
        Assert.False(l_audio.m_music.mute);
    }

    [Fact]
    public void ShareScore_OnTheGameOverPopup_WritesPng_SharesLocalizedRank_PublishesOnce_ReviewDoesNothing()
    {
        Play.Boot();
        Assert.True(Program.PlayRace());
        File.Delete(ScreenshotSystem.FilePath());
        // Counts ShareScoreEvent publications, to show two shares publish only once.
        Got<ShareScoreEvent> l_got = new Got<ShareScoreEvent>();
        NotificationSystem.Subscribe(l_got);
        ScreenshotController l_shot = Play.Find<GameOver>().GetComponentInChildren<ScreenshotController>();

        // Each call writes the screenshot at once, but the share intents are only sent about a
        // second later. Both calls produce one, each with the player's rank in the text.
        l_shot.ShareScore();
        l_shot.ShareScore();
        Host.Frame();
        // Checks the written file's header rather than its pixels.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(ScreenshotSystem.FilePath()).Take(4));
        string l_text = "putExtra(EXTRA_TEXT, I finished #" + GameController.Rank + " in my last race! Can you beat me? https://example.com/)";
        Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.EndsWith(l_text));
        Host.Run(1f);
        Assert.Equal(2, AndroidJavaObject.Calls.Count(c => c.EndsWith(l_text)));
        Assert.Equal(1, l_got.m_count);

        // Without a share camera the game camera's screenshot is the one written.
        l_shot.m_share = null;
        File.Delete(ScreenshotSystem.FilePath());
        l_shot.ShareScore();
        Assert.True(File.Exists(ScreenshotSystem.FilePath()));

        int l_calls = AndroidJavaObject.Calls.Count;
        // Requesting a review makes no Android calls.
        NativeReviewRequest.RequestReview();
        Assert.Equal(l_calls, AndroidJavaObject.Calls.Count);
    }

    [Fact]
    public void Scenes_AutoLoad_FadeIn_Flash_UnknownSceneKept()
    {
        Play.Boot();
        // Booting loads SceneMenu by itself.
        Assert.Equal("SceneMenu", Host.ActiveScene);
        SceneSystem l_system = Play.Find<SceneSystem>();

        // The load takes effect on the next frame. The transition root is active with its mask
        // between 0.5 and 1, then fades to 0 within 0.5 s.
        SceneSystem.Load("SceneGame");
        Host.Frame();
        Assert.Equal("SceneGame", Host.ActiveScene);
        Assert.Equal("SceneGame", SceneSystem.LastScene);
        Assert.True(l_system.m_root.activeSelf);
        Assert.InRange(l_system.m_transition.GetFloat("_MaskValue"), 0.5f, 1f);
        Host.Run(0.5f);
        Assert.Equal(0f, l_system.m_transition.GetFloat("_MaskValue"));

        // A 0.4 s flash is visible partway through, at a partial alpha, and switched off once it
        // has run.
        SceneSystem.FlashEffect(0.4f);
        Host.Run(0.1f);
        Assert.True(l_system.m_rootFlash.activeSelf);
        Assert.InRange(l_system.m_canvasGroupFlash.alpha, 0.1f, 0.9f);
        Host.Run(0.4f);
        Assert.False(l_system.m_rootFlash.activeSelf);

        // Console output is captured to read the error logged for an unknown scene, and restored
        // before asserting so that a failure leaves it redirected no longer.
        TextWriter l_out = Console.Out;
        StringWriter l_log = new StringWriter();
        Console.SetOut(l_log);
        SceneSystem.Load("SceneNone");
        Host.Frame();
        Console.SetOut(l_out);
        Assert.Contains("Error: Scene 'SceneNone'", l_log.ToString());
        Assert.Equal("SceneGame", Host.ActiveScene);
    }

    [Fact]
    public void OpponentNames_ByCountry_RandomDistinct_NoneWhenTooMany()
    {
        OpponentData l_data = ScriptableObject.CreateInstance<OpponentData>();
        // UpdateList replaces the placeholder entry with one opponent per line of names.txt,
        // skipping lines that start with '#'. Each entry takes its name and country id from its
        // line.
        l_data.m_opponents = new List<OpponentSetting> { new OpponentSetting() };
        l_data.UpdateList();
        Assert.Equal(File.ReadLines("Assets/Settings/names.txt").Count(l => !l.StartsWith("#")), l_data.m_opponents.Count);
        Assert.Equal(("Blobster", 0), (l_data.m_opponents[0].m_name, l_data.m_opponents[0].m_countryId));
        Assert.Equal(("Hopla", 1), (l_data.m_opponents[4].m_name, l_data.m_opponents[4].m_countryId));

        List<OpponentSetting> l_three = l_data.GetRandomOpponents(3);
        Assert.Equal(3, l_three.Distinct().Count());
        // Asking for more opponents than exist returns an empty list rather than a partial one.
        Assert.Empty(l_data.GetRandomOpponents(l_data.m_opponents.Count + 1));
    }

    [Fact]
    public void Sticker_CopyFrom_NewIndexSharedFrames()
    {
        Sticker l_source = ScriptableObject.CreateInstance<Sticker>();
        l_source.Name = "Wave";
        l_source.Fps = 24;
        l_source.Repetitions = 2;
        l_source.Sequence = true;
        l_source.Frames = new List<Texture2D>();
        Sticker l_copy = ScriptableObject.CreateInstance<Sticker>();
        // CopyFrom sets both the asset name and Name, takes the index given rather than the
        // source's, and shares the source's Frames list instead of copying it.
        l_copy.CopyFrom(l_source, 7);
        Assert.Equal(("Wave", "Wave", 24, 2, 7, true), (l_copy.name, l_copy.Name, l_copy.Fps, l_copy.Repetitions, l_copy.Index, l_copy.Sequence));
        Assert.Same(l_source.Frames, l_copy.Frames);
    }

    // Web requests take real time: each frame waits a little.
    private static bool Wait(Func<bool> p_condition)
    {
        // Up to 1200 waits of 5 ms, so about 6 s plus frame time. The last check is returned for
        // the caller to assert.
        for (int i = 0; i < 1200 && !p_condition(); i++)
        {
            Thread.Sleep(5);
            Host.Frame();
        }
        return p_condition();
    }

    [Fact]
    public void Network_Online_ServerTimeDifference_Offline()
    {
        // Binding port 0 makes the system pick a free port. It is released at once and reused by
        // the HttpListener.
        TcpListener l_probe = new TcpListener(IPAddress.Loopback, 0);
        l_probe.Start();
        string l_url = "http://127.0.0.1:" + ((IPEndPoint)l_probe.LocalEndpoint).Port + "/";
        l_probe.Stop();
        HttpListener l_server = new HttpListener();
        l_server.Prefixes.Add(l_url);
        l_server.Start();
        TimeSpan l_lag = TimeSpan.Zero;
        // Answers every request with an empty body and a Date header set l_lag behind the real
        // time, in RFC 1123 form ("R"). It runs until the listener is closed.
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext l_context = l_server.GetContext();
                l_context.Response.Headers["Date"] = (DateTime.UtcNow - l_lag).ToString("R");
                l_context.Response.Close();
            }
        });

        CultureInfo l_culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("th-TH"); // a device on the Thai (Buddhist) calendar reads the server's date
        Play.Boot();
        Play.Find<NetworkSystem>().pingUrl = l_url;
        // Clears the earlier state so that Wait sees a measurement made against this server.
        NetworkSystem.isOnline = false;
        NetworkSystem.TimeDiffMinutes = double.NaN;
        Assert.True(Wait(() => !double.IsNaN(NetworkSystem.TimeDiffMinutes)));
        Assert.True(NetworkSystem.isOnline);
        Assert.InRange(NetworkSystem.TimeDiffMinutes, -0.1, 0.1);
        Assert.True(NetworkSystem.TimeSynchronized);

        // When the server's clock is 3 h behind the device, TimeDiffMinutes comes out at about
        // +180, and time is no longer synchronized.
        l_lag = TimeSpan.FromHours(3);
        Assert.True(Wait(() => NetworkSystem.TimeDiffMinutes > 90));
        Assert.InRange(NetworkSystem.TimeDiffMinutes, 179.9, 180.1);
        Assert.False(NetworkSystem.TimeSynchronized);

        // With the server closed, pings fail and the status turns offline.
        l_server.Close();
        Assert.True(Wait(() => !NetworkSystem.isOnline));
        CultureInfo.CurrentCulture = l_culture;
    }

    [Fact]
    public void Popups_BlurUntilLastCloses_BlurBrightnessFreezesAndGivesBackCamera()
    {
        Play.Boot();
        Behaviour l_blur = Play.Find<BlurScreen>().m_blur;
        GameObject l_first = Popup.Display(Resources.Load<GameObject>("PopupNoSocial"));
        GameObject l_second = Popup.Display(Resources.Load<GameObject>("PopupNoSocial"));
        // Popup.count tracks open popups. The blur stays on until the last one closes.
        Assert.Equal((true, 2), (l_blur.enabled, Popup.count));
        l_first.GetComponent<Popup>().Close();
        Assert.Equal((true, 1), (l_blur.enabled, Popup.count));
        l_second.GetComponent<Popup>().Close();
        Assert.Equal((false, 0), (l_blur.enabled, Popup.count));

        Camera l_camera = new GameObject("BlurCamera", typeof(Camera)).GetComponent<Camera>();
        // Without a shader, BlurBrightness turns itself off and leaves the camera's culling mask
        // at 5.
        l_camera.cullingMask = 5;
        BlurBrightness l_effect = l_camera.gameObject.AddComponent<BlurBrightness>();
        Host.Frame();
        Assert.False(l_effect.enabled);
        Assert.Equal(5, l_camera.cullingMask);

        l_effect.m_blurShader = Resources.Load<Shader>("BlurBrightness");
        l_effect.enabled = true;
        Host.Frame();
        // With the shader, the camera culls nothing and clears to a colour while the frame is
        // frozen. Disabling the effect restores the mask of 5 and the skybox clear.
        Assert.Equal((0, CameraClearFlags.Color), (l_camera.cullingMask, l_camera.clearFlags));
        l_effect.enabled = false;
        Assert.Equal((5, CameraClearFlags.Skybox), (l_camera.cullingMask, l_camera.clearFlags));

        // The shader cleared while the frame is frozen: the effect turns off and the frame passes through.
        l_effect.enabled = true;
        Host.Frame();
        l_effect.m_blurShader = null;
        Host.Frame();
        Assert.Equal((false, 5, CameraClearFlags.Skybox), (l_effect.enabled, l_camera.cullingMask, l_camera.clearFlags));
    }

    [Fact]
    public void NotificationSystem_OverloadByType_SkipsWithout_DropsDestroyed()
    {
        Listener l_live = new GameObject("Live").AddComponent<Listener>();
        Listener l_gone = new GameObject("Gone").AddComponent<Listener>();
        Got<Pong> l_pongOnly = new Got<Pong>();
        NotificationSystem.Subscribe(l_live);
        NotificationSystem.Subscribe(l_gone);
        NotificationSystem.Subscribe(l_pongOnly);
        // The destroyed listener receives nothing. Got<Pong> has no Ping overload and receives
        // only the Pong. The live listener gets both, in publication order.
        Object.DestroyImmediate(l_gone.gameObject);
        NotificationSystem.Publish(new Ping());
        NotificationSystem.Publish(new Pong());
        Assert.Equal(new[] { "ping", "pong" }, l_live.m_got);
        Assert.Empty(l_gone.m_got);
        Assert.Equal(1, l_pongOnly.m_count);
    }

    [Fact]
    public void PoolManager_ReusesReleasedCloneOfSamePrefab_ClearAllForgets()
    {
        GameObject l_prefab = new GameObject("Pooled"), l_other = new GameObject("Other");
        GameObject l_a = PoolManager.SpawnObject(l_prefab);
        GameObject l_b = PoolManager.SpawnObject(l_prefab, Vector3.one, Quaternion.identity);
        Assert.NotSame(l_a, l_b);
        // A released clone is deactivated and only reused for the same prefab. Spawning another
        // prefab creates a new object.
        PoolManager.ReleaseObject(l_a);
        Assert.False(l_a.activeSelf);
        Assert.NotSame(l_a, PoolManager.SpawnObject(l_other));
        // The reused clone comes back active and placed at the given position.
        GameObject l_again = PoolManager.SpawnObject(l_prefab, new Vector3(3f, 0f, 0f), Quaternion.identity);
        Assert.Same(l_a, l_again);
        Assert.Equal((true, 3f), (l_again.activeSelf, l_again.transform.position.x));

        PoolManager.ReleaseObject(l_b);
        // ClearAll forgets released clones, so the next spawn makes a new one.
        PoolManager.ClearAll();
        Assert.NotSame(l_b, PoolManager.SpawnObject(l_prefab));
    }

    [Fact]
    public void Curve_CatmullRom_EndsAndMiddle()
    {
        // At t = 0 the result is the second point, and at t = 1 the third. In the middle, the
        // standard Catmull-Rom form gives 0.5 × (2 + 1 − 0.5 + 0.25) = 1.375.
        Assert.Equal(1f, Curve.CatmullRom(0f, 1f, 2f, 5f, 0f));
        Assert.Equal(2f, Curve.CatmullRom(0f, 1f, 2f, 5f, 1f));
        Assert.Equal(1.375f, Curve.CatmullRom(0f, 1f, 2f, 5f, 0.5f));
    }

    [Fact]
    public void LanguageManager_KnownKeyText_UnknownKeyItself()
    {
        // Init loads the texts before lookup. A known key returns its text, and an unknown key
        // comes back unchanged.
        LanguageManager.Init();
        Assert.Equal("nd", LanguageManager.GetStringForKey("ordinal.2"));
        Assert.Equal("no.such.key", LanguageManager.GetStringForKey("no.such.key"));
    }
}
