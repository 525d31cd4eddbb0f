/*
 * Shows a coin-purchase pop-up: on Start it fills one editor-assigned row per coin offer from
 * PaymentsManager and relays any row's click through its own signal before hiding. Callers open it
 * with createPopUp and subscribe to signalCoinsClick to handle the chosen CoinsPurchase.
 */
using System.Collections.Generic;
using Sources.Economics.Transactions;
using UnityEngine;

namespace Sources.PopUps.CoinsPopUp {
    public class CoinsPopUp : PopUp {
        #region Editor Variables
        
        [System.NonSerialized, Header ("CoinsPopUp config")]
        public SignalCoinsPuchase signalCoinsClick = new SignalCoinsPuchase ();
        
        public List<CoinsPopUpOneRow> rows = new List<CoinsPopUpOneRow>();

        #endregion
        
        #region Init 
        
        private void Start() {
            title = Translation._("Buy Coins");
            
            var list = PaymentsManager.Instance.getCoinsList (false);
            for (var i = 0; i < list.Count; i++) {
                var coins_info = list [i];
                // Rows are matched to offers by index, so rows must hold at least as many entries
                // as the list or the indexing throws.
                var row = rows [i];
                row.createRow (coins_info);
                row.signalCoinsClick.AddListener (onButtonClick);
            }
        }
        
        #endregion
        
        #region Callbacks
        
        private void onButtonClick (CoinsPurchase coins_info) {
            signalCoinsClick.Invoke (coins_info);
            hide ();
        }
        
        #endregion

        #region Static Methods

        public static void createPopUp(GameScene parent, Callback<CoinsPopUp> callback) {
            openPopUp(parent, "CoinsPopUp", callback);
        }
        
        #endregion
    }
}
