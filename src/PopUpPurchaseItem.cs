/*
 * Fills one purchase-reward cell from a SaleItemsView.Item, choosing icon and quantity text by the
 * item's state and by isNewDesign, then switches the layout to that state.
 */
using Sources.DeveloperTools.StateLayout;
using UnityEngine;
using Sources.Economics.Boosters;

public class PopUpPurchaseItem : MonoBehaviour 
{
	[StateLayoutEnum]
	public enum PurchaseModeState 
	{
		Booster = 1,
		Coins = 2,
		Lives = 3
	}
    
	/// <summary>
	/// Selects which label set init writes to: the per-state labels, or the single quantity label.
	/// </summary>
	public bool isNewDesign;
	public StateLayout purchaseModeStateLayout;

	[SerializeField]
	private UI2DSprite iconSprite;
	[SerializeField]
	private CandyLabel quantity;
	[SerializeField]
	private CandyLabel boostersQuantity;
	[SerializeField]
	private CandyLabel livesQuantity;
	
	public void init(SaleItemsView.Item item)
	{
		// Placeholder sprite, replaced in every branch that sets an icon.
		Sprite sp = new Sprite();
		if (isNewDesign)
		{
			if (item.state == PurchaseModeState.Booster)
			{
				sp = BoosterManager.Instance.getSpriteByBooster(item.boosterId);
				setIconSprite(sp);
				if (boostersQuantity != null)
				{
					boostersQuantity.text = item.quantity.ToString();
				}
				
			} else if (item.state == PurchaseModeState.Lives)
			{ 
				// Lives carry a time, so the quantity goes through TimeFormatMS instead of showing
				// a count.
				if (livesQuantity != null)
				{
					livesQuantity.text = TimeFormatMS.formatTimeSingleComponent(item.quantity);
				}
			}
		}
		else 
		{
			
			if (item.state == PurchaseModeState.Booster)
			{	
				sp = BoosterManager.Instance.getSpriteByBooster(item.boosterId);

				if (quantity != null)
				{
					// Counts show with an x prefix, for example 3 becomes "x3".
					quantity.text = "x" + item.quantity;
				}
			}
			else if (item.state == PurchaseModeState.Coins)
			{
				sp = GlobalIconStorage.Instance.coinsStorage.getIcon(item.iconName);
				
				if (quantity != null)
				{
					quantity.text = "x" + item.quantity;
				}
			}
			else
			{
				// Anything other than Booster or Coins is treated as Lives here.
				sp = GlobalIconStorage.Instance.livesStorage.getIcon(item.iconName);
				
				if (quantity != null)
				{
					quantity.text = TimeFormatMS.formatTimeSingleComponent(item.quantity);
				}
			}
			setIconSprite(sp);
		}
		
		// Runs in both designs, including new-design Coins, which sets no icon or text.
		purchaseModeStateLayout.setState(item.state);
    }

	/// <summary>
	/// A null sprite or unassigned icon leaves the current icon in place.
	/// </summary>
	private void setIconSprite(Sprite spr )
	{
		if (iconSprite != null && spr != null)
		{
			iconSprite.sprite2D = spr;
		}
	}
}
