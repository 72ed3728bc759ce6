/*
 * Moves a blob through all its bodies (the root's and the ring points'). Boost starts the run:
 * from then on each physics step pulls their horizontal speed toward m_speed, faster while
 * boosted and slower while slowed down. Jumps need the ground under the root unless forced.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Acts only on the bodies added through AddRigidbody; nothing moves until some are added.
/// </summary>
public class Move : MonoBehaviour
{
    public float m_speed = 6f;
    public float m_grip = 2f;
    public float m_jumpSpeed = 7f;
    public float m_boostImpulse = 5f;
    public float m_boostFactor = 1.6f;
    public float m_slowdownFactor = 0.5f;
    /// <summary>
    /// Length of the ray cast down from the root for Jump's ground test.
    /// </summary>
    public float m_groundDistance = 0.8f;

    private List<Rigidbody2D> _bodies = new List<Rigidbody2D>();
    private bool _running;
    private float _boost;
    private float _slowdown;
    private int _groundMask;

    public bool IsBoosted { get { return _boost > 0f; } }

    private void Awake()
    {
        // The ground test in Jump hits only these three layers.
        _groundMask = LayerMask.GetMask("Surface", "Plateform", "Obstacle");
    }

    public void AddRigidbody(Rigidbody2D p_body)
    {
        _bodies.Add(p_body);
    }

    public void Jump(bool p_force)
    {
        // p_force skips the ground test entirely.
        if (p_force || Physics2D.Raycast(transform.position, Vector2.down, m_groundDistance, _groundMask))
        {
            for (int i = 0; i < _bodies.Count; i++)
            {
                Vector2 l_velocity = _bodies[i].velocity;
                // Only vertical speed is replaced, so each body keeps its horizontal speed.
                l_velocity.y = m_jumpSpeed;
                _bodies[i].velocity = l_velocity;
            }
        }
    }

    public void Boost(Vector3 p_direction)
    {
        // The first boost starts FixedUpdate's speed steering; before it the bodies are left
        // alone.
        _running = true;
        for (int i = 0; i < _bodies.Count; i++)
        {
            _bodies[i].AddForce(p_direction * m_boostImpulse, ForceMode2D.Impulse);
        }
    }

    public void SetBoost(float p_seconds)
    {
        // Durations overwrite rather than add: a 2 s boost set during a 5 s one leaves 2 s.
        _boost = p_seconds;
    }

    public void SetSlowdown(float p_seconds)
    {
        _slowdown = p_seconds;
    }

    public void TeleportTo(Vector3 p_position)
    {
        transform.position = p_position;
        for (int i = 0; i < _bodies.Count; i++)
        {
            // Each body is synced to its moved transform and stopped, so it carries no old speed.
            _bodies[i].position = _bodies[i].transform.position;
            _bodies[i].velocity = Vector2.zero;
        }
    }

    public void EnablePhysics(bool p_enable)
    {
        for (int i = 0; i < _bodies.Count; i++)
        {
            _bodies[i].simulated = p_enable;
        }
    }

    private void FixedUpdate()
    {
        // Both timers count down every step, even before the run starts, and may go negative; only
        // their sign is read.
        _boost -= Time.fixedDeltaTime;
        _slowdown -= Time.fixedDeltaTime;
        if (!_running)
        {
            return;
        }

        // Example: m_speed 6, both boosted and slowed, gives 6 * 1.6 * 0.5 = 4.8.
        float l_speed = m_speed * (IsBoosted ? m_boostFactor : 1f) * (_slowdown > 0f ? m_slowdownFactor : 1f);
        for (int i = 0; i < _bodies.Count; i++)
        {
            Vector2 l_velocity = _bodies[i].velocity;
            // Eases toward the target by m_grip * step per step; with a 0.02 s step that is 2 *
            // 0.02, 4% of the gap.
            l_velocity.x = Mathf.Lerp(l_velocity.x, l_speed, m_grip * Time.fixedDeltaTime);
            _bodies[i].velocity = l_velocity;
        }
    }
}
