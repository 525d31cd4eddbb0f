/*
 * Describes the popup shown after a purchase: the quantity, whether to confirm, which icon, and
 * the success and failure labels. By default it confirms, shows the coins icon and has empty
 * labels.
 */
namespace Sources.Economics.Transactions
{
	public class PaymentConfirmationInfo
	{
		public int quantity;
		public ConfirmationType confirmationType = ConfirmationType.Confirm;
		public Icon icon = Icon.Coins;
		public string successLabel = string.Empty;
		public string failLabel = string.Empty;

		public enum ConfirmationType
		{
			NoConfirm,
			Confirm
		}

		public enum Icon
		{
			Booster_Bomb,
			Booster_Stripes,
			Booster_Shuffle,
			Booster_Swipe,
			Booster_Start_Moves5,
			Booster_Start_BombStripe,
			Booster_Start_Super,
			Coins,
			Crystals
		}
	}
}
