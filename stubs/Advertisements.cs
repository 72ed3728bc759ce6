/*
 * Stand-in for the Unity Ads SDK (UnityEngine.Advertisements), not a real ads service: every
 * placement is ready once Initialize ran, and Show reports Finished half a second later, never
 * during the call.
 */
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool _initialized;

        public static void Initialize(string gameId, bool testMode = false) => _initialized = true;
        public static bool IsReady(string placementId) => _initialized;
        public static void Show(string placementId, ShowOptions showOptions) => Host.Later(0.5f, () => showOptions.resultCallback?.Invoke(ShowResult.Finished));
    }
}
