/*
 * Decides whether to show a cross-promotion pop-up for one promoted game, looked up by a fixed
 * custom id, and otherwise passes control straight to the callback. miniRoute shows the pop-up
 * only when all of these hold: the route is on a fresh start, enough time has passed since the
 * last pop-up, the player has progressed far enough, the game is not installed, and promo_shown is
 * unset, which limits it to once per process run.
 */
using Sources.PopUps.ZooCrossPromoPopUp;

namespace Sources.Platform.CrossPromo.Routes
{
    public class СustomCrossPromoRoute
    {
        /// <summary>
        /// 60*60*24*1500 = 129,600,000 ms, which is 36 hours; the product still fits in an int.
        /// </summary>
        private const int SHOW_POPUP_DELTA_TIME_MS = 60 * 60 * 24 * 1500;
        private static bool promo_shown;

        private const string customId = "zoo-rescue";

        #region Public mathods

        private static void showZooCrossPromoPopUp(GameScene scene, PromoGame game, CallbackVoid callback)
        {
            ZooCrossPromoPopUp.createPopUp(scene, game, callback);
        }

        public static void showPromo(GameScene scene, CallbackVoid callback)
        {
            PromoGame game = Api.Instance.promoGames.getGameByCustomId(customId);
            if (game != null)
            {
                showZooCrossPromoPopUp(scene, game, callback);
            }
            else
            {
                callback();
            }
        }

        public static bool hasGame()
        {
            PromoGame promoGame = Api.Instance.promoGames.getGameByCustomId(customId);
            return promoGame != null;
        }

        #endregion

        public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
        {
            bool isLongTimeAgo = (TimeUtilsMS.Now - ZooCrossPromoPopUp.popupTimestamp) >= SHOW_POPUP_DELTA_TIME_MS;
            int level = LevelManager.Instance.playerNextLevel;
            bool isEnoughLevel = level >= 26;
            PromoGame game = Api.Instance.promoGames.getGameByCustomId(customId);
            bool isGameInstalled = false;
            if(game!=null)
                isGameInstalled = IsPackageInstalled.isPackageInstalled(game.package);
            if (!promo_shown && args.freshStart && isLongTimeAgo && isEnoughLevel && !isGameInstalled && hasGame())
            {
                // Set before showing, so a second call during the same run takes the callback
                // branch.
                promo_shown = true;
                showPromo(scene, callback);
            }
            else
            {
                callback();
            }
        }

    }
}
