/*
 * One cell of the barn grid: showProduct remembers the product and shows its count and icon, and a
 * tap on the click zone passes that product to onClickAction.
 */
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using UnityEngine;
using UnityEngine.Assertions;

public class BarnProductItem : MonoBehaviour {
	public delegate void ClickDelegate(BarnProduct product);

	[SerializeField] private UI2DSprite iconPlace;
	[SerializeField] private CandyLabel quantity;
	[SerializeField] private GGButton clickZone;

	private BarnProduct activeProduct = null;

	public ClickDelegate onClickAction;

	void Start() {
		clickZone.signalOnClick.AddListener(onClick);
	}

	void onClick() {
		// Taps before showProduct has run, or with no handler assigned, are ignored.
		if (activeProduct != null && onClickAction != null) {
			onClickAction.Invoke(activeProduct);
		}
	}

	public void showProduct(BarnProductQuantity productQuantity) {
		activeProduct = productQuantity.product;
		quantity.text = productQuantity.quantity.ToString();
		iconPlace.sprite2D = BarnProduct.getIcon(productQuantity.product.id);
	}
}
