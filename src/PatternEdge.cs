/*
 * Edge heights, one per segment; their count sets the pattern's length.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PatternEdge
{
    public List<float> m_offsetsLeft;
}
