/*
 * Records collecting an animal's product from an animal house. The params hold the house, animal,
 * crystals, experience and product values under short keys. Applying the action resets the
 * animal's time to 0, adds one unit of the product to the barn and grants the experience. When
 * crystals is above 0, it also subtracts that many crystals.
 */
using Sources.Backend.PendingActions;
using Sources.Builder.Barn.PendingActions;
using Sources.Builder.Entities;
using Sources.Economics.Crystals.PendingActions;
using Sources.Economics.Experience.PendingActions;

namespace Sources.Builder.AnimalHouse.PendingActions
{
    public class BuilderAnimalHouseCollect : PendingAction
    {
        public int animalHouseId;
        public int animalId;
        public int crystals;
        public int experience;
        public int productId;

        public BuilderAnimalHouseCollect() : base(PendingActionType.BuilderAnimalHouseCollect)
        {
        }

        protected override JSONObject getActionParams()
        {
            var json = new JSONObject();
            json.set("animalHouse", animalHouseId);
            json.set("animal", animalId);
            json.set("crystals", crystals);
            json.set("experience", experience);
            json.set("product", productId);
            return json;
        }

        protected override void readActionParams(JSONObject obj)
        {
            animalHouseId = obj.getInt("animalHouse");
            animalId = obj.getInt("animal");
            crystals = obj.getInt("crystals");
            experience = obj.getInt("experience");
            productId = obj.getInt("product");
        }

        public override void updatePlayer(Player player)
        {
            PlayerAnimalHouse house = player.builder.getAnimalHouse(animalHouseId);
            // A time of 0 means no production was started (StartProducing only runs on 0). After
            // the first application the time is 0, so applying the action again, as when queued
            // actions are replayed onto a server player, changes nothing.
            if (house != null && house.getAnimalTime(animalId) != 0)
            {
                house.setAnimalTime(animalId, 0);
                BarnPendingActionsUtils.addProduct(player, productId, 1);
                ExperiencePendingActionUtils.addExperience(player, experience);
                // Zero or negative crystals charge nothing.
                if (crystals > 0)
                    CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
            }
        }
    }
}
