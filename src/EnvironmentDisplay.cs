/*
 * At Awake, sets this renderer's sprite from the selected environment's atlas by key, and destroys
 * the object when that atlas has no sprite for the key.
 */
using UnityEngine;

public class EnvironmentDisplay : MonoBehaviour
{
	public SpriteRenderer m_spriteRenderer;
	public string m_key;

	private void Awake()
	{
		var l_atlas = EnvironmentController.SelectedEnvironmentData.m_atlas;

		if (m_spriteRenderer != null && l_atlas != null)
		{
			Sprite l_sprite = l_atlas.GetSprite(m_key);

			if (l_sprite != null)
			{
				m_spriteRenderer.sprite = l_sprite;
			}
			else
			{
				GameObject.Destroy(gameObject);
			}
		}
	}
}
