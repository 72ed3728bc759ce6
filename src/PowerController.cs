/*
 * Drives one in-game power button for the selected skin. Start picks the skin's power for
 * m_indexPower, reads how many uses it has and sets the icon and counter badge. Trigger, called
 * from the button or from the A, Z or E key, checks game and player state, plays feedback, spends
 * one use and asks PowerSystem to apply the effect. Once the uses run out, the button stays grayed
 * and ignores further triggers.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerController : MonoBehaviour 
{
	public int m_indexPower;
	public Image m_image;
	public Image m_counter;
	public Text m_counterText;
	public Animation m_animation;

	private SkinSetting _skin;
	private PowerType _powerType;
	private Material _material;
	private bool _used;
	private int _count;

	public void Awake()
	{
		// The material is cloned so the grayscale changes made in SetUsed affect only this button
		// and not other images that share the material.
		_material = Instantiate(m_image.material);
		m_image.material = _material;
	}

	private void Start()
	{
		_skin = Bloop.Game.User.SkinSelected;
		gameObject.SetActive(Bloop.Game.HasPower(_skin.m_id, m_indexPower));

		// Index 0 maps to power A and 1 to power B, and any other index falls back to power C.
		if (m_indexPower == 0)
			_powerType = _skin.m_powerA;
		else if (m_indexPower == 1)
			_powerType = _skin.m_powerB;
		else
			_powerType = _skin.m_powerC;

		PowerData power = Bloop.Game.Data.m_powers.Find(p => p.m_type == _powerType);
		_count = power.m_count;

		UpdateCounter();
		
		m_counter.sprite = power.CounterBackground;
		m_image.sprite = (power.m_iconGame != null) ? power.m_iconGame : power.m_icon;
	}

	private void UpdateCounter()
	{
		// The badge appears only while more than one use remains, but the text is always
		// refreshed.
		m_counter.gameObject.SetActive(_count > 1);
		m_counterText.text = _count.ToString();
	}

	public void Update()
	{
		if ((Input.GetKeyDown(KeyCode.A) && m_indexPower == 0) || (Input.GetKeyDown(KeyCode.Z) && m_indexPower == 1) || (Input.GetKeyDown(KeyCode.E) && m_indexPower == 2))
			Trigger();
	}

	public void Trigger()
	{
		bool canUse = true;

		//Can't use shield son powers
		if (GameplayController.PlayerBlob.HasShield && (_powerType == PowerType.Shield || _powerType == PowerType.Shield2))
			canUse = false;
		if (GameplayController.PlayerBlob.HasLaserRing && (_powerType == PowerType.LaserRing || _powerType == PowerType.LaserRing2 || _powerType == PowerType.DarkSide))
			canUse = false;

		if (canUse && !_used && GameController.IsStarted && !GameController.IsGameOver && !GameplayController.PlayerBlob.Killed)
		{
			//Play feedback
			m_animation.Stop();
			// The clip is rewound before playing so repeated presses restart the feedback from the
			// beginning.
			m_animation[m_animation.clip.name].normalizedTime = 0.0f;
			m_animation.Play();

			//Set used
			SetUsed();

			//Apply effect
			PowerSystem.Trigger(_powerType, GameplayController.PlayerMove, GameplayController.PlayerBlob);
		}
	}

	private void SetUsed()
	{
		_count--;

		// With a count of 2, the first use leaves 1 and hides the badge, and the second reaches 0,
		// marks the button used and grays it out.
		if (_count == 0)
		{
			_used = true;

			_material.SetFloat("_EffectAmount", 1.0f);
			_material.SetFloat("_BrightnessAmount", 0.5f);

			m_image.color = UISystem.Settings.m_colorPowerDisabled;
		}

		UpdateCounter();
	}
}
