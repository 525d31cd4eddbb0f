/*
 * A queued action for collecting a field's product. It stores the field, product, experience and
 * an optional crystal cost as JSON and replays them onto a Player.
 */
using Sources.Backend.PendingActions;
using Sources.Builder.Barn.PendingActions;
using Sources.Economics.Crystals.PendingActions;
using Sources.Economics.Experience.PendingActions;

namespace Sources.Builder.Fields.PendingActions {
	public class BuilderFieldCollect : PendingAction {
		public int fieldId;
		public int productId;
		public int experience;
		public int crystals;

		public BuilderFieldCollect() : base(PendingActionType.BuilderFieldCollect) {
		}

		protected override JSONObject getActionParams() {
			var obj = new JSONObject();
			obj.set("field", fieldId);
			obj.set("product", productId);
			obj.set("experience", experience);
			// The crystals key is written only for a positive cost, so free collections omit it.
			if (crystals > 0) {
				obj.set("crystals", crystals);
			}
			return obj;
		}

		protected override void readActionParams(JSONObject obj) {
			fieldId = obj.getInt("field");
			productId = obj.getInt("product");
			experience = obj.getInt("experience");
			crystals = obj.getInt("crystals");
		}

		/// <summary>
		/// Empties the field if it exists, then adds one unit of the product to the barn and grants
		/// the experience, and these two happen even when no field has this id.
		/// </summary>
		public override void updatePlayer(Player player) {
			var field = player.builder.getField(fieldId);
			if (field != null) {
				field.product = 0;
			}

			BarnPendingActionsUtils.addProduct(player, productId, 1);
			ExperiencePendingActionUtils.addExperience(player, experience);

			if (crystals > 0) {
				CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
			}
		}

		public override bool shouldBeRepeated() {
			return true;
		}
	}
}
