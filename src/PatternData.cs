/*
 * Asset holding every pattern that PatternGenerator picks from by difficulty.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class PatternData : ScriptableObject
{
    public List<Pattern> m_patterns;
}
