/*
 * Serializes factory, product, quantity, experience and shelf to JSON and replays the move on a
 * player. The shelf is emptied, the barn gains the quantity and the experience is awarded only
 * when the shelf's current product id equals the recorded one. An out-of-range or already-cleared
 * shelf therefore makes the replay do nothing.
 */
using Sources.Backend.PendingActions;
using Sources.Builder.Barn.PendingActions;
using Sources.Builder.Entities;
using Sources.Builder.Factory.PendingActions;
using Sources.Economics.Experience.PendingActions;

namespace Sources.Builder.Factory.PendingActions
{
    /// <summary>
    /// Pending action for moving a product from a shelf in a factory to the player barn.
    /// </summary>
    public class BuilderFactoryMoveToBarn : PendingAction
    {
        
        public int factoryId;
        public int productId;
        public int quantity;
        public int experience;
        public int shelfId;
        
        
        
        public BuilderFactoryMoveToBarn() : base(PendingActionType.BuilderFactoryMoveToBarn)
        {
        }
        
				
		
        protected override JSONObject getActionParams()
        {
            JSONObject obj = new JSONObject();

            obj.set("factory", factoryId);
            obj.set("product", productId);
            obj.set("quantity", quantity);
            obj.set("experience", experience);
            obj.set("shelf", shelfId);

            return obj;
        }
        
		
        protected override void readActionParams(JSONObject obj)
        {
            factoryId = obj.getInt("factory");
            productId = obj.getInt("product");
            quantity = obj.getInt("quantity");
            experience = obj.getInt("experience");
            shelfId = obj.getInt("shelf");
        }
        
        
        public override void updatePlayer(Player player)
        {
            PlayerFactory playerFactory = player.builder.getFactory(factoryId);
            if (playerFactory != null)
            {
                // An out-of-range shelf index yields 0, the same value as an empty shelf.
                int productIdOnShelf = FactoryPendingActionUtils.getProductIdOnShelf(playerFactory, shelfId);
                // For example, if shelf 2 holds product 7 and productId is 7, shelf 2 becomes 0
                // and quantity units of product 7 reach the barn. A repeated replay then reads 0,
                // fails this check and adds nothing twice.
                if (productIdOnShelf == productId)
                {
                    // 0 marks the shelf as empty, and it is cleared before the barn and experience
                    // change.
                    FactoryPendingActionUtils.setProductOnShelf(playerFactory, shelfId, 0);
                    BarnPendingActionsUtils.addProduct(player, productId, quantity);
                    ExperiencePendingActionUtils.addExperience(player, experience);
                }
            }
        }
        
        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
    
}
