// The animal houses' pending actions: feed an animal (one ingredient taken, production starts at
// the action's time), collect its product (into the barn, with experience, crystals when sped
// up) and buy one more animal slot.
using Sources.Backend.PendingActions;
using Sources.Builder.Barn.PendingActions;
using Sources.Builder.Entities;
using Sources.Economics.Crystals.PendingActions;
using Sources.Economics.Experience.PendingActions;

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
                house.setAnimalTime(animalId, actionTime);
                BarnPendingActionsUtils.subtractProduct(player, ingredientId, 1);
            }
        }
    }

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
            if (house != null && house.getAnimalTime(animalId) != 0)
            {
                house.setAnimalTime(animalId, 0);
                BarnPendingActionsUtils.addProduct(player, productId, 1);
                ExperiencePendingActionUtils.addExperience(player, experience);
                if (crystals > 0)
                    CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
            }
        }
    }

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
                house.animalUpgrades++;
                CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
            }
        }
    }
}
