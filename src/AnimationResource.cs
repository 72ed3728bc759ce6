/*
 * Loads an AnimationClip from a Resources path when the object wakes and installs it as the
 * default clip of an Animation component, taking the one on the same GameObject when none is
 * assigned.
 */
using UnityEngine;

public class AnimationResource : MonoBehaviour
{
    public Animation m_animation;
    public string m_path;

    private void Awake()
    {
        if (!string.IsNullOrEmpty(m_path))
        {
            AnimationClip _clip = Resources.Load<AnimationClip>(m_path);
            if(m_animation == null)
            {
                m_animation = GetComponent<Animation>();
            }
            if (m_animation!=null && _clip != null)
            {
                m_animation.clip = _clip;
                m_animation.AddClip(_clip, _clip.name);
                // The clip starts only when the component's play-automatically flag is set;
                // otherwise it stays registered under its own name for a later Play call.
                if (m_animation.playAutomatically)
                {
                    m_animation.Play();
                }
            }
        }
    }
}
