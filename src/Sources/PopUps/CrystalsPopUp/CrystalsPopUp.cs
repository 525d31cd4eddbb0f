/*
 * Crystal shop popup that fills its rows from PaymentsManager's crystal list. When the player
 * picks a row, it forwards that purchase through signalCoinsClick and closes. Row i is filled from
 * entry i, so rows must hold at least as many rows as there are entries; extra rows are left
 * untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using Sources.Economics.Transactions;
using System;

namespace Sources.PopUps.CrystalsPopUp
{
    public class CrystalsPopUp : PopUp
    {
        [NonSerialized]
        [Header("CrystalsPopUp config")]
        public SignalCoinsPuchase signalCoinsClick = new SignalCoinsPuchase();

        public List<CrystalsPopUpOneRow> rows = new List<CrystalsPopUpOneRow>();

        // Use this for initialization
        void Start()
        {
            title = Translation._("Buy Crystals");

            var coinsList = PaymentsManager.Instance.getCrystalsList();
            for (var purchaseNumber = 0; purchaseNumber < coinsList.Count; purchaseNumber++)
            {
                var purchase = coinsList[purchaseNumber];
                var cell = rows[purchaseNumber];
                cell.createRow(purchase);
                cell.signalCoinsClick.AddListener(onButtonClick);
            }
        }

        /// <summary>
        /// Listeners receive the purchase before the popup starts hiding.
        /// </summary>
        private void onButtonClick(CoinsPurchase coinsInfo)
        {
            signalCoinsClick.Invoke(coinsInfo);
            hide();
        }

        public static void createPopUp(GameScene parent, Callback<CrystalsPopUp> callback)
        {
            openPopUp<CrystalsPopUp>(parent, "CrystalsPopUp", callback);
        }
    }
}
