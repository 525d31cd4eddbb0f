// Stand-in for the ironSource ads SDK for Unity (rewarded video only), written for this project's caller
// (src/Sources/Platform/Ads/RewardedAds.cs): no ad network here. Once set up for rewarded video it has one
// video, which it plays for its length on the frame loop, then reports watched (rewarded, then closed).
using System;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
}

public class IronSourcePlacement
{
}

public static class IronSourceEvents
{
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;

    internal static void watched()
    {
        onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public class IronSource
{
    const float VideoSeconds = 15f;

    public static IronSource Agent { get; } = new IronSource();

    bool rewardedVideo;
    internal RewardedVideo playing;

    public void init(string appKey, params string[] adUnits)
    {
        rewardedVideo = Array.IndexOf(adUnits, IronSourceAdUnits.REWARDED_VIDEO) >= 0;
    }

    public bool isRewardedVideoAvailable()
    {
        return rewardedVideo && playing == null;
    }

    public void showRewardedVideo()
    {
        if (!isRewardedVideoAvailable())
            return;
        var screen = new GameObject("RewardedVideo");
        GameObject.DontDestroyOnLoad(screen);
        playing = screen.AddComponent<RewardedVideo>();
        playing.length = VideoSeconds;
    }
}

// The video on screen: it plays in real (unscaled) time, whatever the game's time scale.
class RewardedVideo : MonoBehaviour
{
    internal float length;
    float played;

    void Update()
    {
        played += Time.unscaledDeltaTime;
        if (played < length)
            return;
        IronSource.Agent.playing = null;
        Destroy(gameObject);
        IronSourceEvents.watched();
    }
}
