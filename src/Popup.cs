/*
 * Opens and closes popup instances, and shares a static count of blurred popups so the screen blur
 * stays on until the last blurred popup closes. Both paths publish display and hide events first,
 * so listeners such as DisableOnPopup react before the popup is created or destroyed.
 */
using UnityEngine;

public class PopupDisplayEvent{}

public class PopupHideEvent{}

public class BuyRewardEvent
{
    public string m_type;

    public BuyRewardEvent(string p_type)
    {
        m_type = p_type;
    }
}

public class NotEnoughCurrencyEvent
{
}

public class Popup : MonoBehaviour 
{
	public GameObject m_popup;

	public bool m_blur = true;

	private bool _destroyed = false;

	public static int count = 0;

	public void DisplayPopup()
	{
		Display(m_popup, m_blur);
	}

	public static GameObject Display(GameObject p_popup, bool p_blur = true)
	{
		NotificationSystem.Publish(new PopupDisplayEvent());

		if (p_blur)
		{
			count++;
			BlurSystem.BlurScreen(BlurMode.Normal);
		}

		return Instantiate(p_popup);
	}

	public void Close()
	{
		ClosePopup(transform, m_blur);
	}

	public static void ClosePopup(Transform p_transform, bool p_blurStop = true)
	{
		NotificationSystem.Publish(new PopupHideEvent());

		if (p_blurStop)
		{
			// With two blurred popups open, count is 2; closing one leaves 1 and the blur stays,
			// and closing the second reaches 0 and stops it.
			count--;
			if (count == 0)
			{
				BlurSystem.BlurStop();
			}
		}

		Destroy(p_transform.gameObject);
	}
}
