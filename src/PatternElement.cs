/*
 * Obstacle placement within a pattern; its position is relative to the pattern start.
 */
using UnityEngine;
using System;

[Serializable]
public class PatternElement
{
    public Obstacle m_obstacle;
    public Vector3 m_position;
    public Vector3 m_rotation;
    public Vector3 m_scale;
}
