/*
 * UI toggle for music or effects mute: Start reads the stored preference, and each SwitchMute
 * flips it, shows m_off while muted, and passes the new state to AudioSystem.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mute : MonoBehaviour
{
    public MuteType m_type;

    public Image m_image;

    public Sprite m_on;
    public Sprite m_off;

    bool _mute;

	void Start () 
    {
        _mute = (m_type == MuteType.Music) ? Bloop.Game.User.m_musicMute : Bloop.Game.User.m_sfxMute;

        UpdateDisplay();
	}
	
	void UpdateDisplay()
    {
        m_image.sprite = (_mute) ? m_off : m_on;
	}

    public void SwitchMute()
    {
        _mute = !_mute;

        UpdateDisplay();

        if (m_type == MuteType.Music)
        {
            AudioSystem.MuteMusic(_mute);
        }
        else
        {
            AudioSystem.MuteSFX(_mute);
        }
    }
}
