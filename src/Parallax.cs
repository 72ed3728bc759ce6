/*
 * Places an object at its target's world position scaled by m_coef plus m_offset, so layers lag or
 * lead the player, and can pin the object's world height.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    public Transform m_target;
    public Vector2 m_coef;
    public Vector3 m_offset;

    private Transform _transform;
    private Vector3 _position;

    public bool m_fixY;
    public float m_fixPosY;

    // Use this for initialization
    private void Start ()
    {
        _transform = transform;
        NotificationSystem.Subscribe(this);
        SetTarget(GameplayController.Player);
    }
	
    /// <summary>
    /// When the player finishes, following stops and the layer stays where it is.
    /// </summary>
    public void HandleEvent(FinishEvent p_event)
    {
        if (p_event.m_blob.m_player)
        {
            SetTarget(null);
        }
    }
    public void SetTarget(Transform p_target)
    {
        m_target = p_target;
    }

    // Update is called once per frame
    private void Update ()
    {
        if (_transform != null && m_target != null)
        {
            _position = _transform.localPosition;
            // E.g. target x 100, coef x 0.2 and offset x 5 give local x 25.
            _position.x = m_target.position.x * m_coef.x;
            _position.y = m_target.position.y * m_coef.y;
            _position += m_offset;
            _transform.localPosition = _position;
        }
        
        // This runs after following, so the pinned height wins over the followed one.
        if (_transform != null && m_fixY)
        {
            _position = _transform.position;
            _position.y = m_fixPosY;
            _transform.position = _position;
        }
    }
}
