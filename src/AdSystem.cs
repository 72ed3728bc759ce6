/*
 * Plays Unity Ads video placements and announces their outcomes through NotificationSystem. The
 * first AdSystem to start becomes the static instance that starts the ads service, and the static
 * display methods read that instance, so one must have started before they are called. Each show
 * call binds a result handler on that instance and publishes VideoAdDisplayEvent. The handler
 * later publishes a skippable or a rewarded completion event. Only the rewarded path tracks a
 * watching flag and the object that made the request.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Advertisements;

public class WatchAdEvent { }
public class DisplayAdEvent { }
public class VideoAdDisplayEvent { }
public class VideoAdSkippableCompleteEvent
{
    public bool m_complete;

    public VideoAdSkippableCompleteEvent(bool p_complete)
    {
        m_complete = p_complete;
    }
}
public class VideoAdCompleteEvent
{
    public bool m_complete;
    public UnityEngine.Object m_sender;
    public string m_sourceAd;

    public VideoAdCompleteEvent(bool p_complete, UnityEngine.Object p_sender, string p_sourceAd)
    {
        m_complete = p_complete;
        m_sender = p_sender;
        m_sourceAd = p_sourceAd;
    }
}

public class AdSystem : MonoBehaviour
{
    /// <summary>
    /// Set when a rewarded video starts and cleared when its result arrives; while it is set,
    /// further rewarded requests are ignored.
    /// </summary>
    private static bool _watching;
    private static AdSystem _instance;
    /// <summary>
    /// The object that asked for the current rewarded video, which is echoed back in
    /// VideoAdCompleteEvent; each new request overwrites it.
    /// </summary>
    private UnityEngine.Object _sender;

    private void Start()
    {
        // Later instances neither start the service again nor subscribe, and the static methods
        // never use them.
        if (_instance == null)
        {
            _instance = this;
            Advertisement.Initialize(Bloop.Game.Data.m_unityAdsAndroid);
            NotificationSystem.Subscribe(this);
        }
    }

    public static bool IsWatching()
    {
        return _watching;
    }
    public static bool IsReadyAdVideo()
    {
        return Advertisement.IsReady("rewardedVideo");
    }
    public static bool IsReadySkippableVideo()
    {
        return Advertisement.IsReady("video");
    }
    public static void DisplayAdSkippableVideo()
    {
        if (Advertisement.IsReady("video"))
        {
            // Both forced-ad counters are reset only when the placement is ready, just before it
            // is shown.
            Bloop.Game.User.m_forcedAdGameCount = 0;
            Bloop.Game.User.m_forcedAd = 0;
            var options = new ShowOptions { resultCallback = _instance.HandleShowResultSkippable };
            Advertisement.Show("video", options);
            NotificationSystem.Publish(new VideoAdDisplayEvent());
        }
    }
    public static void DisplayAdVideo(UnityEngine.Object p_sender)
    {
        if (_watching == false && Advertisement.IsReady("rewardedVideo"))
        {
            _instance._sender = p_sender;
            var options = new ShowOptions { resultCallback = _instance.HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
            NotificationSystem.Publish(new VideoAdDisplayEvent());
            _watching = true;
        }
    }

    /// <summary>
    /// Finished yields true; Skipped and Failed both yield false, so listeners cannot tell those
    /// two apart.
    /// </summary>
    private void HandleShowResultSkippable(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                NotificationSystem.Publish(new VideoAdSkippableCompleteEvent(true));
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                NotificationSystem.Publish(new VideoAdSkippableCompleteEvent(false));
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                NotificationSystem.Publish(new VideoAdSkippableCompleteEvent(false));
                break;
        }
    }
    private void HandleShowResult(ShowResult result)
    {
        // Cleared before publishing, so a listener can request another rewarded video straight
        // away.
        _watching = false;
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                NotificationSystem.Publish(new VideoAdCompleteEvent(true, _sender, "UnityAds"));
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                NotificationSystem.Publish(new VideoAdCompleteEvent(false, _sender, "UnityAds"));
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                NotificationSystem.Publish(new VideoAdCompleteEvent(false, _sender, "UnityAds"));
                break;
        }
    }
}
