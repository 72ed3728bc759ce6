/*
 * Hides this object while popups are open, counting display and hide events so it reappears only
 * after the last hide.
 */
using UnityEngine;

public class DisableOnPopup : MonoBehaviour 
{
	private int _counter = 0;

	private void Awake()
	{
		NotificationSystem.Subscribe(this);
	}

	public void HandleEvent(PopupDisplayEvent p_event)
	{
		_counter++;
		gameObject.SetActive(false);
	}

	public void HandleEvent(PopupHideEvent p_event)
	{
		_counter--;
		gameObject.SetActive(_counter <= 0);
	}
}
