/*
 * Shows one row of the end-of-race ranking. SetRank stores a result only the first time it is
 * called, draws it and plays the row's appear animation after a delay of 0.2 seconds per index, so
 * the rows appear in a staggered sequence. Rows for opponents are drawn smaller and carry a name
 * and a country flag, while the player's row uses the selected skin and a highlighted frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingResultDisplay : MonoBehaviour 
{
	private RankingResult _rank;
	private int _index;

	public HorizontalLayoutGroup m_horizontal;
	public RectTransform m_root;
	public Image m_background;
	public Image m_image;
	public Text m_name;
	public Text m_rank;
	public Animation m_animation;
	public SkinSettingDisplay m_skinSettingDisplay;
	public RectTransform m_rectTransform;

	public void OnEnable()
	{
		// When the object is enabled again after a rank has been set, the appear animation replays
		// with the same delay, but only if the root is not at the anchored origin.
		if (_rank != null && m_root.anchoredPosition != Vector2.zero)
		{
			Invoke("Animate", _index * 0.2f);
		}
	}

	//Set the rank to display
	public void SetRank(RankingResult p_rank, int p_index)
	{
		// Later calls are ignored, so a row keeps the first result it was given.
		if (_rank == null)
		{
			_index = p_index;

			//Assign rank
			_rank = p_rank;
			UpdateDisplay();
			// Index 3, for example, starts its animation 0.6 seconds after the call.
			Invoke("Animate", _index * 0.2f);
		}
	}

	private void Animate()
	{
		m_animation.Play();
		AudioSystem.PlaySFX("PanelAppear");
	}

	private void UpdateDisplay()
	{
		//Ordinal + rank
		m_rank.text = _rank.m_rank + GameplayController.Ordinal(_rank.m_rank);

		// A non-null opponent marks a rival's row, and a null one marks the player's row.
		if (_rank.m_opponent != null)
		{
			m_skinSettingDisplay.SetSetting(_rank.m_skin);

			m_rectTransform.sizeDelta = new Vector2(192.0f, 255.0f);
			m_root.localScale = Vector3.one * 0.75f;
			m_background.sprite = UISystem.Settings.m_frameOff;

			m_name.text = _rank.m_opponent.m_name;
			m_image.gameObject.SetActive(true);
			// The country id is padded to two digits, so id 7 looks up the sprite "flag_07".
			m_image.sprite = Bloop.Game.Data.m_skinAtlas.GetSprite("flag_" + string.Format("{0:00}", _rank.m_opponent.m_countryId));
		}
		else
		{
			m_skinSettingDisplay.SetSetting(Bloop.Game.User.SkinSelected);
			m_rectTransform.sizeDelta = new Vector2(256.0f, 340.0f);
			m_root.localScale = Vector3.one;
			m_background.sprite = UISystem.Settings.m_frameOn;
			m_name.text = string.Empty;

			m_image.gameObject.SetActive(false);
		}

		// Rank 1 shows the victory pose and rank 4 the defeat pose, and every other rank shows
		// idle.
		if (_rank.m_rank == 1)
			m_skinSettingDisplay.SetState(SkinState.Victory);
		else if (_rank.m_rank == 4)
			m_skinSettingDisplay.SetState(SkinState.Defeat);
		else
			m_skinSettingDisplay.SetState(SkinState.Idle);
	}
}
