/*
 * Turns a fireball on each physics step to face its direction of travel.
 */
using UnityEngine;

public class AIFireball : MonoBehaviour
{
    public Rigidbody2D m_rigidbody2D;

    private Vector2 _rigidBodyVelocity;
    private float _orientation;

    public void FixedUpdate()
    {
        _rigidBodyVelocity = m_rigidbody2D.velocity;
        // Atan2 gives radians; the factor converts them to the degrees that MoveRotation takes.
        _orientation = Mathf.Atan2(_rigidBodyVelocity.y, _rigidBodyVelocity.x) * 57.29578f;
        m_rigidbody2D.MoveRotation(_orientation);
    }
}
