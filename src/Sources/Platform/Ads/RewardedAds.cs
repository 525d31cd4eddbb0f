/*
 * Rewarded video ads. No ad network is built in here, so a video is never available: showVideo
 * answers false at once.
 */
using UnityEngine;

namespace Sources.Platform.Ads
{
    public class RewardedAds
    {
        private static RewardedAds _instance;
        public static RewardedAds Instance
        {
            get { return _instance ??= new RewardedAds(); }
        }

        public void init(string appKey)
        {
            Debug.Log("[RewardedAds] init: no ad network, videos unavailable");
        }

        public void showVideo(CallbackSuccess callback)
        {
            callback(false);
        }
    }
}
