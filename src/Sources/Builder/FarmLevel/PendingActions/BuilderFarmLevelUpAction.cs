/*
 * A queued player action recording a farm level-up and its crystal reward, stored in JSON under
 * the keys level and crystals and replayed onto a Player.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Crystals.PendingActions;

namespace Sources.Builder.FarmLevel.PendingActions {
	public class BuilderFarmLevelUpAction : PendingAction {
		public int level;
		public int crystals;

		public BuilderFarmLevelUpAction() : base(PendingActionType.BuilderFarmLevelUp) {
		}

		protected override JSONObject getActionParams() {
			JSONObject obj = new JSONObject();
			obj.set("level", level);
			obj.set("crystals", crystals);
			return obj;
		}

		protected override void readActionParams(JSONObject obj) {
			level = obj.getInt("level");
			crystals = obj.getInt("crystals");
		}

		public override void updatePlayer(Player player) {
			// Crystals are added only when the level actually rises, so replaying a level 4 action
			// on a level-4 player changes nothing.
			if (player.builder.farmLevel < level) {
				player.builder.farmLevel = level;
				CrystalsPendingActionsUtils.addCrystals(player, crystals);
			}
		}

		public override bool shouldBeRepeated() {
			return true;
		}
	}
}
