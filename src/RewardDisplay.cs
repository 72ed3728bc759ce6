/*
 * The currency and skin-unlocked popups: the amount won (or the skin), closed by their button.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardDisplay : MonoBehaviour
{
    public Text m_amount;
    public bool m_forceClose;
    public bool m_freeReward;
    public SkinSetting m_skin;

    public void SetReward(int p_amount)
    {
        m_amount.text = Bloop.Utils.FormatNumber(p_amount);
    }

    public void Close()
    {
        Popup.ClosePopup(transform, true);
    }
}
