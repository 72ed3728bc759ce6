/*
 * The bomb launcher ulti: every m_interval seconds throws a bomb forward from its blob, and
 * removes itself after m_duration seconds.
 */
using UnityEngine;

public class BombLauncher : MonoBehaviour
{
    public Blob m_sender;
    public GameObject m_bomb;
    public float m_interval = 0.75f;
    public float m_duration = 6f;
    public Vector2 m_force = new Vector2(12f, 4f);

    private float _elapsed;
    private float _next;

    private void Update()
    {
        _elapsed += Time.deltaTime;
        if (_elapsed >= m_duration)
        {
            Destroy(gameObject);
            return;
        }

        _next -= Time.deltaTime;
        if (_next <= 0f)
        {
            _next = m_interval;
            GameObject l_bomb = PoolManager.SpawnObject(m_bomb, transform.position, Quaternion.identity);
            l_bomb.GetComponent<Kill>().m_sender = m_sender;
            Rigidbody2D l_body = l_bomb.GetComponent<Rigidbody2D>();
            l_body.velocity = Vector2.zero;
            l_body.AddForce(m_force, ForceMode2D.Impulse);
        }
    }
}
