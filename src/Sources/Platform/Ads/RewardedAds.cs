/*
 * Rewarded videos through the ad network (IronSource), set up with the game's app key: showVideo answers
 * whether the player watched a video to its end, and false at once when none is available.
 */
namespace Sources.Platform.Ads
{
    public class RewardedAds
    {
        private static RewardedAds _instance;
        public static RewardedAds Instance
        {
            get { return _instance ??= new RewardedAds(); }
        }

        private CallbackSuccess _callback;
        private bool _rewarded;

        private RewardedAds()
        {
            IronSourceEvents.onRewardedVideoAdRewardedEvent += placement => _rewarded = true;
            IronSourceEvents.onRewardedVideoAdClosedEvent += onVideoClosed;
        }

        public void init(string appKey)
        {
            IronSource.Agent.init(appKey, IronSourceAdUnits.REWARDED_VIDEO);
        }

        public void showVideo(CallbackSuccess callback)
        {
            if (!IronSource.Agent.isRewardedVideoAvailable())
            {
                callback(false);
                return;
            }
            _callback = callback;
            _rewarded = false;
            IronSource.Agent.showRewardedVideo();
        }

        private void onVideoClosed()
        {
            CallbackSuccess callback = _callback;
            _callback = null;
            callback?.Invoke(_rewarded);
        }
    }
}
