/*
 * Scene behaviours: SceneGame's camera rig, backdrop, environment and race bar, then the
 * behaviours no scene hosts, each on a plain object.
 */
using System.Linq;
using Bloop;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from Play.Boot, builds its objects inside Host.Build, advances time with
/// Host.Frame, Host.Run or Host.RunUntil, and then checks component fields and transforms.
/// </summary>
public class BehaviourTests
{
    /// <summary>
    /// Adds T to the object and, when a setup is given, runs it on the new component at once, then
    /// returns the component so calls can nest, as when an EnvironmentDisplay's setup adds its own
    /// SpriteRenderer.
    /// </summary>
    private static T On<T>(GameObject p_go, System.Action<T> p_setup = null) where T : Component
    {
        T l_component = p_go.AddComponent<T>();
        p_setup?.Invoke(l_component);
        return l_component;
    }

    [Fact]
    public void SceneGameFollowsThePlayerInItsEnvironment()
    {
        Play.Boot();
        EnvironmentController.RefreshEnvironment();
        Assert.True(Program.StartRace());
        Transform l_player = GameplayController.Player;
        FollowTarget l_rig = Play.Find<FollowTarget>();
        Parallax l_backdrop = Play.Find<Parallax>();
        Assert.Same(l_player, l_rig.m_target);

        // Four Space presses half a second apart carry the player past x = 5, which the assertion
        // below requires before the single frame that is measured.
        for (int i = 0; i < 4; i++)
        {
            Host.PressKey(KeyCode.Space);
            Host.Run(0.5f);
        }
        // The rig's x is read just before one frame, so afterwards it must equal exactly one Lerp
        // step toward the player's x plus 4; with a 0.02 s frame, t is 0.1, so the rig covers a
        // tenth of the gap.
        float l_x = l_rig.transform.position.x;
        Host.Frame();
        Vector3 l_at = l_player.position;
        Assert.True(l_at.x > 5f);
        Assert.Equal(Mathf.Lerp(l_x, l_at.x + 4f, Time.deltaTime * 5f), l_rig.transform.position.x, 0.001f);
        // The backdrop follows the player at 0.8 of its x and 0.5 of its y, with z at 0.
        Assert.Equal(new Vector3(l_at.x * 0.8f, l_at.y * 0.5f, 0f), l_backdrop.transform.localPosition);

        EnvironmentController l_environment = Play.Find<EnvironmentController>();
        Assert.Equal("forest_background", l_environment.m_background.sprite.name);
        Assert.Equal("BackgroundHills(Clone)", l_environment.m_root.GetChild(0).name);
        Assert.Equal("Leaves(Clone)", l_environment.m_rootParticles.GetChild(0).name);
        EnvironmentDisplay[] l_decorators = Object.FindObjectsOfType<EnvironmentDisplay>();
        // The environment's decorators use exactly two different keys, and each one shows the
        // sprite named after its key.
        Assert.Equal(2, l_decorators.Select(d => d.m_key).Distinct().Count());
        Assert.All(l_decorators, d => Assert.Equal(d.m_key, d.m_spriteRenderer.sprite.name));

        GameplayController l_gameplay = Play.Find<GameplayController>();
        int l_rank = GameplayController.GetRank(l_player);
        Assert.Equal(l_rank, GameController.Rank);
        Assert.Equal(l_rank.ToString(), l_gameplay.m_racePositionText.text);
        Assert.Equal(GameplayController.Ordinal(l_rank), l_gameplay.m_racePositionOrdinalText.text);
        // The race bar's value is the player's share of the race length, and each opponent marker
        // sits at that share times 600, so an opponent halfway along sits at x = 300.
        Assert.Equal(l_at.x / GameplayController.RaceLength, l_gameplay.m_raceBar.value, 0.0001f);
        Assert.Equal(GameplayController.Blobs.Where(b => b != l_player).Select(b => b.position.x / GameplayController.RaceLength * 600f),
            l_gameplay.m_raceBarOpponents.Select(m => m.anchoredPosition.x));

        // A decoration whose sprite the atlas lacks removes itself; a fish loops around the player.
        GameObject l_coral = null, l_fish = null;
        Host.Build(() =>
        {
            l_coral = new GameObject("Coral");
            // deco_coral is a key the atlas is expected to lack, so after one frame the decoration
            // must have removed its own object.
            On<EnvironmentDisplay>(l_coral, e => { e.m_spriteRenderer = On<SpriteRenderer>(l_coral); e.m_key = "deco_coral"; });
            l_fish = new GameObject("Fish");
            // Equal minimum and maximum speed and scale make each step predictable: 20 units per
            // second at y = 3, with x kept between -10 and 10 around the player.
            On<AutoLoopMove>(l_fish, a => { a.m_offset = 3f; a.m_minX = -10f; a.m_maxX = 10f; a.m_minSpeed = a.m_maxSpeed = 20f; a.m_minScale = a.m_maxScale = 1f; });
        });
        Host.Frame();
        // Compared with == null rather than Assert.Null, since a destroyed Unity object still
        // exists as a reference but compares equal to null.
        Assert.True(l_coral == null);
        int l_loops = 0;
        float l_prev = l_fish.transform.position.x;
        for (int i = 0; i < 180; i++)
        {
            Host.Frame();
            // The sign of the x scale gives the direction the fish faces, +1 or -1, and so the
            // sign of each step.
            float l_from = GameplayController.PlayerPosition.x, l_fishX = l_fish.transform.position.x, l_facing = l_fish.transform.localScale.x;
            Assert.Equal(3f, l_fish.transform.position.y);
            Assert.InRange(l_fishX, l_from - 15f, l_from + 10f);
            // When the fish loops it lands exactly 10 units behind the player on the side it faces
            // away from; on every other frame it moves 20 times the facing times deltaTime, which
            // is 0.4 units at a 0.02 s frame.
            if (l_fishX == l_from - 10f * l_facing)
            {
                l_loops++;
            }
            else
            {
                Assert.Equal(20f * l_facing * Time.deltaTime, l_fishX - l_prev, 0.001f);
            }
            l_prev = l_fishX;
        }
        // 180 frames must include at least one loop, so the wrap-around path was taken as well as
        // the plain moves.
        Assert.True(l_loops > 0);
    }

    [Fact]
    public void TransformBehavioursTurnHoldAndShake()
    {
        Play.Boot();
        GameObject l_wheel = null, l_sign = null, l_shaker = null;
        Host.Build(() =>
        {
            l_wheel = new GameObject("Wheel");
            // At 90 degrees per second the wheel turns 90 degrees in the one second run below.
            On<AutoRotate>(l_wheel, a => a.m_speed = 90f);
            l_sign = new GameObject("Sign");
            l_sign.transform.SetParent(l_wheel.transform, false);
            // The sign is a child of the turning wheel, yet its world rotation must stay at 30
            // degrees on z.
            On<FreezeRotation>(l_sign, f => f.m_rotation = new Vector3(0f, 0f, 30f));
            l_shaker = new GameObject("Shaker");
            l_shaker.transform.localPosition = new Vector3(1f, 2f, 0f);
            // Fixed ranges make the shake exactly ±0.5 on x and ±0.2 on y, lasting 0.5 s, with a
            // one-second cooldown between shakes.
            On<AutoShake>(l_shaker, a => { a.m_minShakeX = a.m_maxShakeX = 0.5f; a.m_minShakeY = a.m_maxShakeY = 0.2f; a.m_timeShake = 0.5f; a.m_minCooldown = a.m_maxCooldown = 1f; });
        });
        Host.Run(1f);
        Assert.Equal(90f, l_wheel.transform.localRotation.eulerAngles.z, 1f);
        Assert.Equal(30f, l_sign.transform.rotation.eulerAngles.z, 0.01f);

        // Waits at most one second for AutoShake to start a shake, seen as an iTween on the
        // object.
        Host.RunUntil(() => l_shaker.GetComponent<iTween>() != null, 1f);
        // 0.2 s into the 0.5 s shake, the object is off its start position by no more than the
        // configured ranges.
        Host.Run(0.2f);
        Vector3 l_offset = l_shaker.transform.localPosition - new Vector3(1f, 2f, 0f);
        Assert.NotEqual(Vector3.zero, l_offset);
        Assert.InRange(Mathf.Abs(l_offset.x), 0f, 0.5f);
        Assert.InRange(Mathf.Abs(l_offset.y), 0f, 0.2f);
        // 0.2 plus 0.4 passes the 0.5 s shake time, so the shake has ended and the exact start
        // position is back.
        Host.Run(0.4f);
        Assert.Equal(new Vector3(1f, 2f, 0f), l_shaker.transform.localPosition);
    }

    [Fact]
    public void EffectBehavioursScrollEmitAndAnimate()
    {
        Play.Boot();
        Material l_caustics = Resources.Load<Material>("caustics");
        ParticleEmitterControler l_emitter = null;
        Animation l_auto = null, l_manual = null;
        Animator l_animator = null;
        Host.Build(() =>
        {
            GameObject l_go = new GameObject("Effects");
            On<AnimateMaterial>(l_go, a => { a.m_material = l_caustics; a.m_speed = new Vector2(0.05f, 0.02f); });
            // Each Emit restarts a 0.5 s countdown: emission switched on at 0 and again at 0.3 s
            // is still on at 0.6 s, and it is off by 0.9 s, 0.6 s after the last Emit.
            l_emitter = On<ParticleEmitterControler>(l_go, p => { p.m_particleSystem = On<ParticleSystem>(l_go); p.m_autoDisableEmit = 0.5f; });
            l_auto = On<Animation>(new GameObject("Auto"));
            // Without an Animation reference set, the resource still gives the Auto object's
            // Animation its clip, and that clip plays automatically; Manual gets the clip but,
            // with playAutomatically off, plays nothing.
            On<AnimationResource>(l_auto.gameObject, a => a.m_path = "star_pop");
            l_manual = On<Animation>(new GameObject("Manual"), a => a.playAutomatically = false);
            On<AnimationResource>(l_manual.gameObject, a => { a.m_animation = l_manual; a.m_path = "star_pop"; });
            l_animator = On<Animator>(new GameObject("Door"));
            On<AnimatorSetState>(l_animator.gameObject, a => { a.m_animator = l_animator; a.m_state = "Open"; });
        });
        Assert.Equal("star_pop", l_auto.clip.name);
        Assert.Equal(new[] { "star_pop" }, l_auto.played);
        Assert.Equal("star_pop", l_manual.clip.name);
        Assert.Empty(l_manual.played);
        Assert.Equal("Open", l_animator.lastState);

        // The offset is measured from its value at this point, so anything applied while building
        // does not count; 0.9 s at (0.05, 0.02) per second gives (0.045, 0.018).
        Vector2 l_start = l_caustics.GetTextureOffset("_MainTex");
        l_emitter.StopEmit();
        l_emitter.Emit();
        Host.Run(0.3f);
        l_emitter.Emit();
        Host.Run(0.3f);
        Assert.True(l_emitter.m_particleSystem.emission.enabled);
        Host.Run(0.3f);
        Assert.False(l_emitter.m_particleSystem.emission.enabled);
        Vector2 l_scrolled = l_caustics.GetTextureOffset("_MainTex") - l_start;
        Assert.Equal(0.045f, l_scrolled.x, 0.0001f);
        Assert.Equal(0.018f, l_scrolled.y, 0.0001f);
    }

    [Fact]
    public void ReleaseAfterDelayReturnsThePooledCloneForReuse()
    {
        Play.Boot();
        GameObject l_impact = Resources.Load<GameObject>("Impact");
        // The clone must stay active through 0.4 s and be released by 0.6 s; spawning again then
        // returns the same object and restarts its delay.
        GameObject l_clone = PoolManager.SpawnObject(l_impact);
        Host.Run(0.4f);
        Assert.True(l_clone.activeSelf);
        Host.Run(0.2f);
        Assert.False(l_clone.activeSelf);
        Assert.Same(l_clone, PoolManager.SpawnObject(l_impact));
        Assert.True(l_clone.activeSelf);
        Host.Run(0.6f);
        Assert.False(l_clone.activeSelf);
    }

    [Fact]
    public void DisableOnPopupHidesUntilTheLastPopupCloses()
    {
        Play.Boot();
        GameObject l_hud = null;
        Host.Build(() => On<DisableOnPopup>(l_hud = new GameObject("Hud")));
        GameObject l_prefab = Resources.Load<GameObject>("PopupNoSocial");
        // Two popups from one prefab: the HUD stays hidden until both are closed, not just the
        // first.
        Popup l_first = Popup.Display(l_prefab).GetComponent<Popup>(), l_second = Popup.Display(l_prefab).GetComponent<Popup>();
        Assert.False(l_hud.activeSelf);
        l_first.Close();
        Assert.False(l_hud.activeSelf);
        l_second.Close();
        Assert.True(l_hud.activeSelf);
    }

    [Fact]
    public void RankAndOpponentDisplaysShowTheirValues()
    {
        Play.Boot();
        // The rank is set before the displays exist, so the event-driven display shows 2 after the
        // first frame without any event.
        GameController.Rank = 2;
        ScoreDisplay l_auto = null, l_onEvent = null;
        OpponentDisplay l_opponent = null;
        Host.Build(() =>
        {
            GameObject l_go = new GameObject("Auto"), l_other = new GameObject("OnEvent"), l_flag = new GameObject("Flag");
            l_auto = On<ScoreDisplay>(l_go, s => { s.m_text = On<Text>(l_go); s.m_animator = On<Animator>(l_go); s.m_autoUpdate = true; });
            l_onEvent = On<ScoreDisplay>(l_other, s => s.m_text = On<Text>(l_other));
            l_opponent = On<OpponentDisplay>(l_flag, o => { o.m_name = On<Text>(l_flag); o.m_flag = On<Image>(l_flag); });
        });
        Host.Frame();
        Assert.Equal("2", l_onEvent.m_text.text);
        // Only the auto-updating display follows a rank change by itself, and it triggers the
        // Update animator state; the other display keeps 2 until a RankUpdateEvent is published.
        GameController.Rank = 3;
        Host.Frame();
        Assert.Equal("3", l_auto.m_text.text);
        Assert.Equal("Update", l_auto.m_animator.lastState);
        Assert.Equal("2", l_onEvent.m_text.text);
        NotificationSystem.Publish(new RankUpdateEvent());
        Assert.Equal("3", l_onEvent.m_text.text);

        // Country id 7 must select the sprite named flag_07, with the number padded to two digits.
        l_opponent.SetOpponentSetting(new OpponentSetting { m_name = "Mia", m_countryId = 7 });
        Assert.Equal("Mia", l_opponent.m_name.text);
        Assert.Equal("flag_07", l_opponent.m_flag.sprite.name);
    }

    [Fact]
    public void RankingResultDisplayFramesOpponentsAndThePlayer()
    {
        Play.Boot();
        RankingResultDisplay l_row = Resources.Load<GameObject>("GameOver").GetComponent<GameOver>().m_rankingDisplayList[0];
        SkinSetting l_skin = Game.Data.m_skins[1];
        // Each case gives the rank, whether the row is an opponent, and the expected Animation
        // parameter, where -1 accepts any value from 2 to 5.
        foreach ((int l_rank, bool l_opponent, int l_animation) in new[] { (1, true, 1), (3, false, -1), (4, true, 0) })
        {
            RankingResultDisplay l_display = Object.Instantiate(l_row);
            l_display.SetRank(new RankingResult(l_rank, l_opponent ? new OpponentSetting { m_name = "Mia", m_countryId = 3 } : null, 20f, l_skin), 1);
            Host.Run(0.2f);
            Assert.Equal(l_rank + GameplayController.Ordinal(l_rank), l_display.m_rank.text);
            // An opponent row is 192 by 255 at scale 0.75 and the player's row is 256 by 340 at
            // scale 1; 256 × 0.75 = 192 and 340 × 0.75 = 255.
            Assert.Equal(new Vector2(l_opponent ? 192f : 256f, l_opponent ? 255f : 340f), l_display.m_rectTransform.sizeDelta);
            Assert.Equal(Vector3.one * (l_opponent ? 0.75f : 1f), l_display.m_root.localScale);
            Assert.Equal(l_opponent ? "ui_frame_off" : "ui_frame_on", l_display.m_background.sprite.name);
            Assert.Equal(l_opponent ? "Mia" : "", l_display.m_name.text);
            Assert.Equal(l_opponent, l_display.m_image.gameObject.activeSelf);
            Assert.Equal(l_opponent ? "flag_03" : null, l_display.m_image.sprite?.name);
            Assert.Equal(new[] { "rank_appear" }, l_display.m_animation.played);
            int l_state = (int)l_display.m_skinSettingDisplay.m_skinDisplay.m_animator.parameters["Animation"];
            Assert.True(l_animation >= 0 ? l_state == l_animation : l_state >= 2 && l_state < 6);
        }
    }
}
