/*
 * A snapping horizontal carousel: pages sit one page width apart under m_content, and the content
 * eases to the position that centres the chosen page.
 */
using UnityEngine;

public class HorizontalScrollSnap : MonoBehaviour
{
    public Transform m_content;
    public float m_pageWidth = 600f;

    private Vector3 _target;

    public int CurrentPage
    {
        get { return Mathf.Clamp(Mathf.RoundToInt(-m_content.localPosition.x / m_pageWidth), 0, m_content.childCount - 1); }
    }

    public void AddChild(GameObject p_page)
    {
        p_page.transform.SetParent(m_content, false);
    }

    public void RefreshPos()
    {
        for (int i = 0; i < m_content.childCount; ++i)
        {
            m_content.GetChild(i).localPosition = new Vector3(i * m_pageWidth, 0f, 0f);
        }
    }

    public Vector3 GetPositionFromIndex(int p_index)
    {
        return new Vector3(-p_index * m_pageWidth, 0f, 0f);
    }

    public void GoToScreen(int p_page, bool p_animate)
    {
        _target = GetPositionFromIndex(p_page);
        if (!p_animate)
        {
            m_content.localPosition = _target;
        }
    }

    private void Update()
    {
        m_content.localPosition = Vector3.Lerp(m_content.localPosition, _target, 10f * Time.deltaTime);
    }
}
