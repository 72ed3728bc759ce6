/*
 * What Unity's scene files hold: the builders of the scenes Boot, SceneMenu and SceneGame, and the
 * physics layer settings of the project. Register creates the prefabs (Prefabs.cs) and registers
 * the scenes; calling it again replaces both.
 */
using System;
using System.Collections.Generic;
using Bloop;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static partial class Scenes
{
    /// <summary>
    /// Prefabs are created here rather than inside a builder, so every scene built later finds the
    /// _prefabs entries it reads.
    /// </summary>
    public static void Register()
    {
        CreatePrefabs();
        Host.RegisterScene("Boot", BuildBoot);
        Host.RegisterScene("SceneMenu", BuildMenu);
        Host.RegisterScene("SceneGame", BuildGame);
    }

    private static void BuildBoot()
    {
        // Layer collision matrix: a blob meets the finish with its root only (layer Blob), never with
        // its ring points (Softbody) or its laser ring (Danger); its root ignores its ring points.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Softbody"), LayerMask.NameToLayer("Finish"));
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Danger"), LayerMask.NameToLayer("Finish"));
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Blob"), LayerMask.NameToLayer("Softbody"));

        // On the Systems root, the Transition and Flash children are switched off before
        // SceneSystem takes them as its roots.
        GameObject l_systems = new GameObject("Systems");
        GameObject l_transition = Child(l_systems, "Transition"), l_flash = Child(l_systems, "Flash");
        l_transition.SetActive(false);
        l_flash.SetActive(false);
        Add<Game>(l_systems);
        Add<CryptoSystem>(l_systems, c => c.m_keyLocal = "7f3a9c1e5b2d8046f1e3c5a7b9d0e2f4");
        Add<AudioSystem>(l_systems, a =>
        {
            a.m_music = Add<AudioSource>(Child(l_systems, "Music"));
            a.m_sfx = Add<AudioSource>(Child(l_systems, "SFX"));
            a.m_mixer = new AudioMixerGroup { name = "Muffled" };
        });
        Add<SceneSystem>(l_systems, s =>
        {
            // Transitions follow a linear 0-to-1 curve, with m_time set to 0.3.
            s.m_animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            s.m_time = 0.3f;
            s.m_root = l_transition;
            s.m_transition = Resources.Load<Material>("transition");
            s.m_rootFlash = l_flash;
            s.m_canvasGroupFlash = Add<CanvasGroup>(l_flash);
        });
        Add<PowerSystem>(l_systems);
        Add<AdSystem>(l_systems);
        Add<NetworkSystem>(l_systems, n => n.pingUrl = "http://localhost:8080/");
        Add<ScreenshotSystem>(l_systems);
        Add<NativeShare>(l_systems);
        Add<GiftSystem>(l_systems);

        // The Loader aims at SceneMenu, the scene Program.Boot waits for.
        Add<LoadScene>(new GameObject("Loader"), l =>
        {
            l.m_sceneName = "SceneMenu";
            l.m_autoLoad = 0.1f;
        });
    }

    private static void BuildMenu()
    {
        MainCamera(new GameObject("Main Camera"));
        // The menu root is created with a RectTransform, so the Ui children under it are UI
        // objects.
        GameObject l_menu = new GameObject("Menu", typeof(RectTransform));
        ShopPanel(Ui(l_menu, "Shop"));

        GameObject l_collection = Ui(l_menu, "Collection");
        HorizontalScrollSnap l_snap = Carousel(l_collection);
        // Collection builds its cells from the CollectionCell and CollectionHolder prefabs under
        // the carousel's Content transform.
        Add<Collection>(l_collection, c =>
        {
            c.m_prefabCell = _prefabs["CollectionCell"];
            c.m_prefabCellHolder = _prefabs["CollectionHolder"];
            c.m_root = l_snap.m_content;
            c.m_horizontalScrollSnap = l_snap;
        });

        GameObject l_leagues = Ui(l_menu, "Leagues");
        HorizontalScrollSnap l_leagueSnap = Carousel(l_leagues);
        Add<LeaguePanel>(l_leagues, p =>
        {
            p.m_prefabCell = _prefabs["LeagueCell"];
            p.m_root = l_leagueSnap.m_content;
            p.m_horizontalScrollSnap = l_leagueSnap;
        });

        // Creates two buttons, MuteMusic and MuteSFX. Each setup runs inside Add during its own
        // iteration, so each Mute keeps its own type.
        foreach (MuteType l_type in new[] { MuteType.Music, MuteType.SFX })
        {
            GameObject l_mute = Ui(l_menu, "Mute" + l_type);
            Add<Mute>(l_mute, m =>
            {
                m.m_type = l_type;
                m.m_image = Add<Image>(l_mute);
                m.m_on = Resources.Load<Sprite>("ui_sound_on");
                m.m_off = Resources.Load<Sprite>("ui_sound_off");
            });
        }

        Add<Leaderboard>(Ui(l_menu, "Leaderboard"));
        GameObject l_admin = Ui(l_menu, "Admin");
        Add<ResetData>(l_admin, r => r.m_adminPanel = Ui(l_admin, "AdminPanel"));
        Add<RestorePurchase>(Ui(l_menu, "RestorePurchase"));
        Add<Popup>(Ui(l_menu, "Gift"), p => p.m_popup = _prefabs["Gift"]);
        GameObject l_play = Ui(l_menu, "Play");
        // Play's LoadScene targets SceneGame. Program.StartRace finds it by that name and calls
        // Load.
        Add<LoadScene>(l_play, l => l.m_sceneName = "SceneGame");
        Add<AudioClick>(l_play);
    }

    // Objects wake in creation order: the camera and the PatternGenerator before the
    // GameplayController, whose Awake builds the track and the blobs.
    private static void BuildGame()
    {
        // The camera is a child of the rig and keeps a zero local position. FollowTarget on the
        // rig applies the (4, 0, -10) offset.
        GameObject l_rig = new GameObject("CameraRig"), l_camera = MainCamera(Child(l_rig, "Main Camera"));
        FollowTarget l_follow = Add<FollowTarget>(l_rig, f =>
        {
            f.m_camera = true;
            f.m_coef = new Vector3(1f, 1f, 0f);
            f.m_offset = new Vector3(4f, 0f, -10f);
            f.m_speed = 5f;
            f.m_minY = 0f;
            f.m_maxY = 8f;
            f.m_posMinY = 2f;
            f.m_posMaxY = 7f;
            f.m_orthographicSizeMin = 6f;
            // MainCamera's orthographic size of 6 equals m_orthographicSizeMin here.
            f.m_orthographicSizeMax = 9f;
        });
        // BoostEffect starts with a clear colour, so it shows nothing until its colour changes.
        SpriteRenderer l_boost = Add<SpriteRenderer>(Child(l_camera, "BoostEffect"), s => s.color = Color.clear);
        Animation l_thunder = Clip(Child(l_camera, "ThunderEffect"), "thunder_flash");
        Animation l_blood = Clip(Child(l_camera, "BloodEffect"), "blood_splash");
        List<ParticleSystem> l_stains = new List<ParticleSystem>();
        // Builds two Stain particle systems under the camera, both inactive, passed to
        // GameplayController as m_stains.
        for (int i = 0; i < 2; i++)
        {
            GameObject l_stain = Child(l_camera, "Stain" + i);
            l_stain.SetActive(false);
            l_stains.Add(Add<ParticleSystem>(l_stain));
        }

        PatternGenerator l_generator = Add<PatternGenerator>(new GameObject("PatternGenerator"), p =>
        {
            p.m_segmentBorderPrefab = _prefabs["SegmentBorder"].GetComponent<MeshFilter>();
            p.m_segmentPlanPrefab = _prefabs["SegmentPlan"].GetComponent<MeshFilter>();
            p.m_data = Resources.Load<PatternData>("PatternData");
            // Difficulty weights of 1, 2 and 1 give normal twice the weight of easy and hard.
            p._easyWeight = 1f;
            p._normalWeight = 2f;
            p._hardWeight = 1f;
        });

        GameObject l_environment = new GameObject("Environment"), l_backdrop = Child(l_environment, "Backdrop");
        Add<EnvironmentController>(l_environment, e =>
        {
            e.m_background = Add<SpriteRenderer>(Child(l_environment, "Background"));
            e.m_root = l_backdrop.transform;
            e.m_rootCamera = l_camera.transform;
            e.m_rootParticles = Child(l_environment, "Particles").transform;
        });
        Add<Parallax>(l_backdrop, p => p.m_coef = new Vector2(0.8f, 0.5f));

        GameObject l_hud = new GameObject("HUD", typeof(RectTransform));
        PlayerController l_tapArea = Add<PlayerController>(Ui(l_hud, "TapArea"));
        // The setup lambda captures the loop variable i, but still reads 0, 1 and 2. That works
        // only because Add invokes the setup before the loop moves on.
        for (int i = 0; i < 3; i++)
        {
            GameObject l_power = Ui(l_hud, "Power" + i);
            Add<PowerController>(l_power, p =>
            {
                p.m_indexPower = i;
                p.m_image = Add<Image>(l_power);
                p.m_image.material = Resources.Load<Material>("ui_power");
                p.m_counter = Picture(l_power, "Counter");
                p.m_counterText = Label(p.m_counter.gameObject, "Count");
                p.m_animation = Clip(l_power, "power_press");
            });
        }
        // The markers rect is 600 by 40 and becomes the parent for RaceBarMarker copies in
        // GameplayController.
        GameObject l_raceBar = Ui(l_hud, "RaceBar"), l_markers = Ui(l_raceBar, "Markers");
        ((RectTransform)l_markers.transform).sizeDelta = new Vector2(600f, 40f);
        Animator l_countdown = Add<Animator>(Ui(l_hud, "Countdown"));

        Add<GameController>(new GameObject("GameController"), g =>
        {
            g.m_start = l_countdown;
            g.m_gameOver = _prefabs["GameOver"];
        });

        // The opponent data exists only in memory. Its list starts empty and UpdateList runs
        // before GameplayController receives it.
        OpponentData l_opponents = ScriptableObject.CreateInstance<OpponentData>();
        l_opponents.m_opponents = new List<OpponentSetting>();
        l_opponents.UpdateList();
        GameObject l_gameplay = new GameObject("Gameplay");
        Add<GameplayController>(l_gameplay, g =>
        {
            g.m_stainMaterial = Resources.Load<Material>("stain");
            g.m_patternGenerator = l_generator;
            g.m_opponentData = l_opponents;
            g.m_playerPrefab = _prefabs["Player"];
            g.m_opponentPrefab = _prefabs["Opponent"];
            g.m_positions = new List<Transform>();
            // Four start points are placed at x 0.5, 1.5, 2.5 and 3.5, y 1, as children of
            // Gameplay.
            for (int i = 0; i < 4; i++)
            {
                GameObject l_start = Child(l_gameplay, "Start" + i);
                l_start.transform.position = new Vector3(0.5f + i, 1f, 0f);
                g.m_positions.Add(l_start.transform);
            }
            g.m_follow = l_follow;
            g.m_playerController = l_tapArea;
            g.m_raceBarRoot = l_raceBar;
            g.m_raceBar = Add<Slider>(l_raceBar);
            g.m_racePositionText = Label(l_raceBar, "Position");
            g.m_racePositionOrdinalText = Label(l_raceBar, "Ordinal");
            g.m_raceBarOpponentParent = (RectTransform)l_markers.transform;
            g.m_raceBarOpponentPrefab = _prefabs["RaceBarMarker"];
            g.m_stains = l_stains;
            g.m_thunderEffect = l_thunder;
            g.m_bloodEffect = l_blood;
            g.m_boostEffectRenderer = l_boost;
        });
    }

    // Helpers

    // A scene's main camera, with the popups' screen blur: an image effect, off until a popup opens.
    private static GameObject MainCamera(GameObject p_go)
    {
        // The MainCamera tag lets Camera.main find this object.
        p_go.tag = "MainCamera";
        Add<Camera>(p_go, c => c.orthographicSize = 6f);
        // BlurOptimized is added disabled, and BlurScreen keeps the reference.
        Add<BlurScreen>(p_go, b => b.m_blur = Add<BlurOptimized>(p_go, o => o.enabled = false));
        return p_go;
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the new object's local transform at identity
    /// under its parent.
    /// </summary>
    private static GameObject Child(GameObject p_parent, string p_name)
    {
        GameObject l_go = new GameObject(p_name);
        l_go.transform.SetParent(p_parent.transform, false);
        return l_go;
    }

    /// <summary>
    /// Same as Child, but with a RectTransform from the start, which the casts in RankRow and
    /// GameOverPrefab rely on.
    /// </summary>
    private static GameObject Ui(GameObject p_parent, string p_name)
    {
        GameObject l_go = new GameObject(p_name, typeof(RectTransform));
        l_go.transform.SetParent(p_parent.transform, false);
        return l_go;
    }

    /// <summary>
    /// The setup runs right after AddComponent and before returning. Nested Adds inside a setup
    /// therefore attach in the order written. A null setup yields a plain component.
    /// </summary>
    private static T Add<T>(GameObject p_go, Action<T> p_setup = null) where T : Component
    {
        T l_component = p_go.AddComponent<T>();
        p_setup?.Invoke(l_component);
        return l_component;
    }

    private static Text Label(GameObject p_parent, string p_name)
    {
        return Add<Text>(Ui(p_parent, p_name));
    }

    private static Image Picture(GameObject p_parent, string p_name)
    {
        return Add<Image>(Ui(p_parent, p_name));
    }

    /// <summary>
    /// Loads the clip from Resources by name and assigns it as the Animation's clip.
    /// </summary>
    private static Animation Clip(GameObject p_go, string p_clip)
    {
        return Add<Animation>(p_go, a => a.clip = Resources.Load<AnimationClip>(p_clip));
    }

    private static HorizontalScrollSnap Carousel(GameObject p_parent)
    {
        GameObject l_snap = Ui(p_parent, "Carousel");
        // Returns the snap whose m_content is the Content child. Shop, Collection and LeaguePanel
        // use it as the root for their cells.
        return Add<HorizontalScrollSnap>(l_snap, h => h.m_content = Ui(l_snap, "Content").transform);
    }

    /// <summary>
    /// Used both for the menu's Shop and for the ShopPopup prefab.
    /// </summary>
    private static void ShopPanel(GameObject p_go)
    {
        HorizontalScrollSnap l_snap = Carousel(p_go);
        Add<Shop>(p_go, s =>
        {
            s.m_root = l_snap.m_content;
            s.m_horizontalScrollSnap = l_snap;
        });
    }
}
