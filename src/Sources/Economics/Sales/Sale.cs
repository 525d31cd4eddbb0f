/*
 * Pairs a sale's descriptor with its end time in milliseconds.
 */
using Sources.Economics.Sales.Info;
using UnityEngine;
namespace Sources.Economics.Sales
{
	public class Sale
	{
		public ISaleInfo info;
		public long endTime;
	}
}
