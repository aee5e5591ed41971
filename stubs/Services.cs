// Stand-ins for the ad, analytics and vibration services: no network and no device, they print
// what they are asked. The ad stand-in reports a rewarded video as watched.
using System;
using UnityEngine;

public class IronSourceManager : MonoBehaviour
{
    public static IronSourceManager instance;

    /// <summary>Whether ads are delivered; a rewarded video is available while they are.</summary>
    public bool Deliver = true;

    public static bool IsRVAvailable => instance != null && instance.Deliver;

    void Awake() => instance = this;

    public void ShowInterstitial() => Debug.Log("Ad: interstitial shown");

    public void ShowRV(Action<bool> onCompleted)
    {
        Debug.Log("Ad: rewarded video shown");
        onCompleted(true);
    }
}

public static class AnalyticsManager
{
    public static void SendLevelUpEvent(int level) => Debug.Log("Analytics: level up " + level);
}

public static class DeviceVibration
{
    public static void Vibrate(float duration) => Debug.Log("Vibrate " + duration);
}
