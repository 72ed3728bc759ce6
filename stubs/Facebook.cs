/*
 * Stand-in for the Facebook SDK's FB.Init (Facebook.Unity), not the real SDK: sign-in is not
 * offered, so Init does nothing.
 */
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void Init(Action onInitComplete = null, Action<bool> onHideUnity = null, string authResponse = null) { }
    }
}
