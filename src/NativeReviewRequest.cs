using UnityEngine;

#if UNITY_IPHONE
using System.Runtime.InteropServices;
#endif

public class NativeReviewRequest
{
#if UNITY_IPHONE
	[DllImport ("__Internal")]
	private static extern void RequestReview_();
#endif

	public static void RequestReview()
	{
#if UNITY_EDITOR
        Debug.Log("NativeReviewRequest_:RequestReview()");
        return;
#endif
#if UNITY_IPHONE
        RequestReview_();
        return;
#endif
#if UNITY_ANDROID
        return;
#endif
	}
}
