/*
 * Player powers: the three power buttons of SceneGame through PowerSystem, then the rules the
 * powers rest on (Move's jumps and speeds, Kill, Stain, Cloud, the ultis, the laser ring, the bomb
 * launcher, death and respawn), on the blobs GameplayController spawns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bloop;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// xUnit creates a new instance for each test, so _events starts empty every time. Race boots fresh
/// and subscribes it.
/// </summary>
public class PowerTests
{
    /// <summary>
    /// It is subscribed only after StartRace, so events raised before the start are not recorded.
    /// </summary>
    private readonly Recorder _events = new Recorder();

    /// <summary>
    /// Keeps the kill, stain and cloud events in order. Tests assert on the whole list, so any
    /// recorded event of these types counts.
    /// </summary>
    public class Recorder : List<object>
    {
        public void HandleEvent(KillEvent p_event) => Add(p_event);
        public void HandleEvent(StainEvent p_event) => Add(p_event);
        public void HandleEvent(PowerCloudEvent p_event) => Add(p_event);
    }

    [Fact]
    public void PowerButtonsUseTheSkinsPowersUntilTheirCountRunsOut()
    {
        // Skin 6 is chosen, and its three powers are unlocked by Race.
        Race(6);
        Blob l_player = GameplayController.PlayerBlob;
        // Ordering by m_indexPower lines the counters up with keys A, Z and E (indexes 0, 1 and
        // 2).
        Text[] l_counts = Object.FindObjectsOfType<PowerController>().OrderBy(p => p.m_indexPower).Select(p => p.m_counterText).ToArray();
        Assert.Equal(new[] { "2", "2", "1" }, l_counts.Select(t => t.text));

        Press(KeyCode.A);
        Assert.True(l_player.HasShield);
        Press(KeyCode.A);
        // The shield starts at 2 and reads 1 after two presses: the press made while the shield
        // was up used nothing.
        Assert.Equal("1", l_counts[0].text);

        Press(KeyCode.Z);
        // The fireball is the only Kill sent by the player, and its velocity equals
        // Game.Data.m_fireballForce.
        Kill l_fireball = Assert.Single(Object.FindObjectsOfType<Kill>(), k => k.m_sender == l_player);
        Assert.Equal(Game.Data.m_fireballForce, l_fireball.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal("1", l_counts[1].text);

        Press(KeyCode.E);
        Press(KeyCode.E);
        Assert.Equal(3, Object.FindObjectsOfType<Cloud>().Length);
        Assert.Single(_events.OfType<PowerCloudEvent>());
        // One press spawned three clouds and a single PowerCloudEvent. The second press, with the
        // count at 0, did nothing.
        Assert.Equal("0", l_counts[2].text);

        // After 5 s the first shield has expired, so A spends the last use.
        Host.Run(5f);
        Assert.False(l_player.HasShield);
        Press(KeyCode.A);
        Assert.True(l_player.HasShield);
        Assert.Equal("0", l_counts[0].text);
    }

    [Fact]
    public void JumpNeedsTheGroundUnlessForced()
    {
        Race();
        Rigidbody2D l_body = GameplayController.PlayerBlob.GetComponent<Rigidbody2D>();
        Move l_move = GameplayController.PlayerMove;

        Press(KeyCode.Space);
        Assert.Equal(l_move.m_jumpSpeed, l_body.velocity.y);
        // After 0.3 s the blob is off the ground, and Space must not raise its vertical speed.
        Host.Run(0.3f);
        float l_fall = l_body.velocity.y;
        Press(KeyCode.Space);
        Assert.True(l_body.velocity.y <= l_fall);
        // ExtraJump forces a jump in mid-air at the full jump speed.
        Use(PowerType.ExtraJump, GameplayController.PlayerBlob);
        Assert.Equal(l_move.m_jumpSpeed, l_body.velocity.y);
    }

    [Fact]
    public void BoostAndSlowdownChangeTheSpeedForTheirTime()
    {
        Race();
        Rigidbody2D l_body = GameplayController.PlayerBlob.GetComponent<Rigidbody2D>();
        Move l_move = GameplayController.PlayerMove;
        // The running speed is read before any boost.
        float l_speed = l_body.velocity.x;

        Use(PowerType.SpeedBoost, GameplayController.PlayerBlob);
        Assert.True(l_body.velocity.x > l_speed + 1f);
        // SetBoost(1f) sets a one-second boost: it is still on at 0.9 s and off by 1.1 s.
        l_move.SetBoost(1f);
        Host.Run(0.9f);
        Assert.True(GameplayController.PlayerIsBoosted);
        Assert.True(l_body.velocity.x > l_move.m_speed + 1f);
        // While boosted, the camera is shifted more than 1 unit to the left.
        Assert.True(Camera.main.transform.localPosition.x < -1f);
        Host.Run(0.2f);
        Assert.False(l_move.IsBoosted);

        l_move.SetSlowdown(2f);
        Host.Run(1.5f);
        float l_slow = l_body.velocity.x;
        // Halfway through a 2 s slowdown, the speed is more than 2 below m_speed.
        Assert.True(l_slow < l_move.m_speed - 2f);
        l_move.SetSlowdown(0f);
        Host.Run(2f);
        // SetSlowdown(0f) ends it, and within 2 s the speed recovers by more than 1.5.
        Assert.True(l_body.velocity.x > l_slow + 1.5f);
    }

    [Fact]
    public void TrapKillsABareBlobBreaksAShieldAndSparesTheInvincibleTheFinishedAndItsSender()
    {
        Blob[] l_opponents = Race();
        Blob l_player = GameplayController.PlayerBlob, l_sender = l_opponents[0], l_shielded = l_opponents[1], l_invincible = l_opponents[2];
        Use(PowerType.Mine, l_sender);
        Use(PowerType.Shield, l_shielded);
        l_invincible.SetInvincibility(3f);
        Vector3 l_mine = Assert.Single(Object.FindObjectsOfType<Kill>(), k => k.m_sender == l_sender).transform.position;
        foreach (Blob l_blob in new[] { l_player, l_sender, l_shielded, l_invincible })
        {
            // All four blobs are moved onto the mine together, so only the blobs' own states
            // decide who dies.
            l_blob.GetComponent<Move>().TeleportTo(l_mine);
        }
        Host.Run(0.1f);

        // Only the bare player dies. The sender is spared by its own mine, the shield is spent,
        // and invincibility protects the third blob.
        Assert.Equal(new[] { true, false, false, false }, new[] { l_player, l_sender, l_shielded, l_invincible }.Select(b => b.Killed));
        Assert.False(l_shielded.HasShield);
        Assert.False(l_shielded.m_display.m_shield.activeSelf);
        KillEvent l_kill = Assert.IsType<KillEvent>(Assert.Single(_events));
        Assert.Same(l_player, l_kill.m_blob);
        AssertDead(l_player, true);
        GameplayController l_gameplay = Play.Find<GameplayController>();
        // While the player is dead, the camera's follow coefficient drops to (1,0,0). After the
        // respawn it returns to (1,1,0).
        Assert.Equal(new Vector3(1f, 0f, 0f), l_gameplay.m_follow.m_coef);
        Assert.Contains("blood_splash", l_gameplay.m_bloodEffect.played);

        // The KillEvent's m_timer is the respawn delay. After it, the player is alive and
        // invincible for less than 4 s more.
        Host.Run(l_kill.m_timer);
        AssertDead(l_player, false);
        Assert.True(l_player.Invincibility);
        Assert.Equal(new Vector3(1f, 1f, 0f), l_gameplay.m_follow.m_coef);
        Host.Run(4f);
        Assert.False(l_player.Invincibility);

        // A blob that has finished is spared too, so it can't respawn behind the line and finish again.
        l_sender.m_raceFinish = true;
        Kill.Strike(l_sender, 2f);
        Assert.False(l_sender.Killed);
    }

    [Fact]
    public void StainSlowsAnOpponentAndShowsOnThePlayersScreen()
    {
        Blob[] l_opponents = Race();
        Blob l_player = GameplayController.PlayerBlob, l_stained = l_opponents[0], l_invincible = l_opponents[1];
        Use(PowerType.Poo, l_player);
        l_invincible.SetInvincibility(3f);
        Vector3 l_poo = Assert.Single(Object.FindObjectsOfType<Stain>()).transform.position;
        foreach (Blob l_blob in new[] { l_player, l_stained, l_invincible })
        {
            l_blob.GetComponent<Move>().TeleportTo(l_poo);
        }
        Host.Run(1.5f);

        Assert.Equal(Game.Data.m_stainPoo, Body(l_stained).GetTexture("_DetailTex"));
        Assert.True(Body(l_stained).GetFloat("_DetailAmount") > 0f);
        Assert.True(l_stained.GetComponent<Rigidbody2D>().velocity.x < l_stained.GetComponent<Move>().m_speed - 2f);
        // The AI's private _cooldownStain is read by reflection. It must be running on the stained
        // opponent.
        Assert.True((float)typeof(AI).GetField("_cooldownStain", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(l_stained.GetComponent<AI>()) > 0f);
        Assert.Equal(0f, Body(l_invincible).GetFloat("_DetailAmount"));
        Assert.Equal(0f, Body(l_player).GetFloat("_DetailAmount"));
        // An opponent being stained raises no StainEvent, but the player being stained does
        // (below).
        Assert.Empty(_events);

        Use(PowerType.Slime, l_opponents[2]);
        l_player.GetComponent<Move>().TeleportTo(Object.FindObjectsOfType<Stain>().Single(s => s.m_sender == l_opponents[2]).transform.position);
        Host.Run(0.1f);
        Assert.Equal(StainType.Slime, Assert.IsType<StainEvent>(Assert.Single(_events)).m_type);
        Assert.Equal(Game.Data.m_stainSlime, Body(l_player).GetTexture("_DetailTex"));
        GameplayController l_gameplay = Play.Find<GameplayController>();
        Assert.Equal(Game.Data.m_stainSlime, l_gameplay.m_stainMaterial.mainTexture);
        // A stain on the player also shows on screen: the stain material takes the slime texture
        // and every stain particle system plays.
        Assert.All(l_gameplay.m_stains, s => Assert.True(s.gameObject.activeSelf && s.isPlaying));
    }

    [Fact]
    public void MiniThunderCloudStrikesTheLeaderOrTheSecondAndGoesBackToThePool()
    {
        Race();
        // Blobs are ranked by x, leader first.
        Blob[] l_ranked = GameplayController.Blobs.OrderByDescending(b => b.position.x).Select(b => b.GetComponent<Blob>()).ToArray();
        Use(PowerType.MiniThunder, l_ranked[0]);
        Use(PowerType.MiniThunder, l_ranked[3]);
        Use(PowerType.Shield, l_ranked[0]);
        Assert.Equal(2, Object.FindObjectsOfType<Cloud>().Length);
        Host.Run(1.2f);

        // The second-placed blob dies and the leader only loses its shield, so one strike landed
        // on each. No cloud is left to be found afterwards.
        Assert.Equal(new[] { false, true, false, false }, l_ranked.Select(b => b.Killed));
        Assert.False(l_ranked[0].HasShield);
        Assert.Same(l_ranked[1], Assert.IsType<KillEvent>(Assert.Single(_events)).m_blob);
        Assert.Empty(Object.FindObjectsOfType<Cloud>());
    }

    [Fact]
    public void UltiMakesTheBlobAnInvincibleBoostedKillerForSixSeconds()
    {
        Blob[] l_opponents = Race();
        Blob l_player = GameplayController.PlayerBlob;
        Use(PowerType.HotChili, l_player);
        Assert.True(l_player.Invincibility);
        Assert.True(GameplayController.PlayerIsBoosted);
        // The ulti adds a Kill to the player with the player as its sender. It is removed when the
        // six seconds end.
        Assert.Same(l_player, l_player.GetComponent<Kill>().m_sender);
        Assert.IsType<PowerCloudEvent>(Assert.Single(_events));
        Assert.Contains("thunder_flash", Play.Find<GameplayController>().m_thunderEffect.played);

        l_opponents[0].GetComponent<Move>().TeleportTo(l_player.transform.position);
        Host.Run(0.1f);
        Assert.True(l_opponents[0].Killed);
        Assert.False(l_player.Killed);

        Host.Run(6f);
        Assert.Null(l_player.GetComponent<Kill>());
        Assert.False(l_player.Invincibility);
        Assert.False(GameplayController.PlayerIsBoosted);
    }

    [Fact]
    public void LaserRingKillsCloseBlobsForItsTimeAndDarkSideGivesTheUltiRing()
    {
        Blob[] l_opponents = Race();
        Blob l_player = GameplayController.PlayerBlob;
        l_opponents[0].GetComponent<Move>().TeleportTo(l_player.transform.position + Vector3.right);
        l_opponents[1].GetComponent<Move>().TeleportTo(l_player.transform.position + 5f * Vector3.right);
        Use(PowerType.LaserRing, l_player);
        Assert.True(l_player.HasLaserRing);
        Assert.False(l_player.m_display.m_laserRingUlti.activeSelf);
        Host.Run(0.1f);
        // Within 0.1 s the ring kills the opponent 1 unit away and spares the one 5 units away.
        Assert.Equal(new[] { false, true, false }, new[] { l_player, l_opponents[0], l_opponents[1] }.Select(b => b.Killed));

        Host.Run(3f);
        Assert.False(l_player.HasLaserRing);
        Assert.False(l_player.m_display.m_laserRing.activeSelf);
        // After about 3 s the ring hides and its animator ends in the "Explode" state.
        Assert.Equal("Explode", l_player.m_display.m_laserRingAnimator.lastState);

        Use(PowerType.DarkSide, l_player);
        // DarkSide shows the ulti ring, unlike LaserRing above, and adds invincibility and the
        // boost.
        Assert.True(l_player.m_display.m_laserRingUlti.activeSelf);
        Assert.True(l_player.Invincibility);
        Assert.True(GameplayController.PlayerIsBoosted);
    }

    [Fact]
    public void BombLauncherThrowsBombsForItsTimeThenRemovesItself()
    {
        Race();
        Blob l_player = GameplayController.PlayerBlob;
        Use(PowerType.BombLauncher, l_player);
        Assert.Same(l_player, l_player.GetComponentInChildren<BombLauncher>().m_sender);
        Host.Run(1f);
        Kill[] l_bombs = Object.FindObjectsOfType<Kill>().Where(k => k.m_sender == l_player).ToArray();
        Assert.Equal(2, l_bombs.Length);
        // Within the first second, two bombs are thrown, both moving forward.
        Assert.All(l_bombs, b => Assert.True(b.GetComponent<Rigidbody2D>().velocity.x > 0f));

        Host.Run(5.1f);
        // The launcher removes itself by 6.1 s.
        Assert.Null(l_player.GetComponentInChildren<BombLauncher>());
    }

    // Boots to the menu and plays SceneGame up to the start; with a skin, selects it with its powers unlocked.
    private Blob[] Race(int p_skin = 0)
    {
        Play.Boot();
        Game.User.m_gameCounter = 1;
        EnvironmentController.RefreshEnvironment();
        // Each of the skin's three powers gets a token with a count of 4, on top of the profile's
        // tokens.
        if (p_skin > 0)
        {
            Game.User.m_skinSelected = p_skin;
            for (int i = 0; i < 3; i++)
            {
                Game.User.m_tokens.Add(new TokenData(p_skin, i) { m_count = 4 });
            }
        }
        Program.StartRace();
        NotificationSystem.Subscribe(_events);
        // Returns the opponents in GameplayController.Blobs order, leaving out the player.
        return GameplayController.Blobs.Select(b => b.GetComponent<Blob>()).Where(b => !b.m_player).ToArray();
    }

    /// <summary>
    /// The key is pressed, then one frame runs so the game reads it.
    /// </summary>
    private static void Press(KeyCode p_key)
    {
        Host.PressKey(p_key);
        Host.Frame();
    }

    /// <summary>
    /// Triggers the power directly on a blob, bypassing the buttons and their counts.
    /// </summary>
    private static void Use(PowerType p_type, Blob p_blob) => PowerSystem.Trigger(p_type, p_blob.GetComponent<Move>(), p_blob);

    /// <summary>
    /// Stains are checked on the shared material of the blob's mesh renderer.
    /// </summary>
    private static Material Body(Blob p_blob) => p_blob.m_display.m_meshRenderer.sharedMaterial;

    /// <summary>
    /// A dead blob is marked Killed, its body is not simulated and its mesh is hidden. A live blob
    /// is the opposite.
    /// </summary>
    private static void AssertDead(Blob p_blob, bool p_dead)
    {
        Assert.Equal(p_dead, p_blob.Killed);
        Assert.Equal(!p_dead, p_blob.GetComponent<Rigidbody2D>().simulated);
        Assert.Equal(!p_dead, p_blob.m_display.m_meshRenderer.enabled);
    }
}
