/*
 * Watch a rewarded video for coins (the tasks pop-up row). A watched video queues a
 * RewardedVideoAction and shows the reward in RewardedVideoPopUp; without a video the route ends.
 */
using Sources.Backend.PendingActions;
using Sources.PopUps.RewardedVideoPopUp;

namespace Sources.Platform.Ads.Routes
{
    public static class RewardedVideoMiniRoute
    {
        public const int RewardCoins = 20;

        public static void startRewardedVideoRoute(GameScene scene, CallbackVoid callback)
        {
            RewardedAds.Instance.showVideo(success =>
            {
                if (!success)
                {
                    callback();
                    return;
                }
                ApiPendingActions.Instance.addAction(new RewardedVideoAction { coins = RewardCoins });
                RewardedVideoPopUp.createPopUp(scene, new RewardedVideoPopUp.Params { coinsReward = RewardCoins },
                    popup => popup.signalOnClose.AddListener(() => callback()));
            });
        }
    }
}
