/*
 * Admin actions on the player's save: unlock every skin and power, reset the save and reload the
 * menu, add currency, or open the minigame scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Bloop;
public class ResetData : MonoBehaviour
{
    public GameObject m_adminPanel;

    private int _admin = 0;
    public void Awake()
    {
        if(m_adminPanel!=null)
        {
            m_adminPanel.SetActive(false);
        }
    }
    public void AdminPanel()
    {
    }
    public void UnlockAll()
    {
        // AddSkin creates the power tokens, so the later Find calls locate them; power 0 is not
        // raised here.
        for (int i = 0; i < Game.Data.m_skins.Count; i++)
        {
            SkinSetting _skin = Game.Data.m_skins[i];
            if (!Game.HasSkin(_skin.m_id))
            {
                Game.AddSkin(_skin);
            }
            if (!Game.HasPower(_skin, 1))
            {
                TokenData _token1 = Game.User.m_tokens.Find(delegate (TokenData t) { return (t.m_skinId == _skin.m_id && t.m_indexPower == 1); });
                // Counts are raised one at a time until Unlocked holds, that is up to
                // TokenData.Max; these counts are written only by a later SaveUser.
                while(!_token1.Unlocked)
                {
                    _token1.m_count++;
                }
            }
            if (!Game.HasPower(_skin, 2))
            {
                TokenData _token2 = Game.User.m_tokens.Find(delegate (TokenData t) { return (t.m_skinId == _skin.m_id && t.m_indexPower == 2); });
                while (!_token2.Unlocked)
                {
                    _token2.m_count++;
                }
            }
        }
    }

    public void Reset()
    {
        Game.ResetUser();
        SceneSystem.Load("SceneMenu");
    }
    public void AddCurrency()
    {
        Game.User.AddCurrency(5000);
    }
    public void Minigame()
    {
        SceneSystem.Load("SceneMinigame");
    }
}
