/*
 * Builds 2D terrain strips from a list of height offsets. CreateSegment instantiates a border mesh
 * and a plan mesh and sizes their vertex arrays from the point count and m_segmentResolution. It
 * also sets the triangles and UVs once. GenerateSegment samples a Catmull-Rom curve between each
 * pair of neighbouring offsets and writes each sample into both meshes and a PolygonCollider2D. In
 * the border mesh each sample is paired with a point pushed along its normal by BORDER_OFFSET, and
 * in the plan mesh with a point at y = -PLAN_SIZE. GenerateDecorator places random prefabs on the
 * sampled points, turned to follow the surface normal.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The vertex arrays are references, so copies of this struct still write into the same arrays.
/// </summary>
public struct Segment
{
    public MeshFilter m_meshFilterBorderLeft { get; set; }
    public MeshFilter m_meshFilterPlanLeft { get; set; }
    public MeshRenderer m_meshRendererBorderLeft { get; set; }
    public MeshRenderer m_meshRendererPlanLeft { get; set; }
    public PolygonCollider2D m_colliderLeft { get; set; }

    public Vector3[] m_VertexBorderArray;
    public Vector3[] m_VertexPlanArray;
    public Vector2[] m_VertexArrayCollider;
    public int m_nbPoints;

    public static float SEGMENT_SIZE = 4f;
    public static float PLAN_SIZE = 5f;
    public static float BORDER_OFFSET = 1f;
}

public static class SegmentGenerator
{
    public static int m_segmentResolution = 12;
    static float _zOrderPlan = 3f;
    static float _zOrderBorder = 2f;
    static float _zOrderDecorator = 5f;

    /// <summary>
    /// Vertices come in pairs, an even slot and an odd slot, and each run of four vertices forms a
    /// quad of two triangles. For p_size 4 this returns {2,1,0,2,3,1}.
    /// </summary>
    static int[] Triangles(int p_size)
    {
        var triangles = new int[(p_size / 2 - 1) * 2 * 3];
        var loop = triangles.Length / 2 / 3;
        for (int i = 0; i < loop; i++)
        {
            // {2, 1, 0, 2, 3, 1};
            var index = i * 6;
            var j = i * 2;
            triangles[index] = j + 2;
            triangles[index + 1] = j + 1;
            triangles[index + 2] = j;
            triangles[index + 3] = j + 2;
            triangles[index + 4] = j + 3;
            triangles[index + 5] = j + 1;
        }
        return triangles;
    }

    public static Segment CreateSegment(MeshFilter p_segmentBorderPrefab, MeshFilter p_segmentPlanPrefab, int p_size, Transform p_parent = null)
    {
        Segment segment = new Segment();
        segment.m_nbPoints = p_size;
        // There are 11 samples per span plus one final sample, each stored as a pair. With
        // resolution 12 and 3 points this gives (11*2+1)*2 = 46 vertices.
        int size = (m_segmentResolution - 1) * (p_size-1) * 2 + 2;
        segment.m_VertexBorderArray = new Vector3[size];
        segment.m_VertexPlanArray = new Vector3[size];
        // This holds all the curve samples plus two bottom corners. For 3 points it is 23 + 2 =
        // 25.
        segment.m_VertexArrayCollider = new Vector2[(m_segmentResolution - 1) * (p_size - 1) + 3];

        Vector2[] uv = new Vector2[size];

        segment.m_meshFilterBorderLeft = MonoBehaviour.Instantiate(p_segmentBorderPrefab, p_parent);
        segment.m_meshFilterPlanLeft = MonoBehaviour.Instantiate(p_segmentPlanPrefab, p_parent);
        segment.m_meshRendererBorderLeft = segment.m_meshFilterBorderLeft.GetComponent<MeshRenderer>();
        segment.m_meshRendererPlanLeft = segment.m_meshFilterPlanLeft.GetComponent<MeshRenderer>();

        // The depth values order the layers: border at z 2, plan at z 3 and decorators at z 5.
        segment.m_meshFilterBorderLeft.transform.position = Vector3.forward * _zOrderBorder;
        segment.m_meshFilterPlanLeft.transform.position = Vector3.forward * _zOrderPlan;

        segment.m_meshFilterBorderLeft.sharedMesh = new Mesh();
        segment.m_meshFilterPlanLeft.sharedMesh = new Mesh();

        // Vertices are assigned before triangles so that every index refers to an existing vertex.
        // They stay zero until GenerateSegment fills them.
        segment.m_meshFilterBorderLeft.sharedMesh.vertices = segment.m_VertexBorderArray;
        segment.m_meshFilterBorderLeft.sharedMesh.triangles = Triangles(size);

        segment.m_meshFilterPlanLeft.sharedMesh.vertices = segment.m_VertexPlanArray;
        segment.m_meshFilterPlanLeft.sharedMesh.triangles = Triangles(size);

        for (int i = 0; i < uv.Length; i++)
        {
            int index = (i / 2);
            // U is 1 on the curve side and 0 on the offset side. V rises by 1 per span, for
            // example pair 11 gets 1 and pair 22 gets 2, so the texture repeats along the strip.
            // Only the border mesh receives UVs.
            uv[i] = new Vector2(i % 2 == 0 ? 1f : 0f, (float)index / (m_segmentResolution - 1));
        }

        segment.m_meshFilterBorderLeft.sharedMesh.uv = uv;

        segment.m_colliderLeft = segment.m_meshFilterBorderLeft.GetComponent<PolygonCollider2D>();

        return segment;
    }

    public static void GenerateSegment(List<float> p_offsetLeft, int p_indexSegment, ref Segment p_segment)
    {
        // The arrays are sized for m_nbPoints, so p_offsetLeft.Count must not exceed it.
        for (int i = 0; i < p_offsetLeft.Count - 1; i++)
        {
            GenerateEdge(p_segment, i, p_indexSegment, p_offsetLeft);
        }

        // Closes the collider with two points at -PLAN_SIZE under the last and first x. With
        // p_indexSegment 5 and 3 offsets these are x 28 and x 20.
        p_segment.m_VertexArrayCollider[(m_segmentResolution - 1) * (p_segment.m_nbPoints - 1) + 1] =
            new Vector3(Segment.SEGMENT_SIZE * (p_indexSegment + p_offsetLeft.Count - 1), -Segment.PLAN_SIZE, 0);

        p_segment.m_VertexArrayCollider[(m_segmentResolution - 1) * (p_segment.m_nbPoints - 1) + 2] =
            new Vector3(Segment.SEGMENT_SIZE * (p_indexSegment), -Segment.PLAN_SIZE, 0);

        // Edits to the arrays reach the meshes only when they are assigned again. The bounds are
        // then recalculated to match the new shape.
        p_segment.m_meshFilterBorderLeft.sharedMesh.vertices = p_segment.m_VertexBorderArray;
        p_segment.m_meshFilterPlanLeft.sharedMesh.vertices = p_segment.m_VertexPlanArray;

        p_segment.m_meshFilterBorderLeft.sharedMesh.RecalculateBounds();
        p_segment.m_meshFilterPlanLeft.sharedMesh.RecalculateBounds();

        p_segment.m_colliderLeft.points = p_segment.m_VertexArrayCollider;
        p_segment.m_colliderLeft.name = "Bot";
    }

    /// <summary>
    /// Takes the segment by value but writes through its shared arrays, so the caller sees the
    /// results.
    /// </summary>
    static void GenerateEdge(Segment p_segment, int p_indexCurrent, int p_indexSegment, List<float> p_offsets)
    {
        float inc = 1f / (m_segmentResolution - 1);
        // The loop includes i = m_segmentResolution - 1, so a span's last sample uses the same
        // index as the next span's first sample. The later span's value overwrites it.
        for (int i = 0; i < m_segmentResolution; ++i)
        {
            float interpolate = i * inc;
            // x grows by SEGMENT_SIZE per offset. With p_indexSegment 0, span 1 and t 0.5, x is 6.
            float xInc = Segment.SEGMENT_SIZE * (interpolate + p_indexCurrent + p_indexSegment);
            float yInc = Curve.CatmullRom(
                p_offsets[Mathf.Clamp(p_indexCurrent - 1, 0, p_offsets.Count - 1)],
                p_offsets[p_indexCurrent],
                p_offsets[Mathf.Clamp(p_indexCurrent + 1, 0, p_offsets.Count - 1)],
                p_offsets[Mathf.Clamp(p_indexCurrent + 2, 0, p_offsets.Count - 1)],
                interpolate);
            // The even slot of each pair is the sample on the curve, and the odd slot is its
            // partner.
            int index = (p_indexCurrent * (m_segmentResolution - 1) + i) * 2;


            p_segment.m_VertexBorderArray[index] =
                new Vector3(xInc, yInc, 0);

            p_segment.m_VertexPlanArray[index + 1] =
                new Vector3(xInc, -Segment.PLAN_SIZE, 0);

            p_segment.m_VertexArrayCollider[index / 2] =
                new Vector2(xInc, yInc);
        }

        // Normals come from the samples on both sides, so they are computed in a second pass after
        // the positions.
        for (int i = 0; i < m_segmentResolution; ++i)
        {
            int indexOrigin = (p_indexCurrent * (m_segmentResolution - 1) + i) * 2;
            int indexBack = (Mathf.Clamp(
                p_indexCurrent * (m_segmentResolution - 1) + i - 1,
                0, (m_segmentResolution - 1) * (p_segment.m_nbPoints - 1)) * 2);
            int indexFront = (Mathf.Clamp(
                p_indexCurrent * (m_segmentResolution - 1) + i + 1,
                0, (m_segmentResolution - 1) * (p_segment.m_nbPoints - 1)) * 2);


            var back = p_segment.m_VertexBorderArray[indexBack];
            var front = p_segment.m_VertexBorderArray[indexFront];
            // For a tangent along +x, the cross product with forward is (0,-1,0), so the border is
            // pushed to the right-hand side of the direction of travel.
            var res = Vector3.Cross(front - back, Vector3.forward).normalized;

            var origin = p_segment.m_VertexBorderArray[indexOrigin];

            p_segment.m_VertexBorderArray[indexOrigin + 1] =
                origin + res.normalized * Segment.BORDER_OFFSET;

            p_segment.m_VertexPlanArray[indexOrigin + 0] =
                origin;
        }
    }

    public static void GenerateDecorator(ref Segment p_segment)
    {
        var decorators = EnvironmentController.SelectedEnvironmentData.m_decorators;
        if (decorators.Count > 0)
        {
            var vertices = p_segment.m_meshFilterBorderLeft.mesh.vertices;
            // Steps by 1 or 2 spans at random, because the int overload of Random.Range excludes
            // its upper bound.
            for (int i = 0; i < p_segment.m_nbPoints-1; i += Random.Range(1, 3))
            {
                var deco = decorators[Random.Range(0, decorators.Count)];
                var it = Random.Range(0, m_segmentResolution);

                int indexOrigin = (i * (m_segmentResolution-1) + it) * 2;
                int indexBack = (Mathf.Clamp(
                    i * (m_segmentResolution - 1) + it - 1, 
                    0, (m_segmentResolution - 1) * (p_segment.m_nbPoints - 1)) * 2);
                int indexFront = (Mathf.Clamp(
                    i * (m_segmentResolution - 1) + it + 1,
                    0, (m_segmentResolution - 1) * (p_segment.m_nbPoints - 1)) * 2);

                var back = vertices[indexBack];
                var front = vertices[indexFront];

                var res = Vector3.Cross(front - back, Vector3.forward).normalized;
                // Flips the border normal, so that for a curve running along +x the decorator's up
                // axis points toward +y.
                res *= -1f; //Left part reversed

                var origin = vertices[indexOrigin];
                // The decorator is moved to z 5, keeping it behind the border and plan layers in
                // depth.
                origin.z = _zOrderDecorator;

                var rotation = Quaternion.FromToRotation(Vector3.up, res);

                MonoBehaviour.Instantiate(deco, origin, rotation);
            }
        }
    }
}
