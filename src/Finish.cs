/*
 * Finish-line trigger: a collider belonging to a Blob marks that blob finished and publishes a
 * FinishEvent, and the player's blob also plays the line's animation and sound.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Draterex;
using Bloop;

public class Finish : MonoBehaviour
{
	public Animation m_animation;

	private void OnTriggerEnter2D(Collider2D other)
	{
		Blob l_blob = other.gameObject.GetComponentInParent<Blob>();

		if (l_blob != null)
		{
			if (l_blob.m_player)
			{
				m_animation.Play();
				AudioSystem.PlaySFX("Finish", l_blob.m_audioSource, false);
			}

			l_blob.m_raceFinish = true;
			NotificationSystem.Publish(new FinishEvent(l_blob));
		}
	}
}
