/*
 * Shows GameController.Rank as text and refreshes it with an optional animation when a
 * RankUpdateEvent arrives. With m_autoUpdate, it also polls each frame and refreshes whenever the
 * rank differs from the last one seen.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreDisplay : MonoBehaviour 
{
	public Animator m_animator;
	public Text m_text;
	public bool m_autoUpdate;

	private int _previousRank;

	private void Start()
	{
		NotificationSystem.Subscribe(this);
		m_text.text = GameController.Rank.ToString();
	}

	private void Update()
	{
		// _previousRank starts at 0, so the first frame with any nonzero rank also triggers a
		// refresh.
		if (m_autoUpdate && _previousRank != GameController.Rank)
		{
			_previousRank = GameController.Rank;
			UpdateDisplay();
		}
	}

	public void HandleEvent(RankUpdateEvent p_event)
	{
		UpdateDisplay();
	}

	private void UpdateDisplay()
	{
		if (m_animator != null)
			m_animator.CrossFade("Update", 0.0f);

		m_text.text = GameController.Rank.ToString();
	}
}
