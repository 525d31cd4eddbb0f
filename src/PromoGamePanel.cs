/*
 * Fills a scrolling grid with one prefab item per promoted game from Api.Instance.promoGames, with
 * games whose package is installed placed last. The items are built only on the first
 * createPromoPanel call; every call resets the scroll position.
 */
using System.Collections.Generic;

using UnityEngine;

public class PromoGamePanel : MonoBehaviour
{
    [Header("PromoGamePanel config")]
    public GameObject oneItemPrefab;
    public UIGrid itemList;

    public UIScrollView scroll;
    public UIPanel scrollPanel;

    private List<PromoGame> games;
    bool is_built = false;

    /// <summary>
    /// Keeps each group in its original order: with A and C installed, [A, B, C, D] becomes [B, D,
    /// A, C].
    /// </summary>
    private List<PromoGame> buildGamesList(List<PromoGame> original_game)
    {
        var game_installed = new List<PromoGame>();
        var game_no_installed = new List<PromoGame>();

        // Разделяем на установленные и не установленные игры
        foreach (var oneGame in original_game)
        {
            if (IsPackageInstalled.isPackageInstalled(oneGame.package))
            {
                game_installed.Add(oneGame);
            }
            else
            {
                game_no_installed.Add(oneGame);
            }
        }

        // Сначала не установленные игры, а затем установленные.
        game_no_installed.AddRange(game_installed);

        return game_no_installed;
    }

    public void createPromoPanel()
    {
        if (!is_built)
        {
            // The flag is set before the items are made, so a second call never adds duplicates.
            is_built = true;
            var games_original = Api.Instance.promoGames.getAllPromos();
            games = buildGamesList(games_original);

            foreach (var game in games)
            {
                var viewer = NGUITools.AddChild(itemList.gameObject, oneItemPrefab);
                var item = viewer.GetComponent<CrossPromoViewer>();
                item.init(game);
            }
            // Lays out the newly added children in the grid.
            itemList.Reposition();
        }

        scroll.ResetPosition();
    }
}
