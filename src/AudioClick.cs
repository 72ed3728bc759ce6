/*
 * Plays the "UIBack" effect on pointer press when m_negative is set, otherwise "UIOk".
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AudioClick : MonoBehaviour, IPointerDownHandler
{
	public bool m_negative = false;

	public void OnPointerDown(PointerEventData ped)
	{
		AudioSystem.PlaySFX((m_negative) ? "UIBack" : "UIOk");
	}
}
