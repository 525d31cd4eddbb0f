/*
 * Records putting a product into a factory's box. Factory, product and ingredient list are written
 * to JSON and read back, and replaying the action on a player appends the product to the box and
 * subtracts the ingredients from the barn. Nothing is applied when the factory id is unknown.
 */
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Builder.Barn.PendingActions;
using Sources.Builder.Entities;
using Sources.Builder.Factory.PendingActions;

namespace Sources.Builder.Factory.PendingActions
{
	public class BuilderFactoryAddToBox : PendingAction
	{
		
		public int factoryId;
		public int productId;
		public List<ProductQuantity> ingredients;
		
		
		
		public BuilderFactoryAddToBox() : base(PendingActionType.BuilderFactoryAddToBox)
		{
		}
		
		
		
		protected override JSONObject getActionParams()
		{
			JSONObject obj = new JSONObject();
			
			obj.set("factory", factoryId);
			obj.set("product", productId);
			// The keys must match those read in readActionParams, or a round trip loses data.
			obj.set("ingredients", JSONArray.toArray(ingredients));
			
			return obj;
		}
		
		
		protected override void readActionParams(JSONObject obj)
		{
			factoryId = obj.getInt("factory");
			productId = obj.getInt("product");
			ingredients = JSONArray.read<ProductQuantity>(obj.getArray("ingredients"));
		}
		
		
		public override void updatePlayer(Player player)
		{
			PlayerFactory playerFactory = player.builder.getFactory(factoryId);
			if(playerFactory != null)
			{
				// The product goes to the end of the box, while BuilderFactoryMakeActive only
				// takes from the front.
				FactoryPendingActionUtils.addProductToBox(playerFactory, productId);
				BarnPendingActionsUtils.subtractIngredients(player, ingredients);
			}
		}
		
		public override bool shouldBeRepeated()
		{
			return true;
		}
	}
}
