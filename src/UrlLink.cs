/*
 * A serializable pair of a display name and a URL, held as two public strings.
 */
using System;

[Serializable]
public class UrlLink
{
    public string m_name;
    public string m_url;
}
