/*
 * Describes one power entry from the game data, covering its type, style, star rating, number of
 * uses, icons, spawned object and localization key. CounterBackground picks the badge sprite that
 * matches the style.
 */
using UnityEngine;
using System;

[Serializable]
public class PowerData 
{
	public PowerType m_type;
	public PowerStyle m_style;
	public int m_stars;
	public int m_count;
	public Sprite m_icon;
	public Sprite m_iconGame;
	public GameObject m_object;
	public string m_localizeKey;

	public Sprite CounterBackground
	{
		get
		{
			if (m_style == PowerStyle.Defensive)
			{
				return UISystem.Settings.m_powerCounterDefensive;
			}
			else if (m_style == PowerStyle.Aggressive)
			{
				return UISystem.Settings.m_powerCounterAggressive;
			}
			else if (m_style == PowerStyle.Utility)
			{
				return UISystem.Settings.m_powerCounterUtility;
			}

			// Styles other than Defensive, Aggressive and Utility have no badge sprite.
			return null;
		}
	}
}
