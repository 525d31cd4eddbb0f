/*
 * Records buying a factory extension for crystals. The factory id, the extension type (stored as
 * its integer value) and the crystal price go to JSON under the key constants below. Replaying the
 * action raises the matching upgrade counter and subtracts the crystals.
 */
using Sources.Backend.PendingActions;
using Sources.Builder.Entities;
using Sources.Builder.Factory;
using Sources.Economics.Crystals.PendingActions;

namespace Sources.Builder.Factory.PendingActions
{
	public class BuilderFactoryBuyExtension : PendingAction
	{
		public int factoryId;
		public FactoryExtensionType extensionType;
		public int crystals;



		/// <summary>
		/// Key names shared by getActionParams and readActionParams so that writing and reading
		/// stay in step.
		/// </summary>
		private const string JSON_FACTORY = "factory";
		private const string JSON_EXTENSION_TYPE = "extensionType";
		private const string JSON_PRICE = "crystals";



		public BuilderFactoryBuyExtension() : base(PendingActionType.BuilderFactoryBuyExtension)
		{
		}



		protected override JSONObject getActionParams()
		{
			JSONObject obj = new JSONObject();

			obj.set(JSON_FACTORY, factoryId);
			obj.set(JSON_EXTENSION_TYPE, (int)extensionType);
			obj.set(JSON_PRICE, crystals);

			return obj;
		}



		protected override void readActionParams(JSONObject obj)
		{
			factoryId = obj.getInt(JSON_FACTORY);
			// The integer is cast back unchecked; a value that matches neither ExtendBoxes nor
			// ExtendShelves leaves both upgrade counters unchanged, though the crystals are still
			// subtracted.
			extensionType = (FactoryExtensionType)obj.getInt(JSON_EXTENSION_TYPE);
			crystals = obj.getInt(JSON_PRICE);
		}



		public override void updatePlayer(Player player)
		{
			PlayerFactory playerFactory = player.builder.getFactory(factoryId);
			if (playerFactory != null)
			{
				FactoryPendingActionUtils.addFactoryExtension(playerFactory, extensionType);
				CrystalsPendingActionsUtils.subtractCrystals(player, crystals);
			}
		}



		public override bool shouldBeRepeated()
		{
			return true;
		}
	}
}
