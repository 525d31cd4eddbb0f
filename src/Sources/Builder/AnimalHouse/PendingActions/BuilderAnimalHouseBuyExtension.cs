/*
 * Records buying one more animal slot in an animal house for crystals. The params carry the house
 * id under "animalHouse" and the price under "crystals". Applying the action adds one to
 * animalUpgrades and subtracts the crystals. If the player has no house with that id, it neither
 * upgrades nor charges.
 */
using Sources.Backend.PendingActions;
using Sources.Builder.Entities;
using Sources.Economics.Crystals.PendingActions;

namespace Sources.Builder.AnimalHouse.PendingActions
{
    public class BuilderAnimalHouseBuyExtension : PendingAction
    {
        public int animalHouseId;
        public int crystals;

        public BuilderAnimalHouseBuyExtension() : base(PendingActionType.BuilderAnimalHouseBuyExtension)
        {
        }

        protected override JSONObject getActionParams()
        {
            var json = new JSONObject();
            json.set("animalHouse", animalHouseId);
            json.set("crystals", crystals);
            return json;
        }

        protected override void readActionParams(JSONObject obj)
        {
            animalHouseId = obj.getInt("animalHouse");
            crystals = obj.getInt("crystals");
        }

        public override void updatePlayer(Player player)
        {
            PlayerAnimalHouse house = player.builder.getAnimalHouse(animalHouseId);
            if (house != null)
            {
                // There is no check of the current count, so each application adds one upgrade and
                // charges again.
                house.animalUpgrades++;
                CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
            }
        }
    }
}
