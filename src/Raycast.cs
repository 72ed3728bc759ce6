/*
 * The opponent's eyes: three rays from the blob, to the right, down-right and up-right, against
 * the track, obstacles and hazards; a distance of 0 means the ray hit nothing.
 */
using UnityEngine;

public class Raycast : MonoBehaviour
{
    public enum Direction { Right, DownRight, UpRight }

    private static readonly Vector2[] Directions = { Vector2.right, new Vector2(1f, -1f).normalized, new Vector2(1f, 1f).normalized };

    public float m_length;

    private float[] _distances = new float[3];
    private int _mask;

    public void Initialize(float p_length)
    {
        m_length = p_length;
        _mask = LayerMask.GetMask("Surface", "Plateform", "Obstacle", "Danger");
    }

    public void UpdateRays(float p_length)
    {
        for (int i = 0; i < _distances.Length; i++)
        {
            _distances[i] = Physics2D.Raycast(transform.position, Directions[i], p_length, _mask).distance;
        }
    }

    public float GetDistance(Direction p_direction)
    {
        return _distances[(int)p_direction];
    }
}
