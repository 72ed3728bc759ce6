/*
 * Pins the object's world rotation to a fixed Euler angle every frame; the angle is converted once
 * in Awake.
 */
using UnityEngine;
using Draterex;

public class FreezeRotation : MonoBehaviour
{
	public Vector3 m_rotation;
	private Quaternion _rotation;
	private Transform _transform;

	private void Awake()
	{
		_transform = transform;
		_rotation = Quaternion.Euler(m_rotation);
	}

	private void Update()
	{
		_transform.rotation = _rotation;
	}
}
