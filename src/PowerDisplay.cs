/*
 * Shows one power of a skin in menus, including its icon, name, token progress, owning skin and
 * star rating. SetSkin stores the skin setting, the user's token for that power index and the
 * index itself, then UpdateDisplay redraws from them. The view redraws again each time a
 * ClaimRewardEvent arrives, so any claimed reward brings it up to date.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PowerDisplay : MonoBehaviour 
{
	public Text m_name;
	public Image m_image;
	public Text m_count;
	public Image m_skinIcon;
	public Text m_skinName;
	public GameObject m_powerUnlocked;
	public GameObject m_particles;

	public bool m_countDetail;

	//Private
	private SkinSetting _setting;
	private TokenData _token;
	private int _power;
	private Material _material;

	public List<GameObject> m_stars;

	public void Awake()
	{
		if (m_image != null)
		{
			// The material is cloned only when there is an image, so graying this power does not
			// gray other images that share the material; the star images later reuse this copy.
			_material = Instantiate(m_image.material);
			m_image.material = _material;
		}

		NotificationSystem.Subscribe(this);
	}

	public void HandleEvent(ClaimRewardEvent p_event)
	{
		UpdateDisplay();
	}

	public void SetSkin(int p_skinId, int p_power)
	{
		_setting = Bloop.Game.Data.m_skins.Find(s => s.m_id == p_skinId);
		// The user may hold no token for this skin and power, in which case _token is null and the
		// count shown is 0.
		_token = Bloop.Game.User.m_tokens.Find(t => t.m_skinId == p_skinId && t.m_indexPower == p_power);
		_power = p_power;

		UpdateDisplay();
	}

	public void UpdateDisplay()
	{
		// Nothing is drawn until SetSkin has found a matching skin setting.
		if (_setting != null)
		{
			PowerType power = _setting.m_powerA;
			bool skinUnlocked = Bloop.Game.HasSkin(_setting.m_id);
			bool unlocked = Bloop.Game.HasPower(_setting, _power);

			//Get count 
			int count = 0;
			int maximum = TokenData.Max(_setting.m_id, _power);
			if (_token != null)
				count = _token.m_count;

			// Indexes outside 0 to 2 keep the default of power A.
			if (_power == 0)
				power = _setting.m_powerA;
			else if (_power == 1)
				power = _setting.m_powerB;
			else if (_power == 2)
				power = _setting.m_powerC;

			//Show powerUnlocked
			if (m_powerUnlocked != null)
				m_powerUnlocked.SetActive(unlocked);

			//Show particles
			if (m_particles != null)
				m_particles.SetActive(unlocked);

			//Set material
			if (_material != null)
			{
				// The icon appears in full color only when both the skin and the power are
				// unlocked, and grayed and dimmed otherwise.
				_material.SetFloat("_EffectAmount", (unlocked && skinUnlocked) ? 0.0f : 1.0f);
				_material.SetFloat("_BrightnessAmount", (unlocked && skinUnlocked) ? 1.0f : 0.5f);
			}

			PowerData powerData = Bloop.Game.Data.m_powers.Find(p => p.m_type == power);
			m_image.sprite = powerData.m_icon;

			// Progress text such as "3/10" appears only for an owned skin whose power is still
			// locked; with m_countDetail the localized "power.token" word is appended after it.
			if (skinUnlocked && !unlocked)
			{
				string countString = count + "/" + maximum;
				if (m_countDetail)
					countString += " " + LanguageManager.GetStringForKey("power.token");

				if (m_count != null)
					m_count.text = countString;
			}
			else
			{
				if (m_count != null)
					m_count.text = string.Empty;
			}
				

			if (m_name != null)
				m_name.text = LanguageManager.GetStringForKey(powerData.m_localizeKey);

			if (m_skinIcon != null)
				m_skinIcon.sprite = _setting.m_icon;

			if (m_skinName != null)
				m_skinName.text = _setting.m_name;

			//Stars
			if (m_stars.Count == 3)
			{
				PowerData data = Bloop.Game.Data.m_powers.Find(p => p.m_type == power);

				for (int i = 0; i < m_stars.Count; i++)
				{
					// Only one of the three star objects is shown, at index (m_stars - 1) % 3, so
					// 1 star shows index 0, 3 shows index 2 and 4 wraps back to index 0.
					m_stars[i].SetActive(i == (data.m_stars - 1) % 3);

					Image[] images = m_stars[i].GetComponentsInChildren<Image>();
					for (int j = 0; j < images.Length; j++)
					{
						images[j].sprite = UISystem.Settings.m_tokenStar;
						// Each star shares the icon's material, so it grays out together with the
						// icon.
						images[j].material = _material;
					}
				}
			}
		}
	}
}
