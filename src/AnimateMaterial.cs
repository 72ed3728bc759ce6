/*
 * Scrolls the main texture offset of the assigned material at m_speed units per second,
 * accumulating the total offset in _value across frames.
 */
using UnityEngine;

public class AnimateMaterial : MonoBehaviour
{
    public Material m_material;
    public Vector2 m_speed;

    Vector2 _value;

    void Awake()
    {
        UpdateMaterial();
    }

    void OnEnable()
    {
        UpdateMaterial();
    }

    void UpdateMaterial()
    {
        _value.x += Time.deltaTime * m_speed.x;
        _value.y += Time.deltaTime * m_speed.y;

        m_material.SetTextureOffset("_MainTex", _value);
    }

    void Update()
    {
        UpdateMaterial();
    }
}
