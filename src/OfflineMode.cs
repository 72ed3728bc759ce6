/*
 * Popup shown for offline play: on start it picks a localized title by platform, iPhone or other,
 * and Continue either loads the menu scene when the last scene was the game and m_forceQuit is
 * set, or just closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfflineMode : MonoBehaviour
{
    public Text m_title;

    public bool m_forceQuit;

    private void Start()
    {
        if (m_title != null)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                m_title.text = LanguageManager.GetStringForKey("info.nogamecenter");
            }
            else
            {
                m_title.text = LanguageManager.GetStringForKey("info.notauthenticated");
            }
        }
    }

    public void Continue()
    {
        // continue as offline
        if (SceneSystem.LastScene == "SceneGame" && m_forceQuit == true)
        {
            SceneSystem.Load("SceneMenu");
        }
        else
        {
            Popup.ClosePopup(transform, true);
        }
    }
}
