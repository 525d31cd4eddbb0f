/*
 * Pairs a referer category with a referer id string that defaults to empty; both are fixed at
 * construction.
 */
namespace Sources.Economics.Transactions
{
	public class PurchaseReferer
	{
		public readonly RefererCategory referer;
		public readonly string refererId;

		public PurchaseReferer(RefererCategory referer, string refererId = "")
		{
			this.referer = referer;
			this.refererId = refererId;
		}
	}
}
