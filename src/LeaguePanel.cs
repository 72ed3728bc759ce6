/*
 * Shows one scrollable cell per league and follows which league page is in view, playing a scroll
 * sound whenever the page changes. Start picks the user's current league as the first page and
 * requests the leaderboard. The cells are built on the first Update that finds m_root set, not in
 * Start. After that, Update compares the snap control's page with _index and feeds m_root's
 * position to every cell each frame. The leaderboard request is asynchronous: it refills
 * SocialGameSystem.TopPlayers and publishes TopPlayersUpdateEvent when scores arrive and again
 * when player names arrive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LeaguePanel : MonoBehaviour
{
    private List<ScalableCell> _cells;
    public GameObject m_prefabCell;
    public Transform m_root;
    public HorizontalScrollSnap m_horizontalScrollSnap;

    /// <summary>
    /// Page of the league in focus, kept equal to the snap control's CurrentPage once initialised.
    /// </summary>
    private int _index;
    /// <summary>
    /// Set on the first Update that builds the cells, so the build runs only once.
    /// </summary>
    private bool _init;

    private void Start()
    {
        _cells = new List<ScalableCell>();
        NotificationSystem.Subscribe(this);

        // With no current league the panel opens on the first league.
        League current = Bloop.Game.User.LeagueCurrent;
        if(current != null)
            _index = Bloop.Game.Data.m_leagues.IndexOf(current);
        else
            _index = 0;
        TopPlayers();
    }
    private void OnEnable()
    {
        // Re-syncs with the page shown while the panel was disabled, but only once the cells
        // exist.
        if (_init)
            UpdateCurrent(m_horizontalScrollSnap.CurrentPage);
    }
    private void UpdateDisplay()
    {
        if (m_root != null)
        {
            // Every league cell is rebuilt from scratch, so cells from an earlier call are dropped
            // first.
            _cells.Clear();
            // Clear prefab containing
            for (int i = m_root.childCount - 1; i >= 0; i--)
            {
                Destroy(m_root.GetChild(i).gameObject);
            }

            // Recreate prefabs from data
            for (int i = 0; i < Bloop.Game.Data.m_leagues.Count; i++)
            {
                League league = Bloop.Game.Data.m_leagues[i];

                GameObject cell = Instantiate(m_prefabCell);
                cell.transform.localPosition = Vector3.zero;

                m_horizontalScrollSnap.AddChild(cell);

                LeagueDataDisplay display = cell.GetComponent<LeagueDataDisplay>();
                display.SetLeagueData(league);

                ScalableCell scalableCell = cell.GetComponent<ScalableCell>();
                // The league's list position, which later picks this cell's reference position in
                // the scroller.
                scalableCell.m_index = i;
                _cells.Add(scalableCell);

            }

            // Positions are refreshed once all cells are added, so the per-cell positions below
            // see the final layout.
            m_horizontalScrollSnap.RefreshPos();
            for (int i = 0; i < _cells.Count; i++)
            {
                _cells[i].SetPosRef(m_horizontalScrollSnap.GetPositionFromIndex(_cells[i].m_index));
            }
        }
    }
    private void Update()
    {
        if (m_root != null)
        {
            if (!_init)
            {
                _init = true;
                UpdateDisplay();
                // Jumps straight to the user's league page. UpdateCurrent then records it and
                // plays the step sound once.
                m_horizontalScrollSnap.GoToScreen(_index, false);
                UpdateCurrent(_index);
            }
            else if (_index != m_horizontalScrollSnap.CurrentPage)
            {
                UpdateCurrent(m_horizontalScrollSnap.CurrentPage);
            }

            for (int i = 0; i < _cells.Count; i++)
            {
                ScalableCell cell = _cells[i];
                // All cells get the root's current position every frame so they can follow
                // scrolling.
                cell.SetPosRef(m_root.localPosition);
            }
        }
    }
    private void UpdateCurrent(int p_newIndex)
    {
        if (m_root != null)
        {
            AudioSystem.PlaySFX("UIScrollStep");
            _index = p_newIndex;
        }
    }
    private void TopPlayers()
    {
        ILeaderboard board = Social.CreateLeaderboard();
        board.id = Bloop.Game.Data.m_leaderboardIOS;
        board.timeScope = TimeScope.AllTime;
        // Requests three entries starting at rank 1, so at most the top three all-time scores.
        board.range = new Range(1, 3);
        board.LoadScores(success =>
        {
            List<string> ids = new List<string>();
            SocialGameSystem.TopPlayers.Clear();
            IScore[] scores = board.scores;
            if (scores.Length > 0)
            {
                for (int i = 0; i < scores.Length; i++)
                {
                    IScore score = scores[i];
                    // Keeps a score only if it is above the last league's threshold and from a
                    // user not yet added. Example: with a last threshold of 1000, scores of 5000
                    // and 800 keep only the 5000 entry.
                    if(score.value > Bloop.Game.Data.m_leagues[Bloop.Game.Data.m_leagues.Count - 1].m_threshold && !ids.Contains(score.userID))
                    {
                        ids.Add(score.userID);
                        SocialGameSystem.TopPlayers.Add(new LeaderboardUser(score.userID, (int)score.value, score.rank));
                    }

                }
                if (SocialGameSystem.TopPlayers.Count > 0)
                {
                    // Names are filled by position, so the i-th profile returned goes to the i-th
                    // kept player.
                    Social.LoadUsers(ids.ToArray(), (IUserProfile[] userProfiles) =>
                    {
                        if (userProfiles.Length > 0)
                        {
                            for (int i = 0; i < userProfiles.Length; i++)
                            {
                                SocialGameSystem.TopPlayers[i].m_name = userProfiles[i].userName;
                            }
                        }
                        NotificationSystem.Publish(new TopPlayersUpdateEvent());
                    });
                }
                // Published straight away, before names load, so listeners first see the entries
                // without names.
                NotificationSystem.Publish(new TopPlayersUpdateEvent());
            }
            else
                Debug.Log("No scores registered");

        });

    }
}
