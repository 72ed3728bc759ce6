/*
 * Moves this object toward a scaled, clamped and offset copy of a target's position, smoothing
 * with a per-frame lerp once the game has started. In camera mode it also replaces the height and
 * sets the main camera's orthographic size from the larger of a height ratio and a boost ramp. The
 * view therefore climbs and widens while the player is boosted.
 */
using UnityEngine;
using Draterex;

public class FollowTarget : MonoBehaviour 
{
	private Camera _camera;
	public float m_speed = 5f;
	public Vector3 m_offset;
	public Transform m_target;
	public bool m_clampX;
	public float m_minX;
	public float m_maxX;
	public bool m_clampY;
	public float m_minY;
	public float m_maxY;
	public float m_minSpeed;
	public float m_maxSpeed;
	public float m_posMinY;
	public float m_posMaxY;
	public float m_orthographicSizeMin;
	public float m_orthographicSizeMax;
	public Vector3 m_coef;
	public bool m_camera;
	private Transform _transform;
	private Vector3 _position;
	private Vector3 _targetPosition;
	private Vector3 _nextPosition;
	private float _targetOrthographicSize;
	private float _percentSpeed;
	private float _percentPos;
	private float _percent;

	private void Start()
	{
		_camera = Camera.main;
		_transform = transform;
	}

	public void SetTarget(Transform p_target)
	{
		m_target = p_target;
	}

	public void SetCoef(float p_x, float p_y, float p_z)
	{
		m_coef.x = p_x;
		m_coef.y = p_y;
		m_coef.z = p_z;
	}

	private void Update()
	{
		if (m_target != null)
		{
			// A zero coefficient leaves that axis of the goal at its previous value, which starts
			// at zero.
			if (m_coef.x != 0f)
			{
				_targetPosition.x = m_target.position.x * m_coef.x;
			}

			if (m_coef.y != 0f)
			{
				_targetPosition.y = m_target.position.y * m_coef.y;
			}

			if (m_coef.z != 0f)
			{
				_targetPosition.z = m_target.position.z * m_coef.z;
			}

			if (m_clampX)
			{
				_targetPosition.x = Mathf.Clamp(_targetPosition.x, m_minX, m_maxX);
			}

			if (m_clampY)
			{
				_targetPosition.y = Mathf.Clamp(_targetPosition.y, m_minY, m_maxY);
			}

			_nextPosition = _targetPosition + m_offset;

			if (m_camera)
			{
				if (GameplayController.PlayerIsBoosted)
				{
					// Boost ramps the factor up at 4 per second, full in 0.25 s, and it decays at
					// 2 per second, empty in 0.5 s.
					_percentSpeed = Mathf.Clamp01(_percentSpeed + Time.deltaTime * 4f);
				}
				else if (_percentSpeed > 0f)
				{
					_percentSpeed = Mathf.Clamp01(_percentSpeed - Time.deltaTime * 2f);
				}

				// With minY 0 and maxY 10, a goal height of 5 gives 0.5, and posMinY 2 to posMaxY
				// 6 then yields height 4.
				_percentPos = Mathf.Clamp01((_nextPosition.y - m_minY) / (m_maxY - m_minY));
				_percent = Mathf.Max(_percentPos, _percentSpeed);
				_nextPosition.y = Mathf.Lerp(m_posMinY, m_posMaxY, _percent);

				if (GameController.IsStarted)
				{
					_targetOrthographicSize = Mathf.Lerp(m_orthographicSizeMin, m_orthographicSizeMax, _percent);
					_camera.orthographicSize = _targetOrthographicSize;
				}
				else
				{
					_targetOrthographicSize = Mathf.Lerp(m_orthographicSizeMin, m_orthographicSizeMax, _percent);
					// Before the start, the size eases toward its goal instead of snapping.
					_camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, _targetOrthographicSize, Time.deltaTime * 1f);
				}
			}

			if (GameController.IsStarted)
			{
				// Lerping by deltaTime times speed closes a fixed share of the gap each frame, an
				// exponential approach.
				_transform.position = Vector3.Lerp(_transform.position, _nextPosition, Time.deltaTime * m_speed);
			}
		}
	}
}
