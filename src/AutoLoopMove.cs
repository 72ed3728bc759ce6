/*
 * Drifts a decoration horizontally through an x window that follows the player. Each pass uses a
 * random direction, speed and scale, and the object respawns at the trailing edge once it leaves.
 * Start scatters the first placement randomly across the window.
 */
using UnityEngine;

public class AutoLoopMove : MonoBehaviour 
{

	public float m_offset;
	public float m_minX, m_maxX;
	public float m_minSpeed, m_maxSpeed;
	public float m_minScale, m_maxScale;

	float _speed;

	Transform _transform;

	Vector3 _pos;
	Vector3 _scale;

	float _direction;

	void Start () 
	{
		_transform = transform;

		Init();

		_pos = _transform.position;
		_pos.x = Random.Range(GameplayController.PlayerPosition.x + m_minX, GameplayController.PlayerPosition.x  + m_maxX);
		_transform.position = _pos;

	}

	void Init()
	{
		//Init Direction
		_direction = (Random.Range(0, 2) == 0) ? -1 : 1;

		//Init position
		_pos = _transform.position;
		_pos.y = m_offset;

		// E.g. with player x = 100, m_minX = -10 and m_maxX = 20, a rightward mover starts at 90
		// and respawns past 120, while a leftward one starts at 120 and respawns below 90.
		_pos.x = (_direction > 0f) ? GameplayController.PlayerPosition.x + m_minX : GameplayController.PlayerPosition.x + m_maxX;

		_transform.position = _pos;

		//Init Scale
		_scale = Vector3.one * Random.Range(m_minScale, m_maxScale);
		// A negative x scale mirrors the object to face left.
		_scale.x *= (_direction > 0) ? 1f : -1f;

		_transform.localScale = _scale;

		_speed = Random.Range(m_minSpeed, m_maxSpeed);
	}

	void Update ()
	{

		_pos = _transform.position;

		_pos.x += _direction * _speed * Time.deltaTime;

		_transform.position = _pos;

		// && binds tighter than ||, so the middle test respawns any mover more than 5 units behind
		// the window's left edge, e.g. left of 85 in the example above.
		if (_direction < 0f && _pos.x < GameplayController.PlayerPosition.x + m_minX || _pos.x < GameplayController.PlayerPosition.x + m_minX - 5f ||
			_direction > 0 && _pos.x > GameplayController.PlayerPosition.x + m_maxX)
		{
			Init();
		}
	}
}
