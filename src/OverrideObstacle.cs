/*
 * Alternate prefab that PatternGenerator spawns when exactly this environment is selected.
 */
using UnityEngine;
using System;

[Serializable]
public class OverrideObstacle
{
    public LevelEnvironment m_environment;
    public GameObject m_prefab;
}
