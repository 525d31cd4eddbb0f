/*
 * Lists other games in a scrolling grid, with games not installed on the device first. init orders
 * the list, spawns one CrossPromoViewer per game and lays out the grid. The callback given at
 * creation runs once when the popup closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrossPromoPopUp : PopUp 
{
	[Header("CrossPromoPopUp config")]
	public GameObject oneItemPrefab;
	public UIGrid itemList;
	public UIScrollView scroll;
	public UIPanel scrollPanel;
	private CallbackVoid callback;
	private List<PromoGame> games;

	// Use this for initialization
	void Start () 
	{
		title = Translation._("More Games");
		signalOnClose.AddListener(onCloseClick);
		// Puts the scroll panel one depth above the popup's own, so its items draw on top.
		scrollPanel.depth = myDepth + 1;
	}

	public void onCloseClick()
	{
		if(callback != null)
		{
			callback();
			// Cleared after the call, so a repeated close signal does not run it again.
			callback = null;
		}
	}

	/// <summary>
	/// Appends installed games after the others and keeps the order within each group. For example,
	/// [A installed, B, C installed, D] gives [B, D, A, C].
	/// </summary>
	List<PromoGame> buildGamesList(List<PromoGame> original_game)
	{
		var result = new List<PromoGame>();
		List<PromoGame> installedGames = new List<PromoGame>();;
		foreach(var game in original_game)
		{
			if(IsPackageInstalled.isPackageInstalled(game.package))
			{
				installedGames.Add(game);
			}
			else
			{
				result.Add(game);
			}
		}

		result.AddRange(installedGames);

		return result;
	}

	private void init(List<PromoGame> original_game, CallbackVoid initCallback)
	{
		games = buildGamesList(original_game);
		callback = initCallback;
		foreach (var oneGame in games)
		{
			GameObject newGameObject = NGUITools.AddChild(itemList.gameObject, oneItemPrefab);
			CrossPromoViewer viewer = newGameObject.GetComponent<CrossPromoViewer>();
			viewer.init(oneGame);
		}

		// Lays out the newly added children, then moves the scroll view back to its start.
		itemList.Reposition();
		scroll.ResetPosition();
	}

	public static void createPopUp(GameScene parent, List<PromoGame> games, CallbackVoid callback)
	{
		PopUp.openPopUp<CrossPromoPopUp>(parent, "CrossPromoPopUp", (popup) =>
			{
				popup.init(games, callback);
			});
	}
}
