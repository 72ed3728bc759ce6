using UnityEngine;
using System;
using System.Collections.Generic;

using System.IO;
#if UNITY_EDITOR
using UnityEditor;
#endif


[CreateAssetMenu]
public class OpponentData : ScriptableObject
{
    public List<OpponentSetting> m_opponents;

    [ContextMenu("UpdateList")]
    public void UpdateList()
    {
        m_opponents.Clear();
        var sr = new StreamReader("Assets/Settings/names.txt");
        string line;
        int id = 0;
        while ((line = sr.ReadLine()) != null)
        {
            // a '#' line starts the next country
            if (line.StartsWith("#"))
            {
                id++;
                continue;
            }

            OpponentSetting setting = new OpponentSetting();
            setting.m_name = line;
            setting.m_countryId = id;
            m_opponents.Add(setting);
        }
        
        sr.Close();
    }

    public List<OpponentSetting> GetRandomOpponents(int p_numbers)
    {
        List<OpponentSetting> randoms = new List<OpponentSetting>();

        if (p_numbers <= m_opponents.Count)
        {
            while (randoms.Count < p_numbers)
            {
                OpponentSetting setting = m_opponents[UnityEngine.Random.Range(0, m_opponents.Count)];

                if (!randoms.Contains(setting))
                {
                    randoms.Add(setting);
                }
            }
        }

        return randoms;
    }
}
