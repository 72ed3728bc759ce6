/*
 * On wake, snaps the assigned Animator to the start of the named state with no blend.
 */
using UnityEngine;
using UnityEngine.UI;
using Bloop;

public class AnimatorSetState : MonoBehaviour
{
    public Animator m_animator;
    public string m_state;

    private void Awake()
    {
        m_animator.CrossFade(m_state, 0.0f, 0, 0);
    }
}
