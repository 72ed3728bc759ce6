/*
 * Builds a race scene in Awake and runs it each frame. Awake sets the race length from the current
 * league, places the player in a random one of four start slots and opponents in the rest, gives
 * opponents skins drawn from a pool filtered by league progress and difficulty, and adds a
 * race-bar marker for each opponent. The live instance is kept in a static field, so other code
 * can read player state, ranks and blobs through static members, which return defaults when no
 * instance exists. Event handlers start boosts, change camera follow and play effects, while
 * Update eases the camera and boost overlay and, until game over, recomputes the player's rank.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Bloop;


public class GameplayController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and read by every static member, so a later-awakened controller replaces
    /// an earlier one.
    /// </summary>
    private static GameplayController _instance;
    public Material m_stainMaterial;
    public PatternGenerator m_patternGenerator;
	public OpponentData m_opponentData;
    public GameObject m_playerPrefab;
    public GameObject m_opponentPrefab;
    public List<Transform> m_positions;
    public FollowTarget m_follow;
    public PlayerController m_playerController;

    public GameObject m_raceBarRoot;
    public Slider m_raceBar;
    public Text m_racePositionText;
    public Text m_racePositionOrdinalText;
    public RectTransform m_raceBarOpponentParent;
    public GameObject m_raceBarOpponentPrefab;
    /// <summary>
    /// Holds markers for opponents only, in the order the opponents were added to _blobs;
    /// UpdateRacingPosition indexes it with a counter that skips the player.
    /// </summary>
    public List<RectTransform> m_raceBarOpponents;
    public List<ParticleSystem> m_stains;

    private Vector2 _pos;
    private Transform _cameraTransform;
    private Transform _player;
    private Blob _playerBlob;
    private Move _playerMove;
    private Vector3 _playerPos;
    private int _racePosition;
    /// <summary>
    /// Every spawned blob, player included, in start-slot order.
    /// </summary>
    private List<Transform> _blobs;
    private Camera _camera;
    public Animation m_thunderEffect;
    public Animation m_bloodEffect;
    public SpriteRenderer m_boostEffectRenderer;
    private Color _boostEffectColor;

    /// <summary>
    /// Distance along x that counts as the whole race; the race bar and opponent markers divide x
    /// by it.
    /// </summary>
    public static float RaceLength;

    public static Vector3 PlayerPosition
    {
        get
        {
            if (_instance != null) { return _instance._playerPos; }

            return Vector3.zero;
        }
    }

    public static Transform Player
    {
        get
        {
            if (_instance != null) { return _instance._player; }

            return null;
        }
    }

    public static List<Transform> Blobs
    {
        get
        {
            if (_instance != null) { return _instance._blobs; }

            return null;
        }
    }

    public static Blob PlayerBlob
    {
        get
        {
            if (_instance != null) { return _instance._playerBlob; }

            return null;
        }
    }

    public static Move PlayerMove
    {
        get
        {
            if (_instance != null) { return _instance._playerMove; }

            return null;
        }
    }

    public static bool PlayerIsBoosted
    {
        get
        {
            if (_instance != null) { return _instance._playerMove.IsBoosted; }

            return false;
        }
    }

    private void Awake()
    {
        _instance = this;

        // Adds 15 per league index: the first league gives 250 and the third gives 280. IndexOf
        // returns -1 for a league not in the list, which gives 235.
        RaceLength = 250f + (15*Game.Data.m_leagues.IndexOf(Game.User.LeagueCurrent));

        m_patternGenerator.InitLevel(RaceLength);
        _camera = Camera.main;
        _cameraTransform = _camera.transform;
        _blobs = new List<Transform>();
        m_raceBarOpponents = new List<RectTransform>();

        int blobCount = 3;
        // The int overload of Random.Range excludes its upper bound, so this picks 0 to 3, one of
        // the four slots the spawn loop visits.
        int playerBlobInd = Random.Range(0, blobCount + 1);


		// One setting per opponent slot; the spawn loop uses them in order through opponentCount.
		List<OpponentSetting> opponents = m_opponentData.GetRandomOpponents(blobCount);
        int opponentCount = 0;




        League current = Game.User.LeagueCurrent;
        int index = Game.Data.m_leagues.IndexOf(current);
        List<SkinSetting> skin = new List<SkinSetting>();
        for (int i = 0; i < Game.Data.m_leagues.Count; i++)
        {
            League league = Game.Data.m_leagues[i];
            // Leagues the user has not reached by points add no skins.
            if(Game.User.m_leaguePoint < league.m_threshold)
                continue;

            for (int j = 0; j < league.m_unlockedSkinId.Count; j++)
            {
                SkinSetting tmp = Game.Data.m_skins.Find(s => s.m_id == league.m_unlockedSkinId[j]);
                // Eligibility depends on how far this league is behind the current one: the
                // current or a later league allows commons, rares above 0.35 difficulty and
                // legendaries above 0.65; one back allows rares, commons below 0.65 and
                // legendaries above 0.35; two back allows legendaries, commons below 0.35 and
                // rares below 0.65; three back allows only legendaries. The tiers overlap, because
                // a league at the current index also satisfies i >= index-1. For example, at
                // difficulty 0.5 a common from the current league passes the first clause. A skin
                // listed by several leagues is added once for each, which raises its chance in the
                // draw.
                if( (i >= index && (
                    ((tmp.m_rarity == Rarity.Common)) ||
                    (tmp.m_rarity == Rarity.Rare && Game.Difficulty > 0.35f) ||
                    (tmp.m_rarity == Rarity.Legendary && Game.Difficulty > 0.65f)
                    )) ||
                    (i >= (index-1) && (
                        (tmp.m_rarity == Rarity.Rare) ||
                        ((tmp.m_rarity == Rarity.Common) && Game.Difficulty < 0.65f) ||
                        (tmp.m_rarity == Rarity.Legendary && Game.Difficulty > 0.35f)
                        )) ||
                    (i >= (index-2) && (
                        (tmp.m_rarity == Rarity.Legendary) ||
                        ((tmp.m_rarity == Rarity.Common) && Game.Difficulty < 0.35f) ||
                        (tmp.m_rarity == Rarity.Rare && Game.Difficulty < 0.65f)
                        )) ||
                    (i >= (index-3) && (
                        (tmp.m_rarity == Rarity.Legendary)))
                    )
                {
                    skin.Add(tmp);
                }
            }
        }




        // Visits blobCount + 1 = 4 slots. Slots past the end of m_positions spawn nothing,
        // including the player's slot if its index falls there.
        for (int i = 0; i <= blobCount; i++)
        {
            if(i < m_positions.Count)
            {
                GameObject go = null;
                if (i == playerBlobInd)
                {
                    // Player
					go = Instantiate(m_playerPrefab, m_positions[i].position, Quaternion.identity);
					_player = go.transform;
					_playerMove = _player.GetComponent<Move>();
					_playerBlob = _player.GetComponent<Blob>();
					go.GetComponent<Blob>().Init(Game.User.SkinSelected, null);
					go.GetComponent<SkinDisplay>().SetPlayerDisplay();

					m_follow.SetTarget(_player);
					m_playerController.SetMove(_playerMove);
                }
                else
                {
                    // Uniform pick from the pool, so duplicate entries weight that skin more
                    // heavily.
                    SkinSetting item = skin[Random.Range(0, skin.Count)];

                    // Opponent
					go = Instantiate(m_opponentPrefab, m_positions[i].position, Quaternion.identity);
					go.GetComponent<Blob>().Init(item, opponents[opponentCount]);
					go.GetComponent<AI>().SetSkin(item);

                    // Race bar
                    GameObject raceOpponent = Instantiate(m_raceBarOpponentPrefab, m_raceBarOpponentParent);
                    // The marker is created together with its opponent, which keeps the marker
                    // list in the same order as the opponents.
                    m_raceBarOpponents.Add(raceOpponent.GetComponent<RectTransform>());
					
					opponentCount++;
                }

				_blobs.Add(go.transform);
            }
        }
    }

    private void Start()
    {
        Application.targetFrameRate = 60;

        // Registers this object with the notification system; the HandleEvent methods below take
        // the published events.
        NotificationSystem.Subscribe(this);
    }

    public void HandleEvent(StartGameEvent p_event)
    {
        for (int i = 0; i < _blobs.Count; i++)
        {
            // All blobs, the player too, get the same boost toward +x when the race starts.
            _blobs[i].GetComponent<Move>().Boost(Vector3.right);
        }
    }

    public void HandleEvent(FinishEvent p_event)
    {
        if (p_event.m_blob.m_player)
        {
            // Only the player's finish detaches the camera follow; an opponent finishing changes
            // nothing here.
            m_follow.SetTarget(null);
        }
    }

    public void HandleEvent(GameOverEvent p_event)
    {
        m_raceBarRoot.SetActive(false);
    }

    public void HandleEvent(StainEvent p_event)
    {
		if(p_event.m_type == StainType.Slime)
		{
			// Every stain particle system shares this one material, so swapping its texture
			// changes all of them.
			m_stainMaterial.mainTexture = Game.Data.m_stainSlime;
		}
		else
		{
			m_stainMaterial.mainTexture = Game.Data.m_stainPoo;
		}

        for (int i = 0; i < m_stains.Count; i++)
        {
            m_stains[i].gameObject.SetActive(true);
            // Clearing before Play restarts each system with no particles, even if an earlier
            // stain is still visible.
            m_stains[i].Clear();
            m_stains[i].Play();
        }
    }

    public void HandleEvent(KillEvent p_event)
    {
        if (p_event.m_blob.m_player)
        {
            m_follow.SetCoef(1f, 0f, 0f);
            m_bloodEffect.Rewind();
            m_bloodEffect.Play();
            // After the event's timer, ResetFollow sets the second coefficient back to 1. Invoke
            // finds the method by name, so renaming ResetFollow breaks this call without a compile
            // error.
            Invoke("ResetFollow", p_event.m_timer);
        }
    }

    void ResetFollow()
    {
        m_follow.SetCoef(1f, 1f, 0f);
    }

    public void HandleEvent(PowerCloudEvent p_event)
    {
        m_thunderEffect.Rewind();
        m_thunderEffect.Play();
    }

    private void Update()
    {
        if(_playerMove.IsBoosted)
        {
            // Each frame the camera covers a frame-rate-dependent share of the gap to local x =
            // -4: at 60 fps deltaTime * 2 is about 0.033, or roughly 3.3% per frame.
            _cameraTransform.localPosition = Vector3.Lerp(_cameraTransform.localPosition, Vector3.left * 4f, Time.deltaTime * 2f);
            _boostEffectColor = m_boostEffectRenderer.color;
            _boostEffectColor.a = Mathf.Lerp(_boostEffectColor.a, 1f, Time.deltaTime * 4f);
            m_boostEffectRenderer.color = _boostEffectColor;
        }
        else
        {
            _cameraTransform.localPosition = Vector3.Lerp(_cameraTransform.localPosition, Vector3.zero, Time.deltaTime * 2f);
            _boostEffectColor = m_boostEffectRenderer.color;
            _boostEffectColor.a = Mathf.Lerp(_boostEffectColor.a, 0f, Time.deltaTime * 4f);
            // The ease only approaches zero and never reaches it, so alpha is snapped to 0 once it
            // drops below 0.1.
            if(_boostEffectColor.a < 0.1f)
            {
                _boostEffectColor.a = 0f;
            }
            m_boostEffectRenderer.color = _boostEffectColor;
        }

        // Cached so the static PlayerPosition can be read without going through the player's
        // transform.
        _playerPos = _player.position;

        AudioSystem.SetPosition(_cameraTransform.position);

        // After game over the rank and race bar stay at their last values.
        if (!GameController.IsGameOver)
        {
            UpdateRacingPosition();
        }
    }

    private void UpdateRacingPosition()
    {
        if(m_raceBar != null)
        {
            m_raceBar.value = PlayerPosition.x / RaceLength;
        }

        // Rank starts at 1 and rises by one for each other blob strictly ahead on x, so ties don't
        // push the player back. With two opponents ahead and one behind, the rank is 3.
        _racePosition = 1;
        int opponentPosCount = 0;

        for (int i = 0; i < _blobs.Count; i++)
        {
            Transform t = _blobs[i];

            if (t != _player)
            {
                if (t.position.x > _player.position.x) { _racePosition++; }

                // Opponent progress, clamped to 0..1 and scaled to the bar width: x = 125 with
                // RaceLength 250 and a width of 400 gives 200.
                _pos.x = Mathf.Clamp01(t.position.x / RaceLength) * m_raceBarOpponentParent.rect.width;
                _pos.y = 0f;

                m_raceBarOpponents[opponentPosCount].anchoredPosition = _pos;
                opponentPosCount++;
            }
        }

        m_racePositionText.text = _racePosition.ToString();
        m_racePositionOrdinalText.text = Ordinal(_racePosition);

        GameController.Rank = _racePosition;
    }

    /// <summary>
    /// Uses the same strictly-ahead rule for any blob, and returns 1 when there is no instance.
    /// </summary>
    public static int GetRank(Transform p_blob)
    {
        int rank = 1;

        if (_instance != null)
        {
            for (int i = 0; i < _instance._blobs.Count; i++)
            {
                Transform t = _instance._blobs[i];

                if (t != p_blob)
                {
                    if (t.position.x > p_blob.position.x) { rank++; }
                }
            }
        }

        return rank;
    }

    /// <summary>
    /// Returns the first blob in list order whose rank matches. Tied blobs share a rank, so a rank
    /// can be skipped: if two blobs tie for the lead, both are rank 1 and asking for rank 2 returns
    /// null.
    /// </summary>
    public static Transform GetBlob(int p_rank)
    {
        Transform blob = null;

        if (_instance != null)
        {
            for (int i = 0; i < _instance._blobs.Count; i++)
            {
                Transform t = _instance._blobs[i];
                int rank = GetRank(t);

                if (rank == p_rank)
                {
                    blob = t;
                    break;
                }
            }
        }

        return blob;
    }

    public static string Ordinal(int p_pos)
    {
        // Looks up a localized key such as "ordinal.3".
        string output = LanguageManager.GetStringForKey("ordinal." + p_pos);

        return output;
    }
}
