/*
 * Decides, each time Evaluate is called, whether a computer-controlled racer fires its one
 * equipped power, and fires it through PowerSystem.Trigger. SetPower picks the power and loads its
 * uses from game data. Awake must run first so the layer masks, the collider buffer and the
 * sibling Move and Blob components are cached. Evaluate first checks the cooldown, the remaining
 * uses, that the racer is alive and unfinished, and a random roll that grows with race progress.
 * It then applies a test specific to the power, based on nearby racers or physics overlaps, while
 * Update counts the cooldown down between calls.
 */
using UnityEngine;
public class AIPower : MonoBehaviour
{
    /// <summary>
    /// Seconds before another power may fire; Trigger sets it to 1, Update drains it, and Evaluate
    /// only proceeds once it is at or below zero.
    /// </summary>
    float _cooldown;

    PowerType _powerType;

    Transform _transform;
    /// <summary>
    /// Remaining uses of the power; Trigger decrements it and Evaluate refuses to fire at zero.
    /// </summary>
    int _count;
    Move _move;
    Blob _blob;

    /// <summary>
    /// Both are bit masks, not layer indices: the first matches only Danger, the second adds the
    /// obstacle, effect, surface and platform layers used by the speed-boost ray.
    /// </summary>
    int _layerDanger, _layerObstacle;

    /// <summary>
    /// Result buffer reused by the non-allocating overlap queries; hits beyond eight are dropped,
    /// but only the hit count is used here.
    /// </summary>
    Collider2D[] _colliders;

    void Awake()
    {
        _colliders = new Collider2D[8];

        _layerDanger = LayerMask.GetMask("Danger");
        _layerObstacle = LayerMask.GetMask("Danger", "Obstacle", "ObstacleEffect", "Surface", "Plateform");

        _transform = transform;

        _move = _transform.GetComponent<Move>();
        _blob = _transform.GetComponent<Blob>();

    }

    public void SetPower(PowerType p_powerType)
    {
        _powerType = p_powerType;
        // The use count comes from the first game-data entry whose type matches, so calling this
        // again refills the count to that full value.
        _count = Bloop.Game.Data.m_powers.Find(p => p.m_type == _powerType).m_count;
    }

    void Trigger()
    {
        _cooldown = 1f;
        // Both limits change before the power runs, so every successful Evaluate costs one use and
        // one second of cooldown.
        _count--;

        PowerSystem.Trigger(_powerType, _move, _blob);
    }

    void Update()
    {
        // Once uses run out the cooldown stops draining, which has no effect because Evaluate also
        // requires a positive count.
        if (_cooldown > 0f && _count > 0)
        {
            _cooldown -= Time.deltaTime;
        }
    }

    public bool Evaluate()
    {
        bool decision = false;

        if (_cooldown <= 0f && _count > 0 && !_blob.Killed && !_blob.m_raceFinish)
        {
            // Race progress as a fraction, e.g. x = 30 with a race length of 100 gives 0.3, so the
            // roll below passes about 30% of calls; at or past the finish it always passes, and at
            // or behind x = 0 it never does.
            float ratio = _transform.position.x / GameplayController.RaceLength;

            if (Random.Range(0f, 1f) < ratio)
            {
                //Danger Close
                if (_powerType == PowerType.ExtraJump || _powerType == PowerType.ExtraJump2 || _powerType == PowerType.ExtraJump3)
                {

                    // Fires when any Danger collider overlaps a circle of radius 3 centred 2 units
                    // ahead on x.
                    if (Physics2D.OverlapCircleNonAlloc(_transform.position + Vector3.right * 2f, 3f, _colliders, _layerDanger) > 0)
                    {
                        decision = true;
                        Trigger();
                    }

                }
                else if (_powerType == PowerType.Fireball || _powerType == PowerType.Fireball2 || _powerType == PowerType.Fireball3 || _powerType == PowerType.Slime || _powerType == PowerType.Slime2 || _powerType == PowerType.Slime3)
                {

                    // Each other racer gets a 1-in-4 roll; it qualifies if it is 4 to 6 units away
                    // and more than 2 units further along x, and the first match fires and ends
                    // the scan.
                    for (int i = 0; i < GameplayController.Blobs.Count; i++)
                    {
                        Transform blob = GameplayController.Blobs[i];
                        // Excludes this racer's own transform from the list.
                        if (_transform != blob)
                        {
                            if (Random.Range(0, 4) == 0)
                            {
                                float dist = Vector3.Distance(_transform.position, blob.position);
                                if (dist > 4f && dist < 6f)
                                {
                                    if (blob.position.x > _transform.position.x + 2f)
                                    {
                                        decision = true;
                                        Trigger();
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
                //Behind
                else if (_powerType == PowerType.Jelly || _powerType == PowerType.Jelly2 || _powerType == PowerType.Jelly3 || _powerType == PowerType.Poo || _powerType == PowerType.Poo2 || _powerType == PowerType.Poo3 || _powerType == PowerType.Mine || _powerType == PowerType.Mine2 || _powerType == PowerType.Mine3 || _powerType == PowerType.SpiderWeb || _powerType == PowerType.SpiderWeb2 || _powerType == PowerType.SpiderWeb3 || _powerType == PowerType.Bomb || _powerType == PowerType.Bomb2)
                {

                    // Only racers ahead on x are considered, each with a 1-in-5 roll, and the
                    // power fires if one lies between 4 and 8 units away.
                    for (int i = 0; i < GameplayController.Blobs.Count; i++)
                    {
                        Transform blob = GameplayController.Blobs[i];
                        if (_transform != blob)
                        {
                            if (_transform.position.x < blob.position.x)
                            {
                                if (Random.Range(0, 5) == 0)
                                {
                                    float dist = Vector3.Distance(_transform.position, blob.position);
                                    if (dist < 8f && dist > 4f)
                                    {
                                        decision = true;
                                        Trigger();
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
                else if (_powerType == PowerType.LaserRing || _powerType == PowerType.LaserRing2 || _powerType == PowerType.DarkSide)
                {

                    // Same 4-to-8-unit window and 1-in-5 roll per racer, but in any direction.
                    for (int i = 0; i < GameplayController.Blobs.Count; i++)
                    {
                        Transform blob = GameplayController.Blobs[i];
                        if (_transform != blob)
                        {
                            if (Random.Range(0, 5) == 0)
                            {
                                float dist = Vector3.Distance(_transform.position, blob.position);
                                if (dist < 8f && dist > 4f)
                                {
                                    decision = true;
                                    Trigger();
                                    break;
                                }
                            }
                        }
                    }

                }
                else if (_powerType == PowerType.Shield || _powerType == PowerType.Shield2)
                {

                    // Clears leftovers from earlier queries in the shared buffer before the
                    // overlap.
                    for (int i = 0; i < _colliders.Length; i++) _colliders[i] = null;

                    // Fires on a coin flip when no shield is already active and any Danger
                    // collider lies within 5 units of the racer.
                    if (!_blob.HasShield && Random.Range(0, 2) == 0 && Physics2D.OverlapCircleNonAlloc(_transform.position, 5f, _colliders, _layerDanger) > 0)
                    {
                        decision = true;
                        Trigger();
                    }

                }
                else if (_powerType == PowerType.SpeedBoost || _powerType == PowerType.SpeedBoost2)
                {

                    // A ray that hits nothing reports distance 0, so this passes when the next 8
                    // units to the right hold no collider on the obstacle mask, and also when the
                    // ray starts inside one.
                    if (Physics2D.Raycast(_transform.position, Vector2.right, 8f, _layerObstacle).distance == 0f)
                    {

                        if (Random.Range(0, 2) == 0)
                        {
                            // After a coin flip, boosts when the racer is more than 10 units from
                            // the player, above y = 6, or past 90% of the race.
                            if (Vector3.Distance(_transform.position, GameplayController.Player.position) > 10f || _transform.position.y > 6f || ratio > 0.9f)
                            {
                                decision = true;
                                Trigger();
                            }
                        }

                    }
                }

                else if (_powerType == PowerType.MiniThunder || _powerType == PowerType.MiniThunder2)
                {
                    // Only racers not in first place use it, and only while the thunder cooldown
                    // kept on PowerSystem has run out.
                    if (GameplayController.GetRank(_transform) != 1)
                    {
                        if (PowerSystem.m_thunderCooldown <= 0f)
                        {
                            bool condition = ratio > 0.5f;

                            if (condition && Random.Range(0, 5) == 0)
                            {
                                // The cooldown is static, so setting it blocks every AIPower's
                                // thunder for 2 seconds, not just this racer's.
                                PowerSystem.m_thunderCooldown = 2f;

                                decision = true;
                                Trigger();
                            }
                        }
                    }
                }
                else if (_powerType == PowerType.Thunder || _powerType == PowerType.Invincibility || _powerType == PowerType.HotChili || _powerType == PowerType.SuperSaiyan)
                {

                    // Starts true late in the race (past 90%); the rank tests below can only
                    // switch it on.
                    bool condition = ratio > 0.9f;

                    // The leader fires when the second-placed racer is within 8 units; any other
                    // racer fires when more than 16 units from the leader.
                    if (GameplayController.GetRank(_transform) == 1)
                    {
                        Transform blob = GameplayController.GetBlob(2);
                        if (Vector3.Distance(_transform.position, blob.position) < 8f)
                        {
                            condition = true;
                        }
                    }
                    else
                    {
                        Transform blob = GameplayController.GetBlob(1);
                        if (Vector3.Distance(_transform.position, blob.position) > 16f)
                        {
                            condition = true;
                        }
                    }

                    // Plain Thunder also obeys the shared thunder cooldown, overriding the tests
                    // above; the other three powers in this branch ignore it.
                    if (_powerType == PowerType.Thunder && PowerSystem.m_thunderCooldown > 0f)
                    {
                        condition = false;
                    }

                    if (Random.Range(0, 5) == 0 && condition)
                    {
                        if (_powerType == PowerType.Thunder)
                        {
                            PowerSystem.m_thunderCooldown = 2f;
                        }

                        decision = true;
                        Trigger();
                    }

                }


                else if (_powerType == PowerType.BombLauncher)
                {

                    int count = 0;

                    for (int i = 0; i < GameplayController.Blobs.Count; i++)
                    {
                        Transform blob = GameplayController.Blobs[i];
                        float dist = Vector3.Distance(_transform.position, blob.position);
                        if (_transform != blob && dist < 10f)
                        {
                            count++;
                        }
                    }
                    // The chance of firing is count in 5, e.g. 2 racers within 10 units give 2/5,
                    // and 5 or more always fire.
                    if (Random.Range(0, 5) < count)
                    {
                        decision = true;
                        Trigger();
                    }
                }
            }
        }

        // True only when a power was fired during this call.
        return decision;
    }
}
