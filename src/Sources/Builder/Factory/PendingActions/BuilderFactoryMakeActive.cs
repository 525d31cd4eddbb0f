/*
 * Records starting production of a product in a factory. On replay the product becomes active only
 * when it is at the front of the factory's box; it is removed from there and the action time is
 * stamped as its start.
 */
using Sources.Backend.PendingActions;
using Sources.Builder.Entities;
using Sources.Builder.Factory;

namespace Sources.Builder.Factory.PendingActions
{
	public class BuilderFactoryMakeActive : PendingAction
	{
		
		public int factoryId;
		public int productId;
		
		
		
		public BuilderFactoryMakeActive() : base(PendingActionType.BuilderFactoryMakeActive)
		{
		}
		
		
		
		protected override JSONObject getActionParams()
		{
			JSONObject obj = new JSONObject();
			
			obj.set("factory", factoryId);
			obj.set("product", productId);
			
			return obj;
		}
		
		
		protected override void readActionParams(JSONObject obj)
		{
			factoryId = obj.getInt("factory");
			productId = obj.getInt("product");
		}
		
		
		public override void updatePlayer(Player player)
		{
			PlayerFactory playerFactory = player.builder.getFactory(factoryId);
			// Short-circuit order matters: the box is touched only when the factory exists, and
			// activation happens only if the removal succeeded.
			if (playerFactory != null
				&& FactoryPendingActionUtils.removeProductFromBox(playerFactory, productId))
			{
				FactoryPendingActionUtils.setActiveProduct(playerFactory, productId, actionTime);
			}
		}
		
		public override bool shouldBeRepeated()
		{
			return true;
		}
	}
}
