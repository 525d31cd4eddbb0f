/*
 * A queued action that plants a product on a field. It is stored as field, product and crystals,
 * and replaying it sets the field's product and start time.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Crystals.PendingActions;

namespace Sources.Builder.Fields.PendingActions {
	public class BuilderFieldStartGrowing : PendingAction {
		public int fieldId;
		public int productId;
		public int crystals;

		public BuilderFieldStartGrowing() : base(PendingActionType.BuilderFieldStartGrowing) {
		}

		protected override JSONObject getActionParams() {
			var obj = new JSONObject();
			obj.set("field", fieldId);
			obj.set("product", productId);
			obj.set("crystals", crystals);
			return obj;
		}

		protected override void readActionParams(JSONObject obj) {
			fieldId = obj.getInt("field");
			productId = obj.getInt("product");
			crystals = obj.getInt("crystals");
		}

		public override void updatePlayer(Player player) {
			var field = player.builder.getField(fieldId);
			if (field != null) {
				field.product = productId;
				// The action's own time becomes the growing start, and crystals are charged only
				// when the field exists.
				field.time = actionTime;

				CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
			}
		}

		public override bool shouldBeRepeated() {
			return true;
		}
	}
}
