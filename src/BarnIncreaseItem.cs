/*
 * Shows one required product of a barn upgrade: its icon, how many the barn holds against how many
 * are needed, and a crystal price for the shortfall when there is one. createIncreaseBarnItem
 * stores the params and fills the row, so it must run before the buy button can be clicked. A
 * click asks BarnManager again for the missing purchase and passes it on through signalOnBuyClick.
 */
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.DeveloperTools.StateLayout;
using UnityEngine;

public class BarnIncreaseItem : MonoBehaviour {
	public StateLayout stateLayout = null;

	public UI2DSprite mainIcon = null;

	public CandyLabel quantity = null;

	public CandyLabel crystalPrice = null;

	public CandyButton buyButton = null;

	[StateLayoutEnum]
	public enum IncreaseItemType {
		NotEnought,
		Enought,
	}

	[Header("Config")]
	[System.NonSerialized]
	public Signal<BarnProductPurchase> signalOnBuyClick = new Signal<BarnProductPurchase>();
	
	private Params args;

	private void Start() {
		buyButton.signalOnClick.AddListener(onBuyClick);
	}

	private void updateState() {
		var launchParams = BarnManager.Instance.getMissingPurchaseInfo(args.productQuantity.productId,args.productQuantity.quantity);
		// A non-null purchase means the barn holds fewer than needed and its price is shown; null
		// means the requirement is met.
		if(launchParams!=null) {
			stateLayout.setState(IncreaseItemType.NotEnought);
			crystalPrice.text = NumbersFormat.formatLongNumber(launchParams.price);
		} else {
			stateLayout.setState(IncreaseItemType.Enought);
		}

		int neededProductQuantty = args.productQuantity.quantity;
		int currentProductQuantity = BarnManager.Instance.getProductQuantity(args.productQuantity.productId);
		// Shown as held over needed, e.g. 3 held against 5 needed gives 3/5.
		quantity.text = currentProductQuantity + "/" + neededProductQuantty;

		mainIcon.sprite2D = BarnProduct.getIcon(args.productQuantity.productId);
	}

	public class Params {
		public ProductQuantity productQuantity;
	}

	public void createIncreaseBarnItem(Params newParams) {
		args = newParams;
		updateState();
	}

	private void onBuyClick() {
		// The purchase is fetched again at click time instead of reusing the one from updateState,
		// so it matches the current stock; it can be null when nothing is missing.
		BarnProductPurchase purchase = BarnManager.Instance.getMissingPurchaseInfo(args.productQuantity.productId,args.productQuantity.quantity);

		signalOnBuyClick.Invoke(purchase);
	}
}
