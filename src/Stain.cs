/*
 * Slime or poo: a blob it touches, other than its sender and not invincible, is stained and
 * slowed down for m_timer seconds, once per spawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class Stain : MonoBehaviour
{
    public Blob m_sender;
    public StainType m_type;
    public float m_timer = 3f;

    private List<Blob> _stained = new List<Blob>();

    private void OnEnable()
    {
        _stained.Clear();
    }

    private void OnTriggerEnter2D(Collider2D p_other)
    {
        Touch(p_other.GetComponentInParent<Blob>());
    }

    private void OnCollisionEnter2D(Collision2D p_collision)
    {
        Touch(p_collision.collider.GetComponentInParent<Blob>());
    }

    private void Touch(Blob p_blob)
    {
        if (p_blob == null || p_blob == m_sender || p_blob.Invincibility || _stained.Contains(p_blob))
        {
            return;
        }

        _stained.Add(p_blob);
        p_blob.m_display.SetStain(m_timer, m_type);
        p_blob.GetComponent<Move>().SetSlowdown(m_timer);

        AI l_ai = p_blob.GetComponent<AI>();
        if (l_ai != null)
        {
            l_ai.SetStain(true);
        }

        if (p_blob.m_player)
        {
            NotificationSystem.Publish(new StainEvent(m_type));
        }
    }
}
