/*
 * One placeable obstacle: its environment flags gate Pattern.IsValid, and overrides swap its
 * prefab for one environment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Obstacle
{
    public string m_id;
    public Texture2D m_icon;
    public GameObject m_prefab;
    public float m_zOrder;
    [EnumFlags] public LevelEnvironment m_environment;
    public List<OverrideObstacle> m_overrides;
}
