/*
 * Shows an opponent's name and a flag sprite loaded from Resources by its country index, padded to
 * two digits, so country 7 loads flag_07.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpponentDisplay : MonoBehaviour
{
    public Text m_name;
    public Image m_flag;

    private OpponentSetting _setting;

    public void SetOpponentSetting(OpponentSetting p_setting)
    {
        _setting = p_setting;
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        m_name.text = _setting.m_name;
        m_flag.sprite = Resources.Load<Sprite>("flag_" + string.Format("{0:00}", _setting.m_countryId));
    }
}
