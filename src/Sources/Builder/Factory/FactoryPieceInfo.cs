/*
 * Holds one factory piece's availability, sale flag, price and contained product.
 */
using Sources.Builder.Entities;

namespace Sources.Builder.Factory
{
	public class FactoryPieceInfo
	{
		public bool isAvailable;
		public bool isForSale;
		public int purchasePrice;
		public BarnProduct productInside;
	}
}
