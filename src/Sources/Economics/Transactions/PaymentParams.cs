/*
 * Records which category, and optionally which id, a payment came from; refererId defaults to
 * empty.
 */
using Sources.Economics.Transactions;

namespace Sources.Economics.Transactions
{
	public class PaymentParams
	{
		public readonly RefererCategory referer;
		public readonly string refererId;

		public PaymentParams(RefererCategory referer, string refererId = "")
		{
			this.referer = referer;
			this.refererId = refererId;
		}
	}
}
