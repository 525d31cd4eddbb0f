/*
 * Shows the active sale's popup only on the level-choice scene, and only when SaleManager says it
 * is time. The callback is either called directly or handed to the popup, so the route goes on in
 * both cases.
 */
using UnityEngine;
using Sources.Economics.Sales;

namespace Sources.Economics.Sales.Routes
{
	public class SalesRoute
	{
		public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
		{
			ChooseLevelScene newScene = scene as ChooseLevelScene;
			if (newScene == null)
			{
				callback();
				return;
			}
			Sale sale = SaleManager.Instance.getActiveSale();
			if (sale != null && SaleManager.Instance.isTimeToShowPopUp(sale) == true)
			{
				SaleManager.Instance.commitSaleInfoLastPopUp(sale);
				sale.info.createPopUp(newScene, sale, callback);
				return;
			}
			callback();
		}
	}
}
