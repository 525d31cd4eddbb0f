/*
 * Records moving a factory's active product onto a shelf, with an optional crystal cost. Replaying
 * the action clears the active product, writes the product id onto the shelf and subtracts
 * crystals when the cost is positive.
 */
using Sources.Backend.PendingActions;
using Sources.Builder.Entities;
using Sources.Builder.Factory.PendingActions;
using Sources.Economics.Crystals.PendingActions;

namespace Sources.Builder.Factory.PendingActions
{
	/// <summary>
	/// Pending action for moving a product from a factory to a shelf.
	/// </summary>
	public class BuilderFactoryMoveToShelf : PendingAction
	{
        
		public int factoryId;
		public int productId;
		public int shelfId;
		public int crystals;
        
        
        public BuilderFactoryMoveToShelf() : base(PendingActionType.BuilderFactoryMoveToShelf)
        {
        }
        
				
		
		protected override JSONObject getActionParams()
		{
			JSONObject obj = new JSONObject();
			
			obj.set("factory", factoryId);
			obj.set("product", productId);
			obj.set("shelf", shelfId);
			obj.set("crystals", crystals);

			return obj;
		}
        
		
		protected override void readActionParams(JSONObject obj)
		{
			factoryId = obj.getInt("factory");
			productId = obj.getInt("product");
			shelfId = obj.getInt("shelf");
			crystals = obj.getInt("crystals");
		}
        
        
		public override void updatePlayer(Player player)
		{
			PlayerFactory playerFactory = player.builder.getFactory(factoryId);
			if (playerFactory != null)
			{
				// Only activeProductId is reset to 0; activeProductTime keeps its old value.
				FactoryPendingActionUtils.removeActiveProduct(playerFactory);
				// An index past the end grows the shelf list with empty 0 slots. A negative index
				// writes nothing, yet the active product has already been cleared.
				FactoryPendingActionUtils.setProductOnShelf(playerFactory, shelfId, productId);
				if (crystals > 0)
				{
					CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
				}
			}
		}
        
		public override bool shouldBeRepeated()
		{
			return true;
		}
	}
	
}
