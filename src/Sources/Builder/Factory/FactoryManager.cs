/*
 * Manages production buildings for the active player: it reports box, shelf and active-product
 * state, and turns player requests into pending backend actions. Every query or command looks up
 * the static FactoryInfo from the rules and the player's PlayerFactory by id, checks both exist,
 * and then works on the pair. Changes are never made to the player data directly; they are queued
 * with ApiPendingActions and usually logged to analytics. init must run first, because it loads
 * the rules and the active player and then keeps the player current through signalPlayerUpdated.
 * calculateFinishedProducts replays production that ended offline by batching shelf moves and
 * queue starts, then saving them once.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.Backend.PendingActions;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.Builder.Factory.PendingActions;
using Sources.Builder.FarmLevel;
using Sources.Economics.Crystals;
using Sources.Platform.Analytics;

namespace Sources.Builder.Factory
{
	public class FactoryManager
	{
		/// <summary>
		/// Created lazily on the first read of Instance and shared by all callers from then on.
		/// </summary>
		private static FactoryManager instance;

		/// <summary>
		/// Fired each time onPlayerUpdated swaps in new player data, so views can redraw factory
		/// state.
		/// </summary>
		public readonly SignalVoid signalOnFactoryUpdated = new SignalVoid();

		private Rules rules;
		/// <summary>
		/// Null until init runs, so every public method that reads player factories depends on init
		/// being called first.
		/// </summary>
		private PlayerBuilder activePlayer;

		public static FactoryManager Instance
		{
			get
			{
				if (instance == null)
					instance = new FactoryManager();
				return instance;
			}
		}

		public FactoryManager()
		{
		}

		/// <summary>
		/// Takes the current player at once, before subscribing, so the manager already has data
		/// when the first update signal arrives.
		/// </summary>
		public void init()
		{
			rules = RulesManager.Instance.rules;
			onPlayerUpdated(Api.Instance.currentPlayer);
			Api.Instance.signalPlayerUpdated.AddListener(onPlayerUpdated);
		}

		public FactoryInfo getFactoryInfo(int id)
		{
			return rules.getFactoryInfo(id);
		}

		/// <summary>
		/// Fits a list to exactly desiredLength entries. A longer list is cut to a new sub-list,
		/// and a shorter one is padded in place with locked, not-for-sale placeholders. For
		/// example, 3 pieces with desiredLength 5 gain 2 placeholders.
		/// </summary>
		private List<FactoryPieceInfo> prepareFactoryPieces(List<FactoryPieceInfo> list, int desiredLength)
		{
			if (list.Count > desiredLength)
				list = list.GetRange(0, desiredLength);
			while (list.Count < desiredLength)
				list.Add(new FactoryPieceInfo { isAvailable = false, isForSale = false });
			return list;
		}

		/// <summary>
		/// Treats id as a position in the list. It returns null for any position outside the list,
		/// so an empty box or shelf past the stored contents reads as no product.
		/// </summary>
		private BarnProduct getProductByIdInList(List<int> productsList, int id)
		{
			if (id >= 0 && id < productsList.Count)
			{
				int productId = productsList[id];
				return rules.getProductInfo(productId);
			}
			return null;
		}

		private BarnProduct getProductOnShelf(PlayerFactory playerFactory, int shelfId)
		{
			return getProductByIdInList(playerFactory.shelfContent, shelfId);
		}

		private BarnProduct getProductInBox(PlayerFactory playerFactory, int boxId)
		{
			return getProductByIdInList(playerFactory.boxContent, boxId);
		}

		private bool hasActiveProduct(int factoryId)
		{
			PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
			if (playerFactory != null)
			{
				int activeProductId = playerFactory.activeProductId;
				// An active product id of 0 means nothing is being produced.
				return activeProductId != 0;
			}
			return false;
		}

		private bool hasAtLeastOneProductInQueue(PlayerFactory playerFactory)
		{
			// boxContent is the production queue; its first entry is the next product to start.
			return playerFactory.boxContent.Count > 0;
		}

		private bool hasAtLeastOneProductInQueue(int factoryId)
		{
			PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
			if (playerFactory != null)
			{
				return hasAtLeastOneProductInQueue(playerFactory);
			}
			return false;
		}

		/// <summary>
		/// A queued box can only be started when nothing is active, so at most one product is ever
		/// in production.
		/// </summary>
		public bool canShiftBoxesToActiveProduct(int factoryId)
		{
			return !hasActiveProduct(factoryId) && hasAtLeastOneProductInQueue(factoryId);
		}

		/// <summary>
		/// Queues a make-active action for the head of the queue. True only means the action was
		/// queued; the local state may change later.
		/// </summary>
		public bool moveBoxFromQueueToActive(int factoryId)
		{
			if (canShiftBoxesToActiveProduct(factoryId))
			{
				PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
				int productId = playerFactory.boxContent[0];
				BuilderFactoryMakeActive action = new BuilderFactoryMakeActive
				{
					factoryId = factoryId,
					productId = productId
				};
				ApiPendingActions.Instance.addAction(action);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns a default state (no product, not producing, not finished) when the factory is
		/// null or the rules return no product for the active id.
		/// </summary>
		private FactoryActiveProductState getActiveProductState(PlayerFactory playerFactory)
		{
			FactoryActiveProductState productState = new FactoryActiveProductState();
			if (playerFactory != null)
			{
				int productId = playerFactory.activeProductId;
				BarnProduct barnProduct = rules.getProductInfo(productId);
				if (barnProduct != null)
				{
					// Pass value by reference
					productState.product = barnProduct;

					productState.isProducing = true;
					// Worked example: activeProductTime 1,000,000 plus productionTime 60,000 gives
					// an end time of 1,060,000. At Now = 1,030,000 there are 30,000 left, and the
					// speed-up price is derived from those 30,000.
					long productionEndTime = playerFactory.activeProductTime + barnProduct.productionTime;
					// durationLeft is measured against the local clock, so a changed device clock
					// changes isFinished and the price.
					long durationLeft = productionEndTime - TimeUtilsMS.Now;
					productState.productionEndTime = productionEndTime;
					if (durationLeft <= 0)
					{
						productState.isFinished = true;
					}
					else
					{
						productState.isFinished = false;
						productState.speedUpPrice = CrystalsManager.Instance.getCrystalsQuantityByTime(durationLeft);
					}
				}
			}
			return productState;
		}

		public FactoryActiveProductState getActiveProductState(int factoryId)
		{
			PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
			return getActiveProductState(playerFactory);
		}

		/// <summary>
		/// A shelf is free when its index is below the unlocked count and it either holds product
		/// id 0 or lies past the stored shelf list. Any index at or above the unlocked count is
		/// never free.
		/// </summary>
		private bool isShelfFree(FactoryInfo factoryInfo, PlayerFactory playerFactory, int shelfId)
		{
			int availableShelves = factoryInfo.getAvailableShelves(playerFactory);
			if (shelfId < availableShelves)
			{
				int shelfContentsLength = playerFactory.shelfContent.Count;
				if (shelfId < shelfContentsLength)
				{
					int productId = playerFactory.shelfContent[shelfId];
					if (productId == 0)
					{
						// product ID is 0, shelf is free
						return true;
					}
				}
				else
				{
					// it's just free space
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Prefers the lowest slot marked with 0 over unused space at the end. For example, with
		/// shelfContent [5,0,7] and 4 unlocked shelves, the start value 3 is replaced by 1. The
		/// method returns -1 when every unlocked shelf is taken.
		/// </summary>
		private int getFreeShelfId(FactoryInfo factoryInfo, PlayerFactory playerFactory)
		{
			int availableShelves = factoryInfo.getAvailableShelves(playerFactory);
			int shelfContentLength = playerFactory.shelfContent.Count;
			int freeShelfId = -1;
			if (shelfContentLength < availableShelves)
			{
				freeShelfId = shelfContentLength;
			}
			for (int i = 0; i < shelfContentLength; i++)
			{
				int productOnShelf = playerFactory.shelfContent[i];
				if (productOnShelf == 0)
				{
					freeShelfId = i;
					break;
				}
			}
			return freeShelfId;
		}

		public int getFreeShelfId(int factoryId)
		{
			FactoryInfo factoryInfo = getFactoryInfo(factoryId);
			PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
			if (factoryInfo != null && playerFactory != null)
			{
				return getFreeShelfId(factoryInfo, playerFactory);
			}
			return -1;
		}

		/// <summary>
		/// Moves the active product to a shelf. A finished product goes for free, and a positive
		/// crystals amount allows an unfinished product to go early. The crystal amount is passed
		/// on to the action as given, not checked here.
		/// </summary>
		public bool moveToShelf(int factoryId, int freeShelfId, int crystals)
		{
			FactoryInfo factoryInfo = getFactoryInfo(factoryId);
			PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
			if (factoryInfo != null && playerFactory != null)
			{
				bool shelfIsFreeCheck = isShelfFree(factoryInfo, playerFactory, freeShelfId);
				if (!shelfIsFreeCheck)
					return false;

				FactoryActiveProductState activeProduct = getActiveProductState(factoryId);

				// price check is not needed - bug in tutorial, crystals were moved to negative value
				if (activeProduct.isFinished || crystals > 0)
				{
					// This null check also rejects the case where nothing is active at all.
					if (activeProduct.product != null)
					{
						// Spend crystals on server action instead
						BuilderFactoryMoveToShelf action = new BuilderFactoryMoveToShelf
						{
							factoryId = factoryId,
							productId = activeProduct.product.id,
							shelfId = freeShelfId,
							crystals = crystals
						};
						ApiPendingActions.Instance.addAction(action);

						// Only paid moves are logged, because only they are speed-ups.
						if (crystals > 0)
						{
							// Analytics
							AnalyticsManager.Instance.logBuilderEvent(BuilderAnalyticsEvents.Factory_SpeedUp, activeProduct.product.idName, crystals);
						}

						return true;
					}
				}

			}
			return false;
		}

		/// <summary>
		/// Boxes fill in order, so the next free box is the index equal to the queue length. For
		/// example, 2 queued products mean box 2, but only if box 2 is unlocked; otherwise the
		/// method returns -1.
		/// </summary>
		private int getFreeBoxId(FactoryInfo factoryInfo, PlayerFactory playerFactory)
		{
			int boxContentSize = playerFactory.boxContent.Count;
			if (factoryInfo.isBoxUnlocked(playerFactory, boxContentSize))
				return boxContentSize;
			return -1;
		}

		public int getFreeBoxId(int factoryId)
		{
			FactoryInfo factoryInfo = getFactoryInfo(factoryId);
			PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
			if (factoryInfo != null && playerFactory != null)
			{
				return getFreeBoxId(factoryInfo, playerFactory);
			}
			return -1;
		}

		// Default start production method
		public int addProductToBox(int factoryId, BarnProduct product)
		{
			FactoryInfo factoryInfo = getFactoryInfo(factoryId);
			PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
			if (factoryInfo != null && playerFactory != null)
			{
				bool isItemInFactory = factoryInfo.productsIds.Contains(product.id);
				if (!isItemInFactory)
				{
					// can't produce this item in this factory
					return -1;
				}
				int freeBoxId = getFreeBoxId(factoryInfo, playerFactory);
				if (freeBoxId < 0)
				{
					// no free boxes or locked ones
					return -1;
				}
				// Ingredients are only checked here. Taking them from the barn is left to the
				// queued action, which carries the ingredient list.
				bool hasEnoughIngredientsCheck = BarnManager.Instance.hasEnoughIngredients(product.ingredients);
				if (!hasEnoughIngredientsCheck)
					return -1;

				BuilderFactoryAddToBox action = new BuilderFactoryAddToBox
				{
					factoryId = factoryId,
					ingredients = product.ingredients,
					productId = product.id
				};
				ApiPendingActions.Instance.addAction(action);

				AnalyticsManager.Instance.logBuilderEvent(
					BuilderAnalyticsEvents.Factory_StartProducing,
					product.idName, 0);

				return freeBoxId;
			}
			return -1;
		}

		/// <summary>
		/// Prices the next piece past the unlocked ones. For example, with 3 shelves available, the
		/// price is asked for shelf index 3. Any other extension type leaves the piece not for sale
		/// with price 0.
		/// </summary>
		private FactoryPieceInfo getExtensionPrice(FactoryInfo factoryInfo, PlayerFactory playerFactory, FactoryExtensionType type)
		{
			// find first free space
			int availableSpaces = 0;
			if (type == FactoryExtensionType.ExtendBoxes)
				availableSpaces = factoryInfo.getAvailableBoxes(playerFactory);
			else if (type == FactoryExtensionType.ExtendShelves)
				availableSpaces = factoryInfo.getAvailableShelves(playerFactory);

			int targetId = availableSpaces;

			FactoryPieceInfo extensionPriceInfo = new FactoryPieceInfo();
			int purchasePrice = 0;
			if (type == FactoryExtensionType.ExtendShelves)
			{
				if (factoryInfo.isShelfCanBePurchased(playerFactory, targetId, out purchasePrice))
				{
					extensionPriceInfo.isForSale = true;
					extensionPriceInfo.purchasePrice = purchasePrice;
				}
			}
			else if (type == FactoryExtensionType.ExtendBoxes)
			{
				if (factoryInfo.isBoxCanBePurchased(playerFactory, targetId, out purchasePrice))
				{
					extensionPriceInfo.isForSale = true;
					extensionPriceInfo.purchasePrice = purchasePrice;
				}
			}

			return extensionPriceInfo;
		}

		public FactoryPieceInfo getExtensionPrice(int factoryId, FactoryExtensionType type)
		{
			FactoryInfo factoryInfo = getFactoryInfo(factoryId);
			PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
			if (factoryInfo != null && playerFactory != null)
			{
				return getExtensionPrice(factoryInfo, playerFactory, type);
			}
			return new FactoryPieceInfo {isForSale = false};
		}

		/// <summary>
		/// Does nothing if the extension is not for sale or the local crystal balance is below the
		/// price. The price sent with the action is the one computed here.
		/// </summary>
		public void buyExtension(int factoryId, FactoryExtensionType type)
		{
			FactoryInfo factoryInfo = getFactoryInfo(factoryId);
			PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
			if (factoryInfo != null && playerFactory != null)
			{
				FactoryPieceInfo extensionInfo = getExtensionPrice(factoryInfo, playerFactory, type);
				if (extensionInfo.isForSale &&
					CrystalsManager.Instance.crystalsQuantity >= extensionInfo.purchasePrice)
				{
					BuilderFactoryBuyExtension action = new BuilderFactoryBuyExtension
					{
						factoryId = factoryId,
						extensionType = type,
						crystals = extensionInfo.purchasePrice
					};
					ApiPendingActions.Instance.addAction(action);

					if (type == FactoryExtensionType.ExtendBoxes)
					{
						AnalyticsManager.Instance.logBuilderEvent(
							BuilderAnalyticsEvents.Factory_ExtendBox,
							factoryInfo.idName, 0);
					}
					else if (type == FactoryExtensionType.ExtendShelves)
					{
						AnalyticsManager.Instance.logBuilderEvent(
							BuilderAnalyticsEvents.Factory_ExtendShelf,
							factoryInfo.idName, 0);
					}
				}
			}
		}

		/// <summary>
		/// Unlocked shelves report their product, or null when the index lies past the stored
		/// contents. Locked shelves report whether they can be bought and for how much.
		/// </summary>
		private FactoryPieceInfo getShelfContent(FactoryInfo factoryInfo, PlayerFactory playerFactory, int shelfId)
		{
			FactoryPieceInfo piece = new FactoryPieceInfo();
			if (factoryInfo.isShelfUnlocked(playerFactory, shelfId))
			{
				// available
				piece.isAvailable = true;
				piece.productInside = getProductOnShelf(playerFactory, shelfId);
			}
			else
			{
				// locked, but may be upgraded
				piece.isAvailable = false;
				int purchasePrice = 0;
				if (factoryInfo.isShelfCanBePurchased(playerFactory, shelfId, out purchasePrice))
				{
					piece.isForSale = true;
					piece.purchasePrice = purchasePrice;
				}
			}
			return piece;
		}

		public FactoryPieceInfo getShelfContent(int factoryId, int shelfId)
		{
			FactoryInfo factoryInfo = getFactoryInfo(factoryId);
			PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
			if (factoryInfo != null && playerFactory != null)
			{
				return getShelfContent(factoryInfo, playerFactory, shelfId);
			}
			return new FactoryPieceInfo {isAvailable = false};
		}

		/// <summary>
		/// The barn must have room for the whole produced quantity, not just one unit.
		/// </summary>
		public bool hasEnoughStorageInBarnForNewProduct(BarnProduct product)
		{
			int seedsPerBox = product.producedQuantity;
			return BarnManager.Instance.hasEnoughPlace(seedsPerBox);
		}

		/// <summary>
		/// Silently does nothing when the shelf is empty or the barn lacks space. The action
		/// carries the experience and quantity to award.
		/// </summary>
		public void moveToBarnFromShelf(int factoryId, int shelfId)
		{
			FactoryPieceInfo piece = getShelfContent(factoryId, shelfId);
			if (piece.productInside != null)
			{
				BarnProduct barnProduct = piece.productInside;
				if (hasEnoughStorageInBarnForNewProduct(barnProduct))
				{
					BuilderFactoryMoveToBarn action = new BuilderFactoryMoveToBarn
					{
						experience = barnProduct.experience,
						factoryId = factoryId,
						productId = barnProduct.id,
						quantity = barnProduct.producedQuantity,
						shelfId = shelfId
					};

					ApiPendingActions.Instance.addAction(action);

					AnalyticsManager.Instance.logBuilderEvent(
						BuilderAnalyticsEvents.Factory_Collect,
						barnProduct.idName, 0);
				}
			}
		}

		/// <summary>
		/// Builds one piece per shelf the factory can ever have, then fits the list to maxItems. An
		/// unknown factory gives maxItems locked placeholders.
		/// </summary>
		public List<FactoryPieceInfo> getFactoryShelves(int factoryId, int maxItems)
		{
			List<FactoryPieceInfo> list = new List<FactoryPieceInfo>();

			FactoryInfo factoryInfo = getFactoryInfo(factoryId);
			if (factoryInfo != null)
			{
				PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
				int totalShelves = factoryInfo.getTotalShelves();
				for (int i = 0; i < totalShelves; i++)
				{
					FactoryPieceInfo piece = getShelfContent(factoryInfo, playerFactory, i);
					list.Add(piece);
				}
			}
			return prepareFactoryPieces(list, maxItems);
		}

		/// <summary>
		/// Mirrors getFactoryShelves for boxes, with the unlocked and for-sale checks done inline.
		/// </summary>
		public List<FactoryPieceInfo> getFactoryBoxes(int factoryId, int maxItems)
		{
			List<FactoryPieceInfo> list = new List<FactoryPieceInfo>();

			FactoryInfo factoryInfo = getFactoryInfo(factoryId);
			if (factoryInfo != null)
			{
				PlayerFactory playerFactory = activePlayer.getFactory(factoryId);
				int totalBoxes = factoryInfo.getTotalBoxes();
				for (int i = 0; i < totalBoxes; i++)
				{
					FactoryPieceInfo piece = new FactoryPieceInfo();
					if (factoryInfo.isBoxUnlocked(playerFactory, i))
					{
						// available
						piece.isAvailable = true;
						piece.productInside = getProductInBox(playerFactory, i);
					}
					else
					{
						// locked, but may be upgraded
						piece.isAvailable = false;
						int purchasePrice = 0;
						if (factoryInfo.isBoxCanBePurchased(playerFactory, i, out purchasePrice))
						{
							piece.isForSale = true;
							piece.purchasePrice = purchasePrice;
						}
					}
					list.Add(piece);
				}
			}
			return prepareFactoryPieces(list, maxItems);
		}

		/// <summary>
		/// Lists products in the order of productsIds. It shows every one unlocked at the current
		/// farm level plus only the first locked one. For example, with minLevels 1, 3, 5, 7 at
		/// level 4, it returns the first two as available and the third as locked. Entries that are
		/// not of type FactoryProduct are skipped.
		/// </summary>
		public List<BarnProductUnlockState> getAvailableFactoryProducts(int factoryId)
		{
			List<BarnProductUnlockState> list = new List<BarnProductUnlockState>();
			FactoryInfo factoryInfo = getFactoryInfo(factoryId);
			if (factoryInfo != null)
			{
				int currentFarmLevel = FarmLevelManager.Instance.farmLevel;
				bool foundLocked = false;

				// check all Barn products
				foreach (int productId in factoryInfo.productsIds)
				{
					BarnProduct product = rules.getProductInfo(productId);
					if (product != null && product.type == BarnProductType.FactoryProduct)
					{
						// show all available products and
						// the first locked one found
						if (product.minLevel <= currentFarmLevel)
						{
							list.Add(new BarnProductUnlockState
							{
								product = product,
								state = BarnProductUnlockState.State.Available
							});
						}
						else if (!foundLocked)
						{
							foundLocked = true;
							list.Add(new BarnProductUnlockState
							{
								product = product,
								state = BarnProductUnlockState.State.Locked
							});
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Only the icon is filled in for each product that becomes available exactly at this
		/// level.
		/// </summary>
		public List<FarmLevelUnlockedItem> getUnlockedOnLevel(int level)
		{
			List<FarmLevelUnlockedItem> newProducts = new List<FarmLevelUnlockedItem>();
			IEnumerable<BarnProduct> barnProducts = rules.getAllProducts();
			foreach (BarnProduct barnProduct in barnProducts)
			{
				if (barnProduct.minLevel == level && barnProduct.type == BarnProductType.FactoryProduct)
				{
					FarmLevelUnlockedItem item = new FarmLevelUnlockedItem();
					item.icon = BarnProduct.getIcon(barnProduct.id);
					newProducts.Add(item);
				}
			}
			return newProducts;
		}

		// add finished actions to player factories
		// because we can't count products which were produced while app was closed
		private void calculateFinishedProductsOnFactory(FactoryInfo factoryInfo)
		{
			PlayerFactory factory = activePlayer.getFactory(factoryInfo.id);
			if (factory != null)
			{
				bool makeAnotherProductActive;
				do
				{
					makeAnotherProductActive = false;

					FactoryActiveProductState productState = getActiveProductState(factory);
					if (productState.isFinished && productState.product != null)
					{
						int freeShelfId = getFreeShelfId(factoryInfo, factory);
						if (freeShelfId < 0)
						{
							// no free space on factory
							// break before add move to shelf action
							break;
						}
						else
						{
							// handle move to shelf action on client
							BuilderFactoryMoveToShelf shelfActionClient = new BuilderFactoryMoveToShelf
							{
								factoryId = factoryInfo.id,
								productId = productState.product.id,
								shelfId = freeShelfId,
								crystals = 0
							};

							// force calculate date on client because there is no server time access
							long finishedTime = productState.productionEndTime + 5000;
							shelfActionClient.actionTime = finishedTime;

							// !!! Just add actions, save will be invoked by method end
							ApiPendingActions.Instance.addMultipleActions(shelfActionClient);

							// check if there are more products in queue
							if (hasAtLeastOneProductInQueue(factory))
							{
								// start next product in queue
								int nextProduct = factory.boxContent[0];
								BuilderFactoryMakeActive activeActionClient = new BuilderFactoryMakeActive
								{
									factoryId = factoryInfo.id,
									productId = nextProduct
								};

								// force calculate date on client
								// leave some space for the same actions
								activeActionClient.actionTime = finishedTime + 5000;

								ApiPendingActions.Instance.addMultipleActions(activeActionClient);
								makeAnotherProductActive = true;
							}
						}
					}
				} while (makeAnotherProductActive);
			}
		}

		/// <summary>
		/// Runs over every factory in the rules and then saves the batched actions once. The
		/// private per-factory method only batches and relies on this final save.
		/// </summary>
		public void calculateFinishedProducts()
		{
			List<FactoryInfo> factories = rules.getAllFactories();
			foreach (FactoryInfo factoryInfo in factories)
			{
				calculateFinishedProductsOnFactory(factoryInfo);
			}

			// save all actions
			ApiPendingActions.Instance.saveMultipleActions();
		}

		// get minimal required level (for product inside factory)
		public int getRequiredLevel(FactoryInfo factoryInfo)
		{
			// get first product id
			int firstProductId = factoryInfo.productsIds[0];
			BarnProduct product = rules.getProductInfo(firstProductId);
			return product.minLevel;
		}

		/// <summary>
		/// Replaces the cached player data wholesale; earlier PlayerFactory references held by
		/// callers are not refreshed.
		/// </summary>
		private void onPlayerUpdated(Player player)
		{
			activePlayer = player.builder;
			signalOnFactoryUpdated.Invoke();
		}
	}
}
