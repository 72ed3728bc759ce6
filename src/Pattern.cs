/*
 * Named obstacle layout with its edge shape and difficulty; IsValid tells whether every obstacle
 * fits an environment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Pattern
{
    public string m_name;
    public PatternEdge m_edge;
    public List<PatternElement> m_elements;
    public PatternDifficulty m_difficulty;

    public Pattern()
    {
        m_elements = new List<PatternElement>();
    }

    public bool IsValid(LevelEnvironment p_environment)
    {
        bool isValid = true;

        for (int i = 0; i < m_elements.Count; ++i)
        {
            // All requested flags must be present, and an empty pattern always passes.
            if ((m_elements[i].m_obstacle.m_environment & p_environment) != p_environment)
            {
                isValid = false;
                break;
            }
        }

        return isValid;
    }
}
