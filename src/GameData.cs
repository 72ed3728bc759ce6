/*
 * Project-wide configuration asset, creatable from the asset menu, holding store, ad and
 * leaderboard identifiers, skin and power settings, popup prefabs, environment and league lists,
 * shop items and stain textures; the shown code reads it through Game.Data.
 */
using UnityEngine.Advertisements;
using UnityEngine.U2D;
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class GameData : ScriptableObject
{
	public string m_link;
	public string m_prefixIAP;
	public string m_unityAdsAndroid;
	public string m_unityAdsIOS;
	public string m_leaderboardAndroid;
	public string m_leaderboardIOS;
	public List<UrlLink> m_urlLinks;
	public List<SkinSetting> m_skins;
	public SpriteAtlas m_skinAtlas;
	public GameObject m_tuto;
	public GameObject m_deathBlob;
	public GameObject m_deathShield;
	public GameObject m_shop;
	public GameObject m_skinUnlocked;
	public GameObject m_tokenUnlocked;
	public GameObject m_rewardCurrency;
	public GameObject m_rewardLeague;
	public GameObject m_bundle;
	public GameObject m_gift;
	public GameObject m_reward;
	/// <summary>
	/// Environment lookups take the first entry with a matching environment value.
	/// </summary>
	public List<LevelEnvironmentData> m_environments;
	public List<League> m_leagues;
	public List<ShopItem> m_shopItems;
	public List<PowerData> m_powers;
	public Vector2 m_fireballForce;
	public Texture2D m_stainSlime;
	public Texture2D m_stainPoo;
}
