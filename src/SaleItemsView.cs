/*
 * Shows the gift contents of a priced purchase as up to four reward cells. init stores the
 * purchase id and icon names, initDesign looks the purchase up in PricelistManager, getItemsList
 * turns its gift into Items, and the first cells are filled while the count layout is set to the
 * number shown.
 */
using System;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Boosters;
using UnityEngine;
using System.Collections.Generic;
using Sources.Economics.Transactions;

public class SaleItemsView : MonoBehaviour 
{
	/// <summary>
	/// One reward line; only the fields its state needs are set.
	/// </summary>
	public class Item 
	{
		public PopUpPurchaseItem.PurchaseModeState state;
		
		public long 		quantity;
		public Booster 		boosterId;
		public string 		iconName;
	}

	[StateLayoutEnum]
	public enum PurchaseCountState 
	{
		/// <summary>
		/// Values equal the cell count, so the count is cast directly to a state.
		/// </summary>
		One = 1,
		Two = 2,
		Three = 3,		
		Four = 4
	}
    
	public bool ignoreCoins;
	public StateLayout               purchaseCountStateLayout;
	public List<PopUpPurchaseItem>   purchaseItems;

	private string purchaseId;
	
	/// <summary>
	/// Icon names for coins and unlimited-lives items, filled into Items by getItemsList.
	/// </summary>
	private String coinsIcon;
	private String ulivesIcon;
	
	public void init(string somePurchaseId, string someCoinsIcon, string someULivesIcon)
	{
		purchaseId = somePurchaseId;
		coinsIcon  = someCoinsIcon;
		ulivesIcon = someULivesIcon;

		initDesign();
	}

	/// <summary>
	/// Leaves the icon names from any earlier three-argument call, or null if none was made.
	/// </summary>
	public void init(string somePurchaseId)
	{
		purchaseId = somePurchaseId;
		
		initDesign();
	}
	
	private void initDesign()
	{
		Purchase purchase = PricelistManager.Instance.pricelist.getPaymentPurchaseById(purchaseId);
		List<Item> itemsList = getItemsList(purchase);
		
		// Capped by four and by the cells available. Example: five items with three cells shows
		// three and drops the rest.
		int purchasesCount = Math.Min(itemsList.Count, 4);
		
		if (purchasesCount > purchaseItems.Count)
		{
			purchasesCount = purchaseItems.Count;
		}

		purchaseCountStateLayout.setState((PurchaseCountState)purchasesCount);
		
		for (int i = 0; i < purchasesCount; i ++)
		{
			purchaseItems[i].init(itemsList[i]);
		}
    }
	
	/// <summary>
	/// Builds coins first, then boosters in dictionary order, then unlimited lives. A missing
	/// purchase or gift logs an error and returns an empty list.
	/// </summary>
	private List<Item> getItemsList(Purchase purchase)
	{
		List<Item> items = new List<Item>();
		
		if ( purchase != null )
		{
			BonusGift gift = purchase.gift;
			if ( gift != null )
			{
				// Coins are skipped when zero or when ignoreCoins is set.
				if ( gift.coins > 0 && !ignoreCoins)
				{
					items.Add(new Item()
					{
						state = PopUpPurchaseItem.PurchaseModeState.Coins,
						quantity = gift.coins,
						iconName = coinsIcon
					});
				}
				
				if ( gift.boosters != null )
				{
					foreach (KeyValuePair<Booster, int> dictionaryEntry in gift.boosters)
					{
						items.Add(new Item()
						{
							state = PopUpPurchaseItem.PurchaseModeState.Booster,
							quantity = dictionaryEntry.Value,
							boosterId = dictionaryEntry.Key
						});
					}
				}
				
				if ( gift.unlimitedLivesTime > 0 )
				{
					// The lives time is stored as a long quantity and later shown as a time.
					items.Add(new Item()
					{
						state = PopUpPurchaseItem.PurchaseModeState.Lives,
						quantity = (long)gift.unlimitedLivesTime,
						iconName = ulivesIcon
					});
				}
			}
			else 
			{
				Debug.LogError("No benefit for purchase with id: " +  purchaseId);
			}
		}
		else 
		{
			Debug.LogError("No purchase for id: " +  purchaseId);
		}
		
		return items;
	}
}
