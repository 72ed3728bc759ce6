/*
 * Stand-in for Unity's UnityEngine.Assertions namespace (a plain stand-in, not the real engine):
 * src only imports it, so it holds an empty Assert class, enough for the namespace to exist.
 */
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
