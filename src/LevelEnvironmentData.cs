/*
 * Bundles the assets for one LevelEnvironment: atlas, background, camera and particle prefabs,
 * decorators, and the border and plan materials PatternGenerator puts on the track segment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.U2D;

[Serializable]
public class LevelEnvironmentData
{
    public LevelEnvironment m_environment;
    public SpriteAtlas m_atlas;
    public Sprite m_background;
    public GameObject m_backgroundObject;
    public GameObject m_additionalObject;
    public GameObject m_cameraObject;
    public GameObject m_backgroundParticle;
    public GameObject m_foregroundParticle;
    public List<GameObject> m_decorators;
    public Material m_materialBorder;
    public Material m_materialPlan;
}
