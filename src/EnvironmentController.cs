/*
 * Picks which level environment a race uses and builds its visuals. The static SelectedEnvironment
 * getter chooses a value lazily and caches it in static fields that outlive scene loads.
 * SelectedEnvironmentData maps that value to its data entry, which other scripts read. At Start
 * each controller resolves its data once, swaps the background sprite and spawns the environment's
 * prefabs under the configured roots.
 */
using UnityEngine;
using Bloop;
using System.Collections.Generic;

public class EnvironmentController : MonoBehaviour
{
	public static LevelEnvironment SelectedEnvironment
	{
		get
		{
			// A new pick happens only while the stored value is the enum's zero value; any other
			// stored value is returned as is.
			if (_selectedEnvironment == 0)
			{
				// The flag makes the first pick use the current league's environment; later picks
				// draw at random.
				if (!_randomEnvironment)
				{
					_selectedEnvironment = Game.User.LeagueCurrent.m_environment;
					_randomEnvironment = true;
				}
				else
				{
					// Collects the environment of each league whose threshold the user's points
					// reach; with thresholds 0, 10 and 20 and 15 points, two leagues qualify. At
					// least one must qualify for the index below to be valid.
					List<LevelEnvironment> l_environments = new List<LevelEnvironment>();

					for (int i = 0; i < Game.Data.m_leagues.Count; i++)
					{
						if (Game.User.m_leaguePoint >= Game.Data.m_leagues[i].m_threshold)
						{
							l_environments.Add(Game.Data.m_leagues[i].m_environment);
						}
					}

					// The integer Random.Range excludes its upper bound, so with two candidates
					// the index is 0 or 1.
					_selectedEnvironment = l_environments[Random.Range(0, l_environments.Count)];
				}
			}

			return _selectedEnvironment;
		}
	}

	public static LevelEnvironmentData SelectedEnvironmentData
	{
		get
		{
			// First data entry whose environment matches, or null when none does.
			return Game.Data.m_environments.Find(e => e.m_environment == SelectedEnvironment);
		}
	}

	public static void RefreshEnvironment()
	{
		_selectedEnvironment = LevelEnvironment.Forest;
	}

	private static LevelEnvironment _selectedEnvironment;
	private static bool _randomEnvironment;
	private LevelEnvironmentData _data;
	public SpriteRenderer m_background;
	public Transform m_root;
	public Transform m_rootCamera;
	public Transform m_rootParticles;
	public bool m_useLeagueEnv;
	private GameObject _particleForeground;
	private GameObject _particleBackground;
	private GameObject _backgroundObject;
	private static float _zOrderParticleForeground = 1f;
	private static float _zOrderParticleBackground = 14f;
	private static float _zOrderBackgroundObjects = 16f;
	private Sprite _border;
	private Sprite _grass1;
	private Sprite _grass2;

	public void HandleEvent(RewardLeagueEvent p_event)
	{
		// Clearing the flag sends the next pick back to the current league's environment instead
		// of a random one.
		_randomEnvironment = false;
		_selectedEnvironment = LevelEnvironment.Forest;
	}

	private void Awake()
	{
		NotificationSystem.Subscribe(this);
	}

	private void Start()
	{
		UpdateDisplay();
	}

	private void UpdateDisplay()
	{
		LevelEnvironmentData l_data = null;

		// League mode ignores the shared selection and shows the current league's environment.
		if (m_useLeagueEnv)
		{
			l_data = Game.Data.m_environments.Find(e => e.m_environment == Game.User.LeagueCurrent.m_environment);
		}
		else
		{
			l_data = SelectedEnvironmentData;
		}

		if (l_data != _data)
		{
			_data = l_data;
			m_background.sprite = _data.m_background;

			if (_backgroundObject != null)
			{
				GameObject.Destroy(_backgroundObject);
			}

			if (_particleBackground != null)
			{
				GameObject.Destroy(_particleBackground);
			}

			if (_particleForeground != null)
			{
				GameObject.Destroy(_particleForeground);
			}

			if (_data.m_additionalObject != null)
			{
				GameObject.Instantiate(_data.m_additionalObject);
			}

			if (_data.m_cameraObject != null)
			{
				GameObject.Instantiate(_data.m_cameraObject, m_rootCamera);
			}

			if (_data.m_backgroundObject != null)
			{
				// Offsets along z order the spawned layers: foreground particles at 1, background
				// particles at 14, background objects at 16.
				_backgroundObject = GameObject.Instantiate(_data.m_backgroundObject, m_root.position + Vector3.forward * _zOrderBackgroundObjects, Quaternion.identity, m_root);
			}

			if (_data.m_backgroundParticle != null)
			{
				_particleBackground = GameObject.Instantiate(_data.m_backgroundParticle, m_rootParticles.position + Vector3.forward * _zOrderParticleBackground, Quaternion.identity, m_rootParticles);
			}

			if (_data.m_foregroundParticle != null)
			{
				_particleForeground = GameObject.Instantiate(_data.m_foregroundParticle, m_rootParticles.position + Vector3.forward * _zOrderParticleForeground, Quaternion.identity, m_rootParticles);
			}
		}
	}
}
