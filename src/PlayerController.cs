/*
 * Space key and pointer presses on this object each call Jump on the assigned Move; only pointer
 * presses are checked against GameController.IsGameOver.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Listen inputs
/// </summary>
public class PlayerController : MonoBehaviour, IPointerDownHandler
{
    public Move m_move;

    public void SetMove(Move p_move)
    {
        m_move = p_move;
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            m_move.Jump(false);
        }
    }

    public void OnPointerDown(PointerEventData ped)
    {
        if (!GameController.IsGameOver)
        {
            m_move.Jump(false);
        }
    }
}
