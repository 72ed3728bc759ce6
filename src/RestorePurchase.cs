using UnityEngine;

/// <summary>
/// Offers a restore-purchases action, but the object removes itself on Android.
/// </summary>
public class RestorePurchase : MonoBehaviour
{
    private void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Destroy(gameObject);
        }
    }

    public void Reset()
    {
        IAPSystem.RestorePurchases();
    }
}
