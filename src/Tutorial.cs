/*
 * The first race's tutorial popup: dismissed by its button or a tap, it ends the tutorial and
 * closes itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Tutorial : MonoBehaviour, IPointerDownHandler
{
    public void Close()
    {
        NotificationSystem.Publish(new TutoEndEvent());
        Popup.ClosePopup(transform, true);
    }

    public void OnPointerDown(PointerEventData p_eventData)
    {
        Close();
    }
}
