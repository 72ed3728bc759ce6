/*
 * Relays this object's 2D collision-enter callbacks to the handler given through SetForward;
 * collisions before a handler is set are dropped.
 */
using UnityEngine;
using Draterex;

public class ForwardCollision : MonoBehaviour 
{
	private IForwardCollision2D _handler;

	public void SetForward(IForwardCollision2D p_handler)
	{
		_handler = p_handler;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (_handler != null)
		{
			_handler.HandleCollision2D(collision);
		}
	}
}
