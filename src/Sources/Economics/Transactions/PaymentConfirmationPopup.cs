/*
 * Defines typed UnityEvent signals for coin and booster purchases, and a coin or crystal purchase
 * that builds its own confirmation popup data.
 */
using UnityEngine;
using Sources.Economics.Boosters;

namespace Sources.Economics.Transactions
{
	public class SignalCoinsPuchase : UnityEngine.Events.UnityEvent<CoinsPurchase>
	{
	}

	public class SignalBoosterPuchase : UnityEngine.Events.UnityEvent<InnerProduct>
	{
	}

	public class CoinsPurchase
	{
		public enum Offer
		{
			None,
			BestOffer,
			MostPopular
		}

		public enum Type
		{
			/// <summary>
			/// Numbering starts at 1, so Crystals is 2 and CoinsPack is 3.
			/// </summary>
			Coins = 1,
			Crystals,
			CoinsPack
		}

		public readonly CoinsPurchase.Type type;
		public InAppProduct product;
		public CoinsPurchase.Offer offer;
		/// <summary>
		/// 1000 is the default when no quantity is set.
		/// </summary>
		public int quantity = 1000;
		public System.Collections.Generic.Dictionary<Booster, int> boosters = new System.Collections.Generic.Dictionary<Booster, int>();
		public int ulives;
		public string name;
		public string iconId;

		public CoinsPurchase(CoinsPurchase.Type type)
		{
			this.type = type;
		}

		public PaymentConfirmationInfo confirmationInfo
		{
			get
			{
				// A new object is built on every get, so changes to it do not carry over.
				PaymentConfirmationInfo info = new PaymentConfirmationInfo();
				info.quantity = this.quantity;
				info.failLabel = "+0";

				// Coins and CoinsPack share the coin icon; {added_count} is a placeholder for the
				// number added.
				if (this.type == CoinsPurchase.Type.Coins || this.type == CoinsPurchase.Type.CoinsPack)
				{
					info.icon = PaymentConfirmationInfo.Icon.Coins;
					info.successLabel = "+{added_count} coins";
				}
				else if (this.type == CoinsPurchase.Type.Crystals)
				{
					info.icon = PaymentConfirmationInfo.Icon.Crystals;
					info.successLabel = "+{added_count} crystals";
				}

				return info;
			}
		}
	}
}
