/*
 * Maps string keys to lists of audio clips stored in ScriptableObject assets. On its first call,
 * the static Get loads every AudioDB under Resources into a static list. It then returns a random
 * clip from the first entry whose key matches.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class AudioEntry
{
	public string m_key;
	
	public List<AudioClip> m_clipList;
}

[Serializable]
[CreateAssetMenu]
public class AudioDB : ScriptableObject
{
	public List<AudioEntry> m_entries = new List<AudioEntry>();

	static List<AudioDB> _audioDB;

    static int SortByName(GameObject o1, GameObject o2)
    {
        return o1.name.CompareTo(o2.name);
    }

    public static AudioClip Get(string p_key)
	{
		if (_audioDB == null)
        {
            _audioDB = Resources.LoadAll<AudioDB>(string.Empty).ToList();

            // Sorting by asset name fixes the search order, so when two databases share a key the
            // one whose name sorts first wins.
            _audioDB.Sort((a1, a2) => { return a1.name.CompareTo(a2.name); });
        }

		AudioEntry entry = null;
		
		for (int i = 0; i < _audioDB.Count && entry == null; i++)
		{
			AudioDB db = _audioDB[i];
			
			for (int j = 0; j < db.m_entries.Count; j++)
			{
				AudioEntry e = db.m_entries[j];
				
				if (e.m_key == p_key)
				{
					entry = e;
					break;
				}
			}
		}

        // Returns null for an unknown key or an entry with no clips.
        if (entry != null && entry.m_clipList.Count > 0)
        {
            return entry.m_clipList[UnityEngine.Random.Range(0, entry.m_clipList.Count)];
        }

        return null;
			
	}
}
