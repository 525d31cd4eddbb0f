/*
 * Shows the coin shop with two sets of rows: a short, selected set without scrolling, and the full
 * lists in a scroll view revealed by the more-offers button. Each set holds plain coin rows and
 * pack rows. A click on any row forwards its CoinsPurchase through signalCoinsClick and hides the
 * popup. popUpVariant records which list the player was shown: the purchase level from
 * PaymentsManager at start, and FullList after switching.
 */
using System;
using System.Collections.Generic;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Boosters;
using Sources.Economics.Transactions;
using UnityEngine;

namespace Sources.PopUps.CoinsPacksPopUp
{
    public class CoinsPacksPopUp : PopUp
    {
        [StateLayoutEnum]
        public enum ScrollViewState
        {
            ScrollView = 1,
            NoScrollView = 2
        } ;

        public StateLayout scrollViewStateLayout;
        public UIPanel scrollView;
        public GGButton moreOffersButton;
        
        [NonSerialized]
        public PaymentsManager.CoinsPopUpVariant popUpVariant;
        
        [NonSerialized]
        [Header("CoinsPacksPopUp config")]
        public SignalCoinsPuchase signalCoinsClick = new SignalCoinsPuchase();
        public Signal<CoinsPurchase> signalCoinsPackClick = new Signal<CoinsPurchase>();
        
        public List<CoinsPopUpOneRow> coinsRowsNoScrollView = new List<CoinsPopUpOneRow>();
        public List<CoinsPopUpOneRow> coinsRowsScrollView = new List<CoinsPopUpOneRow>();
        public List<CoinsPopUpOneRow> coinspacksRowsNoScrollView = new List<CoinsPopUpOneRow>();
        public List<CoinsPopUpOneRow> coinspacksRowsScrollView = new List<CoinsPopUpOneRow>();

        /// <summary>
        /// Starts in the non-scrolling layout with the selected lists, and places the scroll panel
        /// one layer above the popup for when it is used.
        /// </summary>
        void Start()
        {
            title = Translation._("Farm Shop");
            
            scrollViewStateLayout.setState(ScrollViewState.NoScrollView);
            
            scrollView.depth = myDepth + 1;
            moreOffersButton.signalOnClick.AddListener(onMoreButtonClick);
           
            List<CoinsPurchase> coinsList = PaymentsManager.Instance.getSelectedCoinsList();
            initRows(coinsRowsNoScrollView, coinsList, false);

            List<CoinsPurchase> coinspacksList = PaymentsManager.Instance.getSelectedCoinsPacksList();
            initRows(coinspacksRowsNoScrollView, coinspacksList, true);
            
            popUpVariant = PaymentsManager.Instance.getPurchasesLevel();
        }

        /// <summary>
        /// Fills only as many rows as both the row list and the purchase list allow. Extra rows are
        /// left untouched and extra purchases are dropped. The flag chooses pack rows or plain coin
        /// rows.
        /// </summary>
        private void initRows(List<CoinsPopUpOneRow> rows, List<CoinsPurchase> coinsList, bool isCoinsPack)
        {
            int size = Math.Min(rows.Count, coinsList.Count);

            for (int i = 0; i < size; i++)
            {
                CoinsPurchase coins_info = coinsList[i];
                CoinsPopUpOneRow rowi = rows[i];
                
                if (isCoinsPack == true)
                {
                    rowi.createPackRow(coins_info);
                }
                else
                {
                    rowi.createRow(coins_info);
                }

                rowi.signalCoinsClick.AddListener(onCoinsButtonClick);
            }
        }

        private void onCoinsButtonClick(CoinsPurchase coins_info)
        {
            signalCoinsClick.Invoke(coins_info);
            hide();
        }

        /// <summary>
        /// Switches to the scroll layout and fills the scrolling rows with the full coin list and
        /// the full pack list; the short rows keep their earlier content.
        /// </summary>
        private void onMoreButtonClick()
        {
            scrollViewStateLayout.setState(ScrollViewState.ScrollView);

            List<CoinsPurchase> coinsList =  PaymentsManager.Instance.getCoinsList(true);
            initRows(coinsRowsScrollView, coinsList, false);

            List<CoinsPurchase> coinspacksList = PaymentsManager.Instance.getCoinsPacksList();
            initRows(coinspacksRowsScrollView, coinspacksList, true);

            popUpVariant = PaymentsManager.CoinsPopUpVariant.FullList;
        }

        public static void createPopUp(GameScene parent, Callback<CoinsPacksPopUp> callback)
        {
            // Passes the caller's callback straight through, since the popup fills itself in
            // Start.
            openPopUp<CoinsPacksPopUp>(parent, "CoinsPacksPopUp", callback);
        }
    }
}
