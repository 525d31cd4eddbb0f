/*
 * Widget offering to finish a growing field early for crystals. show and refresh fill the popup
 * from the active field's growing product and finish time, or deselect if the active building is
 * not a field that can be sped up. A speed-up click checks the field again, runs the crystal check
 * route and, only if there are enough, speeds up the field and logs the spend. The building is
 * deselected right away without waiting for the route. In tutorial mode the popup is free and a
 * click only calls the static hook and deselects.
 */
using Sources.Builder;
using Sources.Builder.Entities;
using Sources.Builder.Fields;
using Sources.Builder.Fields.Rendering;
using Sources.Economics.Crystals.Routes;
using Sources.Economics.Transactions;
using Sources.Platform.Analytics;
using Sources.PopUps;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.FieldSpeedUp
{
	public class FieldSpeedUpWidget : BuildingUI
	{
		public static CallbackVoid hookOnSpeedUpClick;

        public static bool tutorialMode = false;

		public Sources.PopUps.AnimalHousePopUp.AnimalSpeedUpPopUp popupRendering;

		public FieldSpeedUpWidget()
		{

		}

		public override BuildingUIType getType()
		{
			return BuildingUIType.FieldSpeedUp;
		}

		private void Start()
		{
			popupRendering.signalOnUpgradeClick.AddListener(onSpeedUpClick);
			popupRendering.signalOnTimeOut.AddListener(deselectBuilding);
		}

		private void onSpeedUpClick(int crystalsPrice)
		{
            if (tutorialMode)
            {
			    hookOnSpeedUpClick();
				deselectBuilding();
                return;
            }
			FieldBuilding fieldBuilding = worldRenderer.activeBuilding as FieldBuilding;
			if (fieldBuilding != null && fieldBuilding.canSpeedUp)
			{
				PurchaseReferer referer = new PurchaseReferer(RefererCategory.BuilderField, "BuilderField_SpeedUp");
				// fieldBuilding, price and referer are captured, so the callback spends exactly
				// the shown price on that field even if it arrives after deselection.
				EnsureEnoughCrystalsRoute.ensureEnough(crystalsPrice, referer, delegate(bool isEnough)
				{
					if (isEnough)
					{
						FieldsManager.Instance.speedUpField(fieldBuilding.id, crystalsPrice);
						AnalyticsManager.Instance.logInnerCurrencyUsage(crystalsPrice, PaymentCurrency.Crystals, referer);
					}
				});
			}
			deselectBuilding();
		}

		private void deselectBuilding()
		{
			worldRenderer.setActiveBuilding(null, BuildingUIType.None);
		}
		
		private void refreshContent()
		{
			FieldBuilding fieldBuilding = worldRenderer.activeBuilding as FieldBuilding;
            if (fieldBuilding != null && fieldBuilding.canSpeedUp)
			{
				BarnProduct growingProduct = fieldBuilding.growingProduct;
				Sources.PopUps.AnimalHousePopUp.AnimalSpeedUpPopUp.Params speedUpParams = new Sources.PopUps.AnimalHousePopUp.AnimalSpeedUpPopUp.Params();
				speedUpParams.duration = growingProduct.productionTime;
				// The end time comes from the product and the field's current state, while
				// duration is the product's full production time.
				speedUpParams.endTime = FieldsManager.Instance.getFinishGrowingTime(growingProduct, fieldBuilding.state);
				speedUpParams.productTitle = growingProduct.title;
                if (tutorialMode)
                {
                    speedUpParams.freeMode = true;
                }
				popupRendering.createSpeedUpPopUp(speedUpParams);
            }
			else
			{
				deselectBuilding();
			}
		}

		public override void show()
		{
			defaultShowAnimation();
			refreshContent();
		}

		public override void hide()
		{
			defaultHideAnimation(true);
		}

		public override void refresh()
		{
			refreshContent();
		}
	}
}
