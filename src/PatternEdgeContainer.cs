/*
 * Builds a segment mesh for one pattern edge, regenerates it from the offsets after each point
 * edit, and draws the points as gizmos when selected. SetPatternEdge must run first, since it
 * creates the segment that the edits write into.
 */
using UnityEngine;

/// <summary>
/// Script displaying and editing the edge of a pattern.
/// </summary>
public class PatternEdgeContainer : MonoBehaviour
{
    /// <summary>
    /// Edge of the pattern.
    /// </summary>
    public PatternEdge m_patternEdge;

    private Vector3 _pos;
    private Segment _segment;

    public void SetPatternEdge(PatternEdge p_patternEdge, MeshFilter p_segmentPrefab, MeshFilter p_segmentPlanPrefab)
    {
        _pos = new Vector3();
        // The segment gets one slot per offset.
        _segment = SegmentGenerator.CreateSegment(p_segmentPrefab, p_segmentPlanPrefab, p_patternEdge.m_offsetsLeft.Count, transform);
        _segment.m_meshFilterBorderLeft.transform.parent = transform;
        m_patternEdge = p_patternEdge;
        UpdateEdges();
    }

    /// <summary>
    /// Update the display for the edge.
    /// </summary>
    public void UpdateEdges()
    {
        SegmentGenerator.GenerateSegment(m_patternEdge.m_offsetsLeft, 0, ref _segment);
    }

    /// <summary>
    /// Delete an edge point.
    /// </summary>
    /// <param name="p_index">Index of the point.</param>
    public void DeletePoint(int p_index)
    {
        m_patternEdge.m_offsetsLeft.RemoveAt(p_index);
        // The segment is rebuilt for the new point count before regenerating.
        ResizeSegment();
        UpdateEdges();
    }

    public void DuplicatePoint(int p_index)
    {
        // Inserting at p_index moves the original one slot right, so [0,2,5] at index 1 becomes
        // [0,2,2,5].
        m_patternEdge.m_offsetsLeft.Insert(p_index, m_patternEdge.m_offsetsLeft[p_index]);
        ResizeSegment();
        UpdateEdges();
    }

    private void ResizeSegment()
    {
        Segment l_old = _segment;
        _segment = SegmentGenerator.CreateSegment(l_old.m_meshFilterBorderLeft, l_old.m_meshFilterPlanLeft, m_patternEdge.m_offsetsLeft.Count, transform);
        DestroyImmediate(l_old.m_meshFilterBorderLeft.gameObject);
        DestroyImmediate(l_old.m_meshFilterPlanLeft.gameObject);
    }

    private void OnDrawGizmosSelected()
    {
        if(m_patternEdge != null)
        {
            Gizmos.color = Color.yellow;
            for (int i = 0; i < m_patternEdge.m_offsetsLeft.Count; ++i)
            {
                // Points are SEGMENT_SIZE apart along x, with each offset as the height above this
                // object.
                _pos.y = (m_patternEdge.m_offsetsLeft[i]);
                _pos.x = i * Segment.SEGMENT_SIZE;
                _pos.z = 0;
                Gizmos.DrawSphere(transform.position + _pos, 0.1f);
            }
        }
        
    }
}
