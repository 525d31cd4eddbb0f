/*
 * Records feeding one ingredient to an animal to start its production. The params hold the house,
 * animal and ingredient ids. Applying the action only works when the animal's time is 0: it stores
 * a start time and takes one unit of the ingredient from the barn.
 */
using Sources.Backend.PendingActions;
using Sources.Builder.Barn.PendingActions;
using Sources.Builder.Entities;

namespace Sources.Builder.AnimalHouse.PendingActions
{
    public class BuilderAnimalHouseStartProducing : PendingAction
    {
        public int animalHouseId;
        public int animalId;
        public int ingredientId;

        public BuilderAnimalHouseStartProducing() : base(PendingActionType.BuilderAnimalHouseStartProducing)
        {
        }

        protected override JSONObject getActionParams()
        {
            var json = new JSONObject();
            json.set("animalHouse", animalHouseId);
            json.set("animal", animalId);
            json.set("ingredient", ingredientId);
            return json;
        }

        protected override void readActionParams(JSONObject obj)
        {
            animalHouseId = obj.getInt("animalHouse");
            animalId = obj.getInt("animal");
            ingredientId = obj.getInt("ingredient");
        }

        public override void updatePlayer(Player player)
        {
            PlayerAnimalHouse house = player.builder.getAnimalHouse(animalHouseId);
            if (house != null && house.getAnimalTime(animalId) == 0)
            {
                // The stored time is actionTime, which is set at construction and restored from
                // "time". Replaying the action gives the same start time, and the time check
                // before it keeps the ingredient from being taken twice.
                house.setAnimalTime(animalId, actionTime);
                BarnPendingActionsUtils.subtractProduct(player, ingredientId, 1);
            }
        }
    }
}
