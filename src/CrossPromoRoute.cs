
/// <summary>
/// Shows a cross-promotion popup at most once per run of the app, only when LevelManager reports no
/// more levels and freshStart is set, and also wires an optional promo button. Both paths first
/// check for promo data; when there is none, the caller's callback runs at once or the button is
/// hidden.
/// </summary>
public class CrossPromoRoute
{
    private static bool promo_shown;

    private static void showPromoPopUp(GameScene scene, CallbackVoid callback)
    {
        var promos = Api.Instance.promoGames.getAllPromos();

        CrossPromoPopUp.createPopUp(scene, promos, callback);
    }

    public static bool hasPromoInfo()
    {
        PromoGame promo = Api.Instance.promoGames.getPromo("popup");
        return promo != null;
    }

    public static void showPromo(GameScene scene, CallbackVoid callback)
    {
        if (hasPromoInfo())
        {
            showPromoPopUp(scene, callback);
        }
        else
        {
            callback();
        }
    }

    public static void showPromoButton(GameScene scene, CrossPromoButton button)
    {
        PromoGame promo = Api.Instance.promoGames.getPromo("bottom");
        if (promo != null)
        {
            button.gameObject.SetActive(true);
            // Each call adds another click listener; the popup is opened with a no-op callback.
            button.button.signalOnClick.AddListener(() => showPromoPopUp(scene, () => { }));
        }
        else
        {
            button.gameObject.SetActive(false);
        }
    }

    public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
    {
        if (promo_shown == false && LevelManager.Instance.isNoMoreLevel() && args.freshStart != false)
        {
            promo_shown = true;
            showPromo(scene, callback);
        }
        else
        {
            callback();
        }
    }
}
