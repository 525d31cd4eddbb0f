/*
 * Records a barn sale as a pending action. Its product id, quantity and crystal payout round-trip
 * through JSON, and updatePlayer applies them to a player.
 */
using Sources.Economics.Crystals.PendingActions;

namespace Sources.Builder.Barn.PendingActions
{
	public class BuilderBarnSellProduct : Sources.Backend.PendingActions.PendingAction
	{
		public int productId;
		public int quantity;
		public int crystals;

		public BuilderBarnSellProduct() : base(Sources.Backend.PendingActions.PendingActionType.BuilderBarnSellProduct)
		{
		}

		protected override JSONObject getActionParams()
		{
			JSONObject json = new JSONObject();
			// These keys must match the ones read back in readActionParams.
			json.set("product", productId);
			json.set("quantity", quantity);
			json.set("crystals", crystals);
			return json;
		}

		protected override void readActionParams(JSONObject obj)
		{
			productId = obj.getInt("product");
			quantity = obj.getInt("quantity");
			crystals = obj.getInt("crystals");
		}

		/// <summary>
		/// Applies the sale by crediting the crystals and then taking the sold quantity out of the
		/// barn.
		/// </summary>
		public override void updatePlayer(Player player)
		{
			CrystalsPendingActionsUtils.addCrystals(player, crystals);
			BarnPendingActionsUtils.subtractProduct(player, productId, quantity);
		}

		public override bool shouldBeRepeated()
		{
			return false;
		}
	}
}
