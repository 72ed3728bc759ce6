/*
 * A killing hazard (trap, mine, bomb, fireball, or a blob during an ulti): a blob it touches,
 * other than its sender and not invincible (or finished), loses its shield or dies for m_timer seconds.
 */
using UnityEngine;

public class Kill : MonoBehaviour
{
    public Blob m_sender;
    public float m_timer = 2f;

    private void OnTriggerEnter2D(Collider2D p_other)
    {
        Hit(p_other.GetComponentInParent<Blob>());
    }

    private void OnCollisionEnter2D(Collision2D p_collision)
    {
        Hit(p_collision.collider.GetComponentInParent<Blob>());
    }

    private void Hit(Blob p_blob)
    {
        if (p_blob != null && p_blob != m_sender)
        {
            Strike(p_blob, m_timer);
        }
    }

    public static void Strike(Blob p_blob, float p_timer)
    {
        if (p_blob.Invincibility)
        {
            return;
        }
        if (p_blob.HasShield)
        {
            p_blob.DestroyShield();
        }
        else if (!p_blob.Killed)
        {
            p_blob.Kill(p_timer);
            if (p_blob.Killed)
            {
                NotificationSystem.Publish(new KillEvent(p_blob, p_timer));
            }
        }
    }
}
