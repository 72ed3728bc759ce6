/*
 * Plays keyed sound effects on its own AudioSource or, when none is assigned, through
 * AudioSystem's shared source. Emitters with a source subscribe to NotificationSystem on Start.
 * Their AudioMuteEvent handler pauses or resumes looping sounds according to the effects mute
 * preference.
 */
using UnityEngine;

public class AudioEmitter : MonoBehaviour 
{
	public AudioSource m_audioSource;

	public string m_key;

	public bool m_playOnAwake;

	public bool m_playOnLoop;

	public bool m_randomPitch;
	public float m_minPitch;
	public float m_maxPitch;

	public void Start()
	{
		if (m_audioSource != null)
			NotificationSystem.Subscribe(this);
	}

	public void OnEnable()
	{
		// Runs on every enable, not only the first, so re-enabled objects play their sound again.
		if (m_playOnAwake)
			Trigger();
	}

	public void Trigger()
	{
		if (m_audioSource != null)
		{
			if (m_randomPitch)
			{
				m_audioSource.pitch = Random.Range(m_minPitch, m_maxPitch);
			}

			if (m_playOnLoop)
			{
				AudioSystem.PlaySFXLoop(m_key, m_audioSource);	
			}
			else
			{
				AudioSystem.PlaySFX(m_key, m_audioSource);
			}
		}
		else
		{
			AudioSystem.PlaySFX(m_key);
		}
	}

	public void TriggerSFX(string p_key)
	{
		if (m_audioSource != null)
		{
			// Overriding stops whatever the source is playing before the new one-shot.
			AudioSystem.PlaySFX(p_key, m_audioSource, true);	
		}
		else
		{
			AudioSystem.PlaySFX(p_key);
		}
	}

	public void HandleEvent(AudioMuteEvent p_event)
	{
		if (m_audioSource != null)
		{
			if(m_audioSource.loop)
			{
				if (Bloop.Game.User.m_sfxMute == true)
					m_audioSource.Pause();
				else
					m_audioSource.UnPause();
			}
		}
	
	}
}
