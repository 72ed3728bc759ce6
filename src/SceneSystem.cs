/*
 * Provides a single persistent scene loader with a full-screen transition and a separate screen
 * flash. Load records the scene name and routes it through StartFadeInOut, which clears pooled
 * objects, resets the popup blur count and loads the scene during the transition. StartFade and
 * FlashEffect only set timers and callbacks, and Update animates both effects each frame by
 * feeding elapsed fractions through m_animationCurve.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SceneSystem : MonoBehaviour 
{
	//References
	public AnimationCurve m_animationCurve;
	public float m_time;
	public GameObject m_root;
	public Material m_transition;

	//Flash
	public GameObject m_rootFlash;
	public CanvasGroup m_canvasGroupFlash;
	private float _timeFlash = 0.0f;
	private float _currentFlashTime = 0.0f;

	//Private variables
	private float _currentTime;
	private FadeMode _fade;
	private Action _onFadeFinish;
	private string _lastScene;

	//Singleton
	private static SceneSystem Instance = null;

	//Properties
	public static string LastScene
	{
		get
		{
			// If no instance exists, the last scene name is reported as an empty string.
			var last = string.Empty;
			if (Instance != null)
				last = Instance._lastScene;
			return last;
		}
	}

	//Functions
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public static void FlashEffect(float p_timeFlash)
	{
		if (Instance != null)
		{
			Instance._timeFlash = p_timeFlash;
			Instance.m_rootFlash.SetActive(true);
			Instance._currentFlashTime = Instance._timeFlash;
		}
	}

	public static void Load(string p_sceneName)
	{
		Instance._lastScene = p_sceneName;

		StartFadeInOut(()=>
			{
				PoolManager.ClearAll();
				// The blur count starts again at zero for the new scene.
				Popup.count = 0;
				UnityEngine.SceneManagement.SceneManager.LoadScene(p_sceneName);
			});
	}

	public static void StartFadeInOut(Action p_onTransition)
	{
        // When _fade is Out, an Out fade plays first and the transition and the In fade run when
        // it finishes; otherwise the transition runs at once and only the In fade plays.
        if (Instance._fade == FadeMode.Out)
        {
            StartFade(FadeMode.Out, () =>
                {
                    p_onTransition();
                    StartFade(FadeMode.In);
                });
        }
        else
        {
			p_onTransition();
			StartFade(FadeMode.In);
		}
	}

	public static void StartFade(FadeMode p_fade, Action p_onFadeFinish = null)
	{
		if (Instance != null)
		{
			Instance.m_root.SetActive(true);
			Instance._fade = p_fade;
			Instance._currentTime = Instance.m_time;
			Instance._onFadeFinish = p_onFadeFinish;
		}
	}

	private void Update()
	{
		//Flash
		if (_currentFlashTime > 0.0f)
		{
			_currentFlashTime -= Time.smoothDeltaTime;

			if (_currentFlashTime < 0.0f)
			{
				_currentFlashTime = 0.0f;
			}

			//In
			if (_currentFlashTime >= _timeFlash/2.0f)
			{
				float t = 1.0f - ((_currentFlashTime - (_timeFlash/2.0f))/(_timeFlash/2.0f));
				m_canvasGroupFlash.alpha = m_animationCurve.Evaluate(t);
			}
			//Out
			else
			{
				float t = 1.0f - (_currentFlashTime/(_timeFlash/2.0f));
				m_canvasGroupFlash.alpha = 1.0f - m_animationCurve.Evaluate(t);

				// The flash root is turned off once the remaining time reaches zero and t reaches
				// 1.
				if (t >= 1.0f)
				{
					m_rootFlash.SetActive(false);
				}
			}
		}

		//Transition
		if (_currentTime > 0.0f)
		{
			_currentTime -= Time.smoothDeltaTime;

			if (_currentTime < 0.0f)
			{
				// The timer is clamped at zero, so t reaches exactly 1 on the last frame and the
				// finish callback runs only once for each fade.
				_currentTime = 0.0f;
			}

			float t = 1.0f - _currentTime/m_time;

			if (_fade == FadeMode.Out)
			{
				// An Out fade drives the mask value along the curve, and an In fade drives it
				// along the inverse of the curve.
				m_transition.SetFloat("_MaskValue", m_animationCurve.Evaluate(t));
			}
			else
			{
				m_transition.SetFloat("_MaskValue", 1.0f - m_animationCurve.Evaluate(t));
			}

			if (t >= 1.0f)
			{
				if (_fade == FadeMode.Out)
				{
					m_root.SetActive(false);
				}

				if (_onFadeFinish != null)
				{
					_onFadeFinish();
				}
			}
		}
	}
}
