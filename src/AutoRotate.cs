/*
 * Spins the object about its local z axis each frame by m_speed degrees per second, scaled by
 * frame time.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    public float m_speed;

    private Transform _transform;
    private Vector3 _orientation;

    private void Start()
    {
        _transform = transform;
    }

    private void Update ()
    {
        _orientation = _transform.localRotation.eulerAngles;
        _orientation.z += m_speed * Time.deltaTime;
        _transform.localRotation = Quaternion.Euler(_orientation);
    }
}
