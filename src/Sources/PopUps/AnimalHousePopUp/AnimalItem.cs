/*
 * Draws one animal slot of an animal house: its status (for sale, hungry, eating, ready or
 * preview), its picture as a DragonBones clip or a still sprite, and its feeder icon. It turns a
 * tap into a buy or collect signal depending on that status. init must run first, since it
 * subscribes the button and looks up the product's asset config. refreshRow takes a new
 * AnimalHousePieceInfo, picks the assets and sets the state layout; it must also have run before a
 * tap, because the click handler reads that info.
 */
using Sources.Builder.AnimalHouse;
using Sources.Builder.Config.DeveloperTools;
using Sources.Builder.Entities;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Crystals.UI;
using Sources.World.Map.Config;
using DragonBones.Unity;
using UnityEngine;

namespace Sources.PopUps.AnimalHousePopUp {
	public class AnimalItem : MonoBehaviour {
		public StateLayout stateLayout = null;

		public StateLayout modeStateLayout = null;

		public CrystalsPriceLabel crystalQuantity = null;

		public UI2DSprite animalSpritePlace = null;

		public UI2DSprite animalSpritePreview = null;

		public UIDragonBones animalClipPlace = null;

		public GGButton meButton = null;

		public UI2DSprite feederIcon = null;

		public UI2DSprite feederPreviewIcon = null;

		public Transform speedUpPlace = null;

		public readonly Signal<AnimalItem> signalAnimalBuyClick = new Signal<AnimalItem>();
		public readonly Signal<AnimalItem> signalAnimalCollectProductClick = new Signal<AnimalItem>();
		public readonly Signal<AnimalItem> signalAnyAnimalClick = new Signal<AnimalItem>();
		public readonly Signal<AnimalItem> signalAnyAnimalStartEating = new Signal<AnimalItem>();

		/// <summary>
		/// Set only through setPreview; while true it overrides the status from animalState.
		/// </summary>
		private bool isPreview;
		private BarnProduct product;
		private int itemId;
		private AnimalHousePieceInfo animalState;
		private AnimalHouseProductBarnProductConfig assets = null;

		[StateLayoutEnum]
		public enum AnimalModeState {
			Sprite,
			Animation
		}

		[StateLayoutEnum]
		public enum AnimalStatus {
			Eating,
			Ready,
			Hungry,
			ToBuy,
			Preview
		}

		public void init(int id, BarnProduct shownProduct) {
			itemId = id;
			product = shownProduct;
			meButton.signalOnClick.AddListener(onAnimalClick);
			var barnProduct = MapConfig.Instance.builderConfig.barnProducts.getBarnProductConfig(product.id);
			
			// The as-cast leaves assets null when the product's config is not an
			// AnimalHouseProductBarnProductConfig; every later use checks for null, and then no
			// feeder is shown and the picture is left unchanged.
			var customSettingses = barnProduct as AnimalHouseProductBarnProductConfig;
			assets = customSettingses;
		}

		public AnimalHousePieceInfo getAnimalInfo() {
			return animalState;
		}

		/// <summary>
		/// Assets are chosen before updateState so the picture and status change together. The
		/// preview sprite always uses the producing sprite, whatever the state.
		/// </summary>
		public void refreshRow(AnimalHousePieceInfo newPieceInfo) {
			animalState = newPieceInfo;
			setAnimalAsset();
			feederIcon.sprite2D = getFeederIcon();
			feederPreviewIcon.sprite2D = feederIcon.sprite2D;
			if (assets != null)
			{
				animalSpritePreview.sprite2D = assets.animalProducing;
			}

			updateState();
		}

		/// <summary>
		/// Preview takes precedence over every piece state; a state matched by no branch leaves the
		/// layout as it was.
		/// </summary>
		void updateState() {
			if (isPreview) {
				stateLayout.setState(AnimalStatus.Preview);
			} else if (animalState.state == AnimalHousePieceInfo.State.ForSale) {
				stateLayout.setState(AnimalStatus.ToBuy);
				crystalQuantity.setPrice(animalState.purchasePrice);
			} else if (animalState.state == AnimalHousePieceInfo.State.FinishedProducing) {
				stateLayout.setState(AnimalStatus.Ready);
			} else if (animalState.state == AnimalHousePieceInfo.State.Producing) {
				stateLayout.setState(AnimalStatus.Eating);
				// This fires on each refresh or preview change that lands here while producing,
				// not only on the switch into producing, so listeners can hear it more than once
				// per eating period.
				signalAnyAnimalStartEating.Invoke(this);
			} else if (animalState.state == AnimalHousePieceInfo.State.Free) {
				stateLayout.setState(AnimalStatus.Hungry);
			}
		}

		Sprite getFeederIcon() {
			if (assets != null) {
				return assets.foodToEat;
			}

			return null;
		}

		/// <summary>
		/// For producing, finished and free states a valid clip is preferred and the mode layout
		/// switches to Animation; otherwise the matching still sprite is shown in Sprite mode.
		/// </summary>
		void setAnimalAsset() {
			if (assets != null) {
				if (animalState.state == AnimalHousePieceInfo.State.Producing) {
					if (DragonBonesClip.isValid(assets.animalProducingClip)) {
						animalClipPlace.clip = assets.animalProducingClip;
						modeStateLayout.setState(AnimalModeState.Animation);
					} else {
						animalSpritePlace.sprite2D = assets.animalProducing;
						modeStateLayout.setState(AnimalModeState.Sprite);
					}
				} else if (animalState.state == AnimalHousePieceInfo.State.FinishedProducing) {
					if (DragonBonesClip.isValid(assets.animalFinishedClip)) {
						animalClipPlace.clip = assets.animalFinishedClip;
						modeStateLayout.setState(AnimalModeState.Animation);
					} else {
						animalSpritePlace.sprite2D = assets.animalFinished;
						modeStateLayout.setState(AnimalModeState.Sprite);
					}
				} else if (animalState.state == AnimalHousePieceInfo.State.ForSale) {
					// The for-sale state has no clip option and always uses the still sprite.
					animalSpritePlace.sprite2D = assets.animalBuy;
					modeStateLayout.setState(AnimalModeState.Sprite);
				} else if (animalState.state == AnimalHousePieceInfo.State.Free) {
					if (DragonBonesClip.isValid(assets.animalHungryClip)) {
						animalClipPlace.clip = assets.animalHungryClip;
						modeStateLayout.setState(AnimalModeState.Animation);
					} else {
						animalSpritePlace.sprite2D = assets.animalHungry;
						modeStateLayout.setState(AnimalModeState.Sprite);
					}
				}
			}
		}

		public void setPreview(bool newPreview) {
			// Repeated calls with the same value are ignored; turning preview off falls back to
			// the status from animalState.
			if (isPreview != newPreview) {
				isPreview = newPreview;
				updateState();
			}
		}

		public int getAnimalId() {
			return itemId;
		}

		void onAnimalClick() {
			signalAnyAnimalClick.Invoke(this);
			// Hungry and eating animals raise only the general click signal.
			if (animalState.state == AnimalHousePieceInfo.State.ForSale) {
				signalAnimalBuyClick.Invoke(this);
			} else if (animalState.state == AnimalHousePieceInfo.State.FinishedProducing) {
				signalAnimalCollectProductClick.Invoke(this);
			}
		}
	}
}
