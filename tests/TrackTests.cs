/*
 * Track editing: PatternEdgeContainer builds a segment from an edge and rebuilds it when a
 * point is deleted or duplicated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TrackTests
{
    [Fact]
    public void EditingAnEdgeRebuildsTheSegmentFromItsOffsets()
    {
        Play.Boot();
        PatternEdgeContainer l_edge = new GameObject("Edge").AddComponent<PatternEdgeContainer>();
        l_edge.SetPatternEdge(new PatternEdge { m_offsetsLeft = new List<float> { 0f, 2f, 5f } },
            Resources.Load<GameObject>("SegmentBorder").GetComponent<MeshFilter>(), Resources.Load<GameObject>("SegmentPlan").GetComponent<MeshFilter>());
        AssertJoints(l_edge, 0f, 2f, 5f);

        l_edge.DuplicatePoint(1);
        AssertJoints(l_edge, 0f, 2f, 2f, 5f);
        l_edge.DeletePoint(0);
        AssertJoints(l_edge, 2f, 2f, 5f);
    }

    // The offsets, the collider's outline (a point per joint, SEGMENT_SIZE apart, then the two
    // bottom corners) and the border mesh's top vertices at the joints all give the heights.
    private static void AssertJoints(PatternEdgeContainer p_edge, params float[] p_heights)
    {
        Assert.Equal(p_heights, p_edge.m_patternEdge.m_offsetsLeft);
        PolygonCollider2D l_collider = Assert.Single(p_edge.GetComponentsInChildren<PolygonCollider2D>());
        Vector2[] l_points = l_collider.points;
        Vector3[] l_vertices = l_collider.GetComponent<MeshFilter>().sharedMesh.vertices;
        int l_step = SegmentGenerator.m_segmentResolution - 1, l_last = p_heights.Length - 1;
        Assert.Equal(l_step * l_last + 3, l_points.Length);
        for (int i = 0; i < p_heights.Length; i++)
        {
            Assert.Equal(new Vector2(4f * i, p_heights[i]), l_points[i * l_step]);
            Assert.Equal(new Vector3(4f * i, p_heights[i], 0f), l_vertices[2 * i * l_step]);
        }
        Assert.Equal(new Vector2(4f * l_last, -5f), l_points[l_step * l_last + 1]);
        Assert.Equal(new Vector2(0f, -5f), l_points[l_step * l_last + 2]);
    }
}
