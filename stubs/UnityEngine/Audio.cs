/*
 * Stand-in for Unity's audio (a plain stand-in, not the real engine): nothing is heard. An AudioSource
 * holds its settings, knows whether its clip is playing or paused (a clip plays until it is stopped)
 * and records the one-shot clips played on it.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop;
        public float pitch = 1f, volume = 1f;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        /// <summary>The clips played by PlayOneShot, in order (not Unity API: a record for tests).</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        private bool _paused;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            _paused = false;
        }

        public void Stop() => isPlaying = _paused = false;

        public void Pause()
        {
            _paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= _paused;
            _paused = false;
        }

        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
