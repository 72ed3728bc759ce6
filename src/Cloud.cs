/*
 * A thunder cloud: flies above its target and strikes it after m_delay seconds, then goes back
 * to the pool.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    public Vector3 m_offset = new Vector3(0f, 3f, 1f);
    public float m_speed = 8f;
    public float m_delay = 1f;
    public float m_timer = 2f;

    private Blob _blob;
    private Transform _target;
    private float _time;

    public void SetTarget(Blob p_blob, Transform p_target)
    {
        _blob = p_blob;
        _target = p_target;
        _time = m_delay;
    }

    private void Update()
    {
        transform.position = Vector3.Lerp(transform.position, _target.position + m_offset, Time.deltaTime * m_speed);

        _time -= Time.deltaTime;
        if (_time <= 0f)
        {
            Kill.Strike(_blob, m_timer);
            PoolManager.ReleaseObject(gameObject);
        }
    }
}
