/*
 * A carousel page that shrinks as the content moves away from the position that centres it
 * (read from the HorizontalScrollSnap above it).
 */
using UnityEngine;

public class ScalableCell : MonoBehaviour
{
    private const float MinScale = 0.8f;

    public int m_index;

    private HorizontalScrollSnap _scrollSnap;

    public void SetPosRef(Vector3 p_contentPosition)
    {
        if (_scrollSnap == null)
        {
            _scrollSnap = GetComponentInParent<HorizontalScrollSnap>();
        }
        float l_distance = Mathf.Abs(p_contentPosition.x - _scrollSnap.GetPositionFromIndex(m_index).x) / _scrollSnap.m_pageWidth;
        transform.localScale = Vector3.one * Mathf.Lerp(1f, MinScale, l_distance);
    }
}
