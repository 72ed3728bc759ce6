/*
 * Serialized league: name, point threshold, environment and unlocked skin ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class League
{
    public string m_name;
    public int m_threshold;
    public LevelEnvironment m_environment;
    public List<int> m_unlockedSkinId;
}
