/*
 * Fills one product row of an order: the icon, the barn quantity over the needed quantity, and a
 * Ready or NotReady state with its own label color.
 */
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.DeveloperTools.StateLayout;
using UnityEngine;

namespace Sources.PopUps.OrdersPopUp
{
	public class OrdersOneProduct : MonoBehaviour
	{
		public class Params
		{
			public int productId;
			public int needQuantity;
		}

		[StateLayoutEnum]
		public enum OrderProductState
		{
			Ready,
			NotReady
		}

		public StateLayout stateLayout;
		public UI2DSprite productSprite;
		public UILabel quantityLabel;

		private Params myParms;

		public void createRow(Params newParams)
		{
			myParms = newParams;

			productSprite.sprite2D = BarnProduct.getIcon(myParms.productId);
			int quantity = BarnManager.Instance.getProductQuantity(myParms.productId);
			quantityLabel.text = quantity.ToString() + "/" + myParms.needQuantity.ToString();
			// Having exactly the needed amount counts as ready. Holding 3 of 3 shows "3/3" as
			// Ready, while 2 shows "2/3" as NotReady.
			if (quantity >= myParms.needQuantity)
			{
				stateLayout.setState(OrderProductState.Ready);
				quantityLabel.color = new Color32(0x9C,0x3C,0x00, 0xFF);
			}
			else
			{
				stateLayout.setState(OrderProductState.NotReady);
				quantityLabel.color = new Color32(0xDA,0x15,0x00, 0xFF);
			}
		}
	}
}
