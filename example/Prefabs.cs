/*
 * What Unity's prefab files hold: every prefab that GameData, PatternData, UISettings and the scenes
 * name, registered with the host under that name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Name-to-prefab table filled by CreatePrefabs and read back both by later prefab steps and by
    /// the scene builders. Assigning through the indexer means a repeated name replaces the earlier
    /// entry instead of throwing.
    /// </summary>
    private static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Builds the prefabs in a fixed order that matters. Entries read back from _prefabs, such as
    /// PlayerDisplay, OpponentDisplay, Impact and Bubbles in BlobPrefab, must already exist, or the
    /// lookup throws KeyNotFoundException. Locals such as l_bomb carry one prefab into the setup of
    /// another.
    /// </summary>
    private static void CreatePrefabs()
    {
        // Effects, displays and environment pieces
        Add<ParticleSystem>(Pooled("Impact", 0.5f));
        // Impact and DeathShield are pooled and go back 0.5 s after each spawn; DeathFx waits 1 s.
        Add<ParticleSystem>(Pooled("DeathShield", 0.5f));
        GameObject l_death = Pooled("DeathFx", 1f);
        // DeathFx's setup adds the SpriteRenderer to the same object and hands it to DeathFx, so
        // both components sit on the one pooled prefab.
        Add<DeathFx>(l_death, d => d.m_renderer = Add<SpriteRenderer>(l_death));
        Add<AudioEmitter>(l_death, a =>
        {
            a.m_key = "Death";
            a.m_playOnAwake = true;
        });
        Add<ParticleSystem>(Prefab("Bubbles"));
        Add<ParticleSystem>(Prefab("Leaves"));
        Add<SpriteRenderer>(Prefab("BackgroundHills"));
        GameObject l_caustics = Prefab("CameraCaustics");
        Add<SpriteRenderer>(l_caustics);
        Add<AnimateMaterial>(l_caustics, a =>
        {
            a.m_material = Resources.Load<Material>("caustics");
            a.m_speed = new Vector2(0.05f, 0.02f);
        });
        // Each key yields one decorator: "Plant" gives prefab DecoratorPlant with key deco_plant,
        // and "Rock" gives DecoratorRock with deco_rock.
        foreach (string l_key in new[] { "Plant", "Rock" })
        {
            GameObject l_decorator = Prefab("Decorator" + l_key);
            Add<EnvironmentDisplay>(l_decorator, e =>
            {
                e.m_spriteRenderer = Add<SpriteRenderer>(l_decorator);
                e.m_key = "deco_" + l_key.ToLower();
            });
        }
        // Each display prefab gets a Name text and an Icon image as UI children. BlobPrefab later
        // stores both prefabs in its SkinDisplay, so these must come first.
        foreach (string l_name in new[] { "PlayerDisplay", "OpponentDisplay" })
        {
            GameObject l_display = Prefab(l_name);
            Label(l_display, "Name");
            Picture(l_display, "Icon");
        }

        // Track and obstacles
        GameObject l_border = Prefab("SegmentBorder", "Surface");
        // The border sits on layer Surface, with a mesh and a PolygonCollider2D. BuildGame's
        // PatternGenerator takes the MeshFilter of this prefab and of SegmentPlan.
        Add<MeshFilter>(l_border);
        Add<MeshRenderer>(l_border);
        Add<PolygonCollider2D>(l_border);
        GameObject l_plan = Prefab("SegmentPlan");
        Add<MeshFilter>(l_plan);
        Add<MeshRenderer>(l_plan);
        // Spikes pass 0 as the release delay, so Hazard makes a plain Danger prefab that is not
        // pooled. Its trigger box is 1 wide and 0.4 high.
        GameObject l_spikes = Hazard("Spikes", 0f, false);
        Add<BoxCollider2D>(l_spikes, b =>
        {
            b.size = new Vector2(1f, 0.4f);
            b.isTrigger = true;
        });
        Add<Kill>(l_spikes);
        // Rock's eight values become four points: (-1.2,-0.5), (1.2,-0.5), (0.4,0.5) and
        // (-0.4,0.5). That is a trapezoid 2.4 wide at its base and 0.8 wide at its top.
        Add<SpriteRenderer>(Polygon(Prefab("Rock", "Obstacle"), -1.2f, -0.5f, 1.2f, -0.5f, 0.4f, 0.5f, -0.4f, 0.5f));
        // The wall's four corners run from y -6 to y 14, making it 2 wide and 20 high. It gets a
        // collider but no renderer.
        Polygon(Prefab("Wall", "Obstacle"), -1f, -6f, 1f, -6f, 1f, 14f, -1f, 14f);
        GameObject l_finish = Prefab("Finish", "Finish");
        // The finish trigger is 0.5 wide and 30 high, on layer Finish. BuildBoot's collision
        // matrix leaves only the Blob layer able to meet it.
        Add<BoxCollider2D>(l_finish, b =>
        {
            b.size = new Vector2(0.5f, 30f);
            b.isTrigger = true;
        });
        Add<Finish>(l_finish, f => f.m_animation = Clip(l_finish, "finish_flag"));

        // Power objects
        GameObject l_jelly = Hazard("Jelly", 8f, false);
        // Jelly is pooled and released 8 s after spawning. It has no Rigidbody2D because p_body is
        // false.
        Add<BoxCollider2D>(l_jelly, b =>
        {
            b.size = new Vector2(0.8f, 0.8f);
            b.isTrigger = true;
        });
        Add<Kill>(l_jelly);
        // Circle returns the object it was given, so Hazard, Circle and Add chain in one line.
        // Mine and Poo get trigger circles, while Bomb, Fireball and Slime get solid circles plus
        // a body.
        Add<Kill>(Circle(Hazard("Mine", 8f, false), 0.35f, true));
        Add<Stain>(Circle(Hazard("Poo", 8f, false), 0.4f, true), s => s.m_type = StainType.Poo);
        GameObject l_bomb = Hazard("Bomb", 5f, true);
        Add<Kill>(Circle(l_bomb, 0.3f, false));
        GameObject l_fireball = Hazard("Fireball", 4f, true);
        Add<Kill>(Circle(l_fireball, 0.3f, false));
        // GetComponent finds a Rigidbody2D here only because Hazard was called with p_body true
        // for Fireball.
        Add<AIFireball>(l_fireball, a => a.m_rigidbody2D = l_fireball.GetComponent<Rigidbody2D>());
        Add<Stain>(Circle(Hazard("Slime", 4f, true), 0.3f, false), s => s.m_type = StainType.Slime);
        GameObject l_cloud = Prefab("Cloud");
        Add<SpriteRenderer>(l_cloud);
        Add<Cloud>(l_cloud);
        // The launcher's m_bomb points at the Bomb prefab built above.
        Add<BombLauncher>(Prefab("BombLauncher"), b => b.m_bomb = l_bomb);

        // Both blob prefabs come after the displays, Impact and Bubbles, which BlobPrefab reads
        // from _prefabs.
        BlobPrefab("Player", true);
        BlobPrefab("Opponent", false);

        // Cells
        GameObject l_shopCell = Prefab("ShopCell");
        // A shop cell is a ScalableCell carrying a full shop item view, the same one the Bundle
        // popup uses.
        Add<ScalableCell>(l_shopCell);
        ShopDisplay(l_shopCell);
        GameObject l_collectionCell = Prefab("CollectionCell");
        SkinUI(l_collectionCell);
        Add<CollectionCell>(l_collectionCell);
        Add<Button>(l_collectionCell);
        Prefab("CollectionHolder");
        GameObject l_leagueCell = Prefab("LeagueCell");
        Add<ScalableCell>(l_leagueCell);
        LeagueUI(l_leagueCell);

        // Popups
        GameObject l_tutorial = Prefab("Tutorial");
        Add<Tutorial>(l_tutorial);
        Label(l_tutorial, "Text");
        GameObject l_currency = Prefab("RewardCurrency");
        Add<RewardDisplay>(l_currency, r => r.m_amount = Label(l_currency, "Amount"));
        GameObject l_skin = Prefab("SkinUnlocked");
        Add<Canvas>(l_skin);
        Add<RewardDisplay>(l_skin, r => r.m_amount = Label(l_skin, "Amount"));
        SkinUI(l_skin);
        GameObject l_token = Prefab("TokenUnlocked");
        Add<Canvas>(l_token);
        PowerUI(l_token);
        Add<Popup>(l_token);
        GameObject l_league = Prefab("RewardLeague");
        LeagueUI(l_league);
        Add<Popup>(l_league);
        GameObject l_chest = Prefab("Chest");
        Add<Animator>(l_chest);
        Add<RewardController>(l_chest);
        GameObject l_gift = Prefab("Gift");
        Add<GiftController>(l_gift, g => g.m_animator = Add<Animator>(l_gift));
        GameObject l_bundle = Prefab("Bundle");
        // ShopDisplay returns the ShopItemDisplay, so the bundle's id is set after its setup has
        // run.
        ShopDisplay(l_bundle).m_id = "vip_bundle";
        Add<Popup>(l_bundle);
        GameObject l_shop = Prefab("ShopPopup");
        ShopPanel(l_shop);
        Add<Popup>(l_shop);
        GameObject l_noSocial = Prefab("PopupNoSocial");
        Add<Popup>(l_noSocial);
        Label(l_noSocial, "Text");
        GameObject l_offline = Prefab("PopupOffline");
        Add<OfflineMode>(l_offline, o => o.m_title = Label(l_offline, "Title"));
        GameOverPrefab();
        // RaceBarMarker goes to Host.CreatePrefab directly with a second argument. Unlike Prefab,
        // this path applies no layer assignment. The entry is still stored for GameplayController.
        Add<Image>(_prefabs["RaceBarMarker"] = Host.CreatePrefab("RaceBarMarker", true));
    }

    /// <summary>
    /// Creates the prefab through Host, records it under p_name and puts it on the named layer.
    /// Every other prefab helper starts from here.
    /// </summary>
    private static GameObject Prefab(string p_name, string p_layer = "Default")
    {
        GameObject l_prefab = _prefabs[p_name] = Host.CreatePrefab(p_name);
        l_prefab.layer = LayerMask.NameToLayer(p_layer);
        return l_prefab;
    }

    // A pooled effect that goes back to the pool p_delay seconds after each spawn.
    private static GameObject Pooled(string p_name, float p_delay, string p_layer = "Default")
    {
        // A pooled effect is an ordinary prefab plus a ReleaseAfterDelay that holds the delay.
        GameObject l_prefab = Prefab(p_name, p_layer);
        Add<ReleaseAfterDelay>(l_prefab, r => r.m_delay = p_delay);
        return l_prefab;
    }

    /// <summary>
    /// Makes a Danger-layer object with a sprite. A positive p_release makes it pooled with that
    /// delay, while zero or less makes a plain prefab. p_body adds a Rigidbody2D. For example, Bomb
    /// (5, true) is pooled and has a body, while Spikes (0, false) has neither.
    /// </summary>
    private static GameObject Hazard(string p_name, float p_release, bool p_body)
    {
        GameObject l_prefab = p_release > 0f ? Pooled(p_name, p_release, "Danger") : Prefab(p_name, "Danger");
        Add<SpriteRenderer>(l_prefab);
        if (p_body)
        {
            Add<Rigidbody2D>(l_prefab);
        }
        return l_prefab;
    }

    /// <summary>
    /// Adds one circle collider with the given radius and trigger flag. Returns the same object for
    /// chaining.
    /// </summary>
    private static GameObject Circle(GameObject p_go, float p_radius, bool p_trigger)
    {
        Add<CircleCollider2D>(p_go, c =>
        {
            c.radius = p_radius;
            c.isTrigger = p_trigger;
        });
        return p_go;
    }

    /// <summary>
    /// Pairs consecutive values as x,y points. The integer division drops an odd trailing value.
    /// The points replace the collider's default shape.
    /// </summary>
    private static GameObject Polygon(GameObject p_go, params float[] p_xy)
    {
        Vector2[] l_points = new Vector2[p_xy.Length / 2];
        for (int i = 0; i < l_points.Length; i++)
        {
            l_points[i] = new Vector2(p_xy[2 * i], p_xy[2 * i + 1]);
        }
        Add<PolygonCollider2D>(p_go, c => c.points = l_points);
        return p_go;
    }

    // The blob: root on layer Blob (body, collider, mesh), its face parts, shield and laser rings.
    private static void BlobPrefab(string p_name, bool p_player)
    {
        // The root on layer Blob carries the physics body, a circle collider of radius 0.5, the
        // mesh, the audio and the Move component. Everything else hangs below it.
        GameObject l_blob = Prefab(p_name, "Blob");
        Add<Rigidbody2D>(l_blob);
        Add<CircleCollider2D>(l_blob, c => c.radius = 0.5f);
        MeshFilter l_meshFilter = Add<MeshFilter>(l_blob);
        MeshRenderer l_meshRenderer = Add<MeshRenderer>(l_blob);
        AudioSource l_audio = Add<AudioSource>(l_blob);
        Move l_move = Add<Move>(l_blob);
        // Face anchors sit 0.15 above and below the centre, at z -0.1. Blob.m_attachPoints lists
        // them eyes first.
        GameObject l_eyesPoint = Child(l_blob, "EyesPoint"), l_mouthPoint = Child(l_blob, "MouthPoint");
        l_eyesPoint.transform.localPosition = new Vector3(0f, 0.15f, -0.1f);
        l_mouthPoint.transform.localPosition = new Vector3(0f, -0.15f, -0.1f);
        GameObject l_eyes = Child(l_eyesPoint, "Eyes"), l_pupils = Child(l_eyes, "Pupils");
        GameObject l_shield = Child(l_blob, "Shield"), l_laserRing = Child(l_blob, "LaserRing"), l_laserRingUlti = Child(l_blob, "LaserRingUlti");
        // The shield and both rings start inactive. Their components are still added while they
        // are off.
        l_shield.SetActive(false);
        l_laserRing.SetActive(false);
        l_laserRingUlti.SetActive(false);
        Add<SpriteRenderer>(l_shield);
        Add<SpriteRenderer>(l_laserRingUlti);
        // The laser ring is moved to Danger and given a trigger circle of radius 1.2 and a Kill.
        // BuildBoot keeps Danger from meeting Finish.
        l_laserRing.layer = LayerMask.NameToLayer("Danger");
        Add<SpriteRenderer>(Circle(l_laserRing, 1.2f, true));
        Kill l_laserKill = Add<Kill>(l_laserRing);

        // The setup creates the face sprites in place: Mouth under MouthPoint, EyeLeft and
        // EyeRight under Eyes, the pupils under Pupils, Hat on the root and Glasses under
        // EyesPoint. Each list therefore holds left before right.
        SkinDisplay l_display = Add<SkinDisplay>(l_blob, d =>
        {
            d.m_meshRenderer = l_meshRenderer;
            d.m_matAdd = Resources.Load<Material>("blob_add");
            d.m_matBody = Resources.Load<Material>("blob_body");
            d.m_eyes = l_eyes.transform;
            d.m_pupils = l_pupils.transform;
            d.m_spriteMouth = Add<SpriteRenderer>(Child(l_mouthPoint, "Mouth"));
            d.m_mouth = d.m_spriteMouth.transform;
            foreach (string l_side in new[] { "Left", "Right" })
            {
                d.m_spriteEyes.Add(Add<SpriteRenderer>(Child(l_eyes, "Eye" + l_side)));
                d.m_spritePupils.Add(Add<SpriteRenderer>(Child(l_pupils, "Pupil" + l_side)));
                d.m_spritePupilsClosed.Add(Add<SpriteRenderer>(Child(l_pupils, "PupilClosed" + l_side)));
            }
            d.m_spriteHat = Add<SpriteRenderer>(Child(l_blob, "Hat"));
            d.m_spriteGlasses = Add<SpriteRenderer>(Child(l_eyesPoint, "Glasses"));
            d.m_shield = l_shield;
            d.m_laserRing = l_laserRing;
            d.m_laserRingUlti = l_laserRingUlti;
            d.m_laserRingAnimator = Add<Animator>(l_laserRing);
            d.m_playerDisplayPrefab = _prefabs["PlayerDisplay"];
            d.m_opponentDisplayPrefab = _prefabs["OpponentDisplay"];
        });
        // Add returns the Blob, so the laser ring's Kill gets this blob as m_sender after the
        // blob's fields are filled.
        l_laserKill.m_sender = Add<Blob>(l_blob, b =>
        {
            b.m_meshFilter = l_meshFilter;
            b.m_attachPoints = new List<Transform> { l_eyesPoint.transform, l_mouthPoint.transform };
            b.m_display = l_display;
            b.m_prefabImpact = _prefabs["Impact"];
            b.m_bubbles = _prefabs["Bubbles"];
            b.m_audioSource = l_audio;
            // Each blob prefab gets its own new PhysicsMaterial2D named Blob.
            b.m_physicsMaterial = new PhysicsMaterial2D { name = "Blob" };
            b.m_player = p_player;
        });
        // Only the opponent prefab gets an AI driving its Move component, plus a Raycast. The
        // player's Move has no AI on it.
        if (!p_player)
        {
            Add<AI>(l_blob, a => a.m_move = l_move);
            Add<Raycast>(l_blob);
        }
    }

    // A skin shown in the UI: a SkinSettingDisplay on p_go driving a SkinDisplay (m_UI) of images.
    private static SkinSettingDisplay SkinUI(GameObject p_go)
    {
        // This is the UI counterpart of the blob's face: Images under a Skin child, with m_UI set.
        // It has one eye, one pupil and one closed pupil instead of a left/right pair.
        GameObject l_skin = Ui(p_go, "Skin"), l_eyes = Ui(l_skin, "Eyes");
        SkinDisplay l_display = Add<SkinDisplay>(l_skin, d =>
        {
            d.m_UI = true;
            d.m_animator = Add<Animator>(l_skin);
            d.m_imageBody = Picture(l_skin, "Body");
            d.m_imageMouth = Picture(l_skin, "Mouth");
            d.m_mouth = d.m_imageMouth.transform;
            d.m_eyes = l_eyes.transform;
            d.m_imageEyes.Add(Picture(l_eyes, "Eye"));
            d.m_imagePupils.Add(Picture(l_eyes, "Pupil"));
            d.m_imagePupilsClosed.Add(Picture(l_eyes, "PupilClosed"));
            d.m_imageHat = Picture(l_skin, "Hat");
        });
        // The SkinSettingDisplay sits on p_go, one level above the SkinDisplay it drives, and is
        // returned to callers such as the shop, GameOver and ranking rows.
        return Add<SkinSettingDisplay>(p_go, s => s.m_skinDisplay = l_display);
    }

    private static PowerDisplay PowerUI(GameObject p_go)
    {
        return Add<PowerDisplay>(p_go, p =>
        {
            p.m_name = Label(p_go, "Name");
            p.m_image = Picture(p_go, "Icon");
            p.m_image.material = Resources.Load<Material>("ui_power");
            p.m_count = Label(p_go, "Count");
            p.m_skinIcon = Picture(p_go, "SkinIcon");
            p.m_skinName = Label(p_go, "SkinName");
            p.m_powerUnlocked = Ui(p_go, "Unlocked");
            p.m_particles = Ui(p_go, "Particles");
            p.m_stars = new List<GameObject>();
            // Builds three star groups, Stars0 to Stars2, each holding one Star image, added to
            // m_stars in that order.
            for (int i = 0; i < 3; i++)
            {
                GameObject l_stars = Ui(p_go, "Stars" + i);
                Picture(l_stars, "Star");
                p.m_stars.Add(l_stars);
            }
        });
    }

    private static void LeagueUI(GameObject p_go)
    {
        // Name and Threshold texts for one league, shared by LeagueCell and the RewardLeague
        // popup.
        Add<LeagueDataDisplay>(p_go, l =>
        {
            l.m_name = Label(p_go, "Name");
            l.m_threshold = Label(p_go, "Threshold");
        });
    }

    private static ShopItemDisplay ShopDisplay(GameObject p_go)
    {
        // The Button child is made before the ShopItemDisplay, so its setup can hang the
        // ButtonDisplay, Image and Button on it.
        GameObject l_button = Ui(p_go, "Button");
        return Add<ShopItemDisplay>(p_go, s =>
        {
            s.m_name = Label(p_go, "Name");
            s.m_subtitle = Label(p_go, "Subtitle");
            s.m_image = Picture(p_go, "Image");
            s.m_gameCurrencyIcon = Ui(p_go, "CoinIcon");
            s.m_price = Label(p_go, "Price");
            s.m_buttonDisplay = Add<ButtonDisplay>(l_button, b =>
            {
                b.m_image = Add<Image>(l_button);
                b.m_button = Add<Button>(l_button);
            });
            s.m_timeLeft = Label(p_go, "TimeLeft");
            // Each shop item nests a skin view and a power view, built by SkinUI and PowerUI under
            // their own children.
            s.m_skinSettingDisplay = SkinUI(Ui(p_go, "DailySkin"));
            s.m_powerDisplay = PowerUI(Ui(p_go, "DailyPower"));
            s.m_animation = Clip(p_go, "shop_idle");
        });
    }

    private static void GameOverPrefab()
    {
        // GameOver holds a rank page and a stars page as separate UI roots, both handed to the
        // GameOver component.
        GameObject l_gameOver = Prefab("GameOver");
        GameObject l_rank = Ui(l_gameOver, "ContentRank"), l_stars = Ui(l_gameOver, "ContentStars");
        GameObject l_ranks = Ui(l_rank, "Ranks"), l_league = Ui(l_stars, "League"), l_race = Ui(l_stars, "Race");
        Add<Canvas>(l_gameOver);
        Add<GameOver>(l_gameOver, g =>
        {
            g.m_contentRank = l_rank;
            g.m_contentStars = l_stars;
            g.m_horizontalLayoutGroup = Add<HorizontalLayoutGroup>(l_ranks);
            g.m_rankingDisplayList = new List<RankingResultDisplay>();
            // Builds four rows, Rank0 to Rank3, matching the four start positions in BuildGame and
            // the four results Program waits for.
            for (int i = 0; i < 4; i++)
            {
                g.m_rankingDisplayList.Add(RankRow(Ui(l_ranks, "Rank" + i)));
            }
            g.m_skinSettingDisplay = SkinUI(Ui(l_stars, "Player"));
            g.m_stars = new List<Animation>();
            for (int i = 0; i < 3; i++)
            {
                g.m_stars.Add(Clip(Ui(l_stars, "Star" + i), "star_pop"));
            }
            g.m_leagueDisplay = Add<LeagueDisplay>(l_league, d => d.m_slider = Add<Slider>(l_league));
            g.m_raceDataDisplay = Add<RaceDataDisplay>(l_race, r =>
            {
                r.m_progress = Label(l_race, "Progress");
                r.m_slider = Add<Slider>(l_race);
            });
            g.m_rewardProgress = Ui(l_stars, "RewardProgress");
            g.m_rewardUnavailable = Ui(l_stars, "RewardUnavailable");
            g.m_halo = Ui(l_stars, "Halo");
            g.m_raceCount = Label(l_stars, "RaceCount");
            // Both bottom bars play the same bottom_bar clip.
            g.m_bottomBarContinue = Clip(Ui(l_gameOver, "BottomBarContinue"), "bottom_bar");
            g.m_bottomBarEnd = Clip(Ui(l_gameOver, "BottomBarEnd"), "bottom_bar");
        });

        // The share button's screenshot: a preview that a share camera's picture fills.
        GameObject l_shareCamera = Prefab("ShareCamera"), l_screenshot = Ui(l_gameOver, "Screenshot"), l_preview = Ui(l_screenshot, "Preview");
        // ShareCamera is its own registered prefab, not a child of GameOver. The
        // ScreenshotController on the Screenshot child only keeps a reference to it.
        Add<Camera>(l_shareCamera);
        Add<ScreenshotController>(l_screenshot, s =>
        {
            s.m_share = l_shareCamera;
            s.m_image = Picture(l_preview, "Image");
            // This cast holds because Ui creates every object with a RectTransform.
            s.m_preview = (RectTransform)l_preview.transform;
            s.m_previewRoot = Ui(l_gameOver, "Share").transform;
        });
    }

    /// <summary>
    /// One ranking row: a Root child holds the background, flag, name, rank, animation and skin
    /// view. Both casts rely on Ui's RectTransform; an object made by Child would throw
    /// InvalidCastException.
    /// </summary>
    private static RankingResultDisplay RankRow(GameObject p_row)
    {
        GameObject l_root = Ui(p_row, "Root");
        return Add<RankingResultDisplay>(p_row, r =>
        {
            r.m_rectTransform = (RectTransform)p_row.transform;
            r.m_root = (RectTransform)l_root.transform;
            r.m_background = Picture(l_root, "Background");
            r.m_image = Picture(l_root, "Flag");
            r.m_name = Label(l_root, "Name");
            r.m_rank = Label(l_root, "Rank");
            r.m_animation = Clip(l_root, "rank_appear");
            r.m_skinSettingDisplay = SkinUI(l_root);
        });
    }
}
