/*
 * Records raising the barn to the target level stored under "level" by spending the tools listed
 * under "tools". The tools are read back with JSONArray.read into ProductQuantity items.
 */
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Builder.Entities;

namespace Sources.Builder.Barn.PendingActions
{
    public class BuilderBarnIncreaseCapacity : PendingAction
    {
        public int barnLevel;
        public List<ProductQuantity> tools = new List<ProductQuantity>();

        public BuilderBarnIncreaseCapacity() : base(PendingActionType.BuilderBarnIncreaseCapacity)
        {
        }

        protected override JSONObject getActionParams()
        {
            var json = new JSONObject();
            json.set("level", barnLevel);
            json.set("tools", tools);
            return json;
        }

        protected override void readActionParams(JSONObject obj)
        {
            barnLevel = obj.getInt("level");
            tools = JSONArray.read<ProductQuantity>(obj.getArray("tools"));
        }

        // Applied once: only the step to the next level takes the tools.
        public override void updatePlayer(Player player)
        {
            PlayerBarn barn = player.builder.barn;
            // Example: with the barn at level 2 and barnLevel 3, the tools are subtracted and the
            // level becomes 3. Applied again, 3 + 1 is not 3, so nothing happens. A target two or
            // more levels ahead is also skipped.
            if (barn.level + 1 == barnLevel)
            {
                BarnPendingActionsUtils.subtractIngredients(player, tools);
                barn.level = barnLevel;
            }
        }
    }
}
