/*
 * Shares a screenshot of the player's score through Android and animates an on-screen preview of
 * it. NativeShare keeps the first instance to run Awake in a static field; its static Share waits
 * a delay in a coroutine, then sends an ACTION_SEND intent with a PNG file URI and text through a
 * chooser. ScreenshotController.ShareScore shows the preview, asks ScreenshotSystem for a capture,
 * schedules the share one second later, and publishes ShareScoreEvent once per component. Update
 * moves m_preview according to _state, and Hide and Appear only change that state from Idle and
 * Hide respectively.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NativeShare : MonoBehaviour
{
    /// <summary>
    /// Only the first NativeShare to wake is kept, so the static Share needs one to have run Awake
    /// before it is called.
    /// </summary>
    private static NativeShare Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public static void Share(string p_text, string p_filePath, float p_delay)
    {
        // The link is read from Bloop.Game.Data when Share is called, not when the delay ends.
        Instance.StartCoroutine(Instance.delayedShare(p_text, p_filePath, Bloop.Game.Data.m_link, p_delay));
    }

    private IEnumerator delayedShare(string p_text, string p_filePath, string p_url, float p_delay)
    {
        // When an object is passed for the capture, ScreenshotSystem writes the PNG only after the
        // end of the frame, so the share has to wait at least that long.
        yield return new WaitForSeconds(p_delay);
        Share(p_text, p_filePath, p_url);
    }

    public void Share(string shareText, string imagePath, string url, string subject = "")
    {
        // The URL follows the text after one space, for example "Rank 3" becomes "Rank 3 " plus
        // the link.
        shareText = shareText + " " + url;

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        // The MIME type is fixed to PNG, which matches ScreenshotSystem's EncodeToPNG output.
        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // The subject is used as the chooser title and defaults to an empty string.
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", jChooser);
    }
}

public class ShareScoreEvent
{
}

public class ScreenshotController : MonoBehaviour
{
    public Image m_image;
    public bool m_scale;
    public GameObject m_share;
    public RectTransform m_preview;
    public Transform m_previewRoot;

    PreviewState _state;
    /// <summary>
    /// This makes ShareScoreEvent go out once for the life of this component, however many times
    /// the score is shared.
    /// </summary>
    bool _notificationSent;
    bool _init;
    bool _disableHide;

    public void OnEnable()
    {
    }

    public void DisableHide(bool p_disableHide)
    {
        _disableHide = p_disableHide;
    }

    public void UpdateDisplay()
    {
        // _init makes the sprite load only once, so later captures are not shown by this instance.
        if (m_image != null && !_init)
        {
            _init = true;
            var sprite = ScreenshotSystem.GetSprite();
            if(m_scale)
            {
                // Stretches the image vertically by the sprite's height-to-width ratio, for
                // example a 540x1080 rect gives a y scale of 2.
                m_image.transform.localScale = new Vector3(1f, sprite.rect.size.y / sprite.rect.size.x, 1f);
            }
            m_image.sprite = sprite;
        }
    }

    public void ShareScore()
    {
        // Taps during either animation are ignored, so the capture and share are not started again
        // mid-animation.
        if (_state != PreviewState.AnimationAppear && _state != PreviewState.AnimationHide)
        {
            // Screenshot
            if (gameObject.activeInHierarchy)
            {
                Appear();
            }
            else
            {
                // An inactive object is only activated here, and Appear is not called.
                gameObject.SetActive(true);
            }
            if (m_share != null)
            {
                // ScreenshotSystem destroys this copy after rendering it.
                var shareObject = Instantiate(m_share);
                ScreenshotSystem.CaptureScreenshot(shareObject);
            }
            else
            {
                ScreenshotSystem.CaptureScreenshot();
            }
            
            // The "[X]" token in the localized text is replaced by the current rank.
            string shareMessage = LanguageManager.GetStringForKey("share.score").Replace("[X]", GameController.Rank.ToString());

            NativeShare.Share(shareMessage, ScreenshotSystem.FilePath(), 1f);

            // Share
            if (!_notificationSent)
            {
                _notificationSent = true;
                NotificationSystem.Publish(new ShareScoreEvent());
            }
        }
    }

    void Update()
    {
        if (_state == PreviewState.AnimationHide)
        {
            // Each frame closes deltaTime*4 of the remaining gap. At 60 fps that is about 6.7%, so
            // the scale drops from 1 below the 0.2 snap in roughly 23 frames (about 0.4 s). The
            // object is then deactivated.
            m_preview.position = Vector3.Lerp(m_preview.position, m_previewRoot.position, Time.deltaTime * 4f);
            m_preview.localScale = Vector3.Lerp(m_preview.localScale, Vector3.zero, Time.deltaTime * 4f);
            if(m_preview.localScale.x < 0.2f)
            {
                m_preview.localScale = Vector3.zero;
                _state = PreviewState.Hide;
                gameObject.SetActive(false);
            }
        }
        else if (_state == PreviewState.AnimationAppear)
        {
            // At 60 fps the same easing takes about 67 frames (about 1.1 s) to bring the scale
            // from 0 past 0.99.
            m_preview.anchoredPosition = Vector2.Lerp(m_preview.anchoredPosition, Vector2.zero, Time.deltaTime * 4f);
            m_preview.localScale = Vector3.Lerp(m_preview.localScale, Vector3.one, Time.deltaTime * 4f);
            if (m_preview.localScale.x > 0.99f)
            {
                m_preview.localScale = Vector3.one;
                _state = PreviewState.Idle;
            }
        }
    }

    public void Hide()
    {
        // Hiding is allowed only from Idle and only when DisableHide has not blocked it.
        if (m_preview != null && _state == PreviewState.Idle && !_disableHide)
        {
            _state = PreviewState.AnimationHide;
        }
    }

    public void Appear()
    {
        if (m_preview != null && _state == PreviewState.Hide)
        {
            _state = PreviewState.AnimationAppear;
            // The preview restarts from zero scale at the root position, so it grows out from
            // m_previewRoot.
            m_preview.localScale = Vector3.zero;
            m_preview.position = m_previewRoot.position;
        }
    }
}
