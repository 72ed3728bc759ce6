/*
 * Each time the object is enabled, it is returned to PoolManager after m_delay seconds.
 */
using UnityEngine;

public class ReleaseAfterDelay : MonoBehaviour
{
    public float m_delay = 1f;

    private void OnEnable()
    {
        Invoke("Release", m_delay);
    }

    public void Release()
    {
        PoolManager.ReleaseObject(gameObject);
    }
}
