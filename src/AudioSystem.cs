/*
 * Persistent singleton that owns the music and shared effects AudioSources and exposes static
 * play, pause and mute calls. The first instance to wake registers itself and survives scene
 * loads. It also subscribes to video ad events, muting all audio while an ad shows and restoring
 * it afterwards. Mute preferences live on Bloop.Game.User, and changes to them are announced with
 * AudioMuteEvent so emitters can pause their loops. Clips are looked up by key through AudioDB.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioSystem : MonoBehaviour
{
    static AudioSystem _instance;

    public AudioSource m_music;
    public AudioSource m_sfx;
    public UnityEngine.Audio.AudioMixerGroup m_mixer;

    bool _muteAll = false;
    string _currentMusic;

    Transform _transform;

    void Awake()
    {
		// Later instances skip registration and are never the target of the static calls.
		if (_instance == null)
		{
            _transform = transform;

			_instance = this;
			
			DontDestroyOnLoad(this.gameObject);
			NotificationSystem.Subscribe(this);
		}
	}

    void Start()
    {
        // Reads through _instance, so the saved music preference is always applied to the
        // registered music source.
        _instance.m_music.mute = Bloop.Game.User.m_musicMute;
    }

    public void HandleEvent(VideoAdSkippableCompleteEvent p_event)
    {
        MuteAll(false);
    }

    public void HandleEvent(VideoAdCompleteEvent p_event)
    {
        MuteAll(false);
    }

    public void HandleEvent(VideoAdDisplayEvent p_event)
    {
        MuteAll(true);
    }

    public static void MuteAll(bool p_muteAll)
    {
        if (_instance != null)
        {
            // This flag only gates effects; music is muted directly below.
            _instance._muteAll = p_muteAll;

            if (p_muteAll)
            {
                _instance.m_music.mute = true;
            }
            else
            {
                // Ending an ad restores the user's music preference rather than unmuting, so music
                // muted in settings stays muted.
                _instance.m_music.mute = Bloop.Game.User.m_musicMute;
            }
        }
    }

    public static void MuteMusic(bool p_mute)
    {
           if (_instance != null)
           {
                Bloop.Game.User.m_musicMute = p_mute;
			    _instance.m_music.mute = p_mute;

                NotificationSystem.Publish(new AudioMuteEvent());
		   }
    }

	public static void MuteSFX(bool p_mute)
	{
           // The effects preference is stored and announced even when no AudioSystem exists,
           // because PlaySFX reads it at play time.
           Bloop.Game.User.m_sfxMute = p_mute;

           NotificationSystem.Publish(new AudioMuteEvent());
    }

    public static void EnableMixer(bool p_enable)
    {
		if (_instance != null)
        {
            // A null group sends the music straight to the default output.
            _instance.m_music.outputAudioMixerGroup = (p_enable) ? _instance.m_mixer : null;
        }
    }

	public static void PlayMusic(string p_music)
    {
            // The same key replays only when the music has stopped, so a repeated call with the
            // current track does not restart it.
            if (_instance._currentMusic != p_music || !_instance.m_music.isPlaying)
            {
                AudioClip clip = AudioDB.Get(p_music);

                if (clip != null)
                {
                    _instance._currentMusic = p_music;
                    _instance.m_music.clip = clip;
                    _instance.m_music.Play();
                }
            }
    }

    public static void StopMusic()
    {
        if (_instance != null)
        {            
			_instance.m_music.Stop();
        }
    }

    public static void PlaySFX (string p_key)
	{
        if (Bloop.Game.User.m_sfxMute == false && _instance != null && !_instance._muteAll)
        {
            AudioClip clip = AudioDB.Get(p_key);

			// Every key-only effect plays as an overlapping one-shot on this one shared source.
			_instance.m_sfx.PlayOneShot(clip);	
        }
	}

    public static void PlaySFX(string p_key, AudioSource p_source, bool p_override = false)
    {
        if (p_source != null && !string.IsNullOrEmpty(p_key) && Bloop.Game.User.m_sfxMute == false && _instance != null && !_instance._muteAll)
        {
            AudioClip clip = AudioDB.Get(p_key);

            if (p_override)
            {
                // Stop cuts any clip already playing on that source so the new one-shot plays
                // alone.
                p_source.Stop();
                p_source.PlayOneShot(clip);
            }
            else
            {
                p_source.PlayOneShot(clip);
            }
        }
    }

    public static void PlaySFXLoop(string p_key, AudioSource p_source)
    {
        if (p_source != null && !string.IsNullOrEmpty(p_key) && Bloop.Game.User.m_sfxMute == false && _instance != null && !_instance._muteAll)
        {
            AudioClip clip = AudioDB.Get(p_key);

            // Looping playback replaces the source's clip, unlike the one-shot paths.
            p_source.loop = true;
            p_source.clip = clip;

            p_source.Play();
        }
    }

    public static void PauseMusic()
    {
        if (_instance != null)
        {

            _instance.m_music.Pause();
        }
    }

    public static void ResumeMusic()
    {
        if (_instance != null)
        {
            _instance.m_music.UnPause();
        }
    }
	
    public static void SetPosition(Vector3 p_pos)
    {
        // Moves the registered instance's GameObject.
        _instance._transform.position = p_pos;
    }
}
