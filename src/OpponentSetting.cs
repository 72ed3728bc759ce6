/*
 * One opponent: a display name and the country index that chooses its flag.
 */
using System;

[Serializable]
public class OpponentSetting
{
    public int m_countryId;
    public string m_name;
}
