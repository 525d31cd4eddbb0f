/*
 * Fills up to four booster slots from a dictionary that maps each booster to its quantity. The
 * slot count is min(dictionary size, 4). It is cast directly to BoostersQuantityState, whose
 * values 1 to 4 equal the counts, to pick the layout. Keys and values are copied into lists in the
 * dictionary's matching enumeration order, so slot i receives booster key i with its own quantity.
 * Entries beyond the fourth are not shown.
 */
using System.Collections.Generic;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Boosters;
using Sources.Economics.Transactions;
using UnityEngine;

namespace Sources.PopUps.CoinsPacksPopUp
{
    public class CoinsPacksBoosterPanel : MonoBehaviour
    {
        [StateLayoutEnum]
        public enum BoostersQuantityState
        {
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4
        } ;
        
        public List<PopUpPurchaseItem> panelBoosters;
        public StateLayout boostersQuantityStaeLayout;

        public void init(Dictionary<Booster,int> boosters)
        {
            // With no slot list assigned, the panel and its layout are left unchanged.
            if (panelBoosters != null)
            {
               int length = Mathf.Min(boosters.Count, 4);
               boostersQuantityStaeLayout.setState((BoostersQuantityState) length);
               
               List<Booster> keys = new List<Booster>(boosters.Keys);
               List<int> values = new List<int>(boosters.Values);
               
               for (int boostersIndex = 0; boostersIndex < length; boostersIndex++)
               {
                   panelBoosters[boostersIndex].init(new SaleItemsView.Item()
                   {
                       state = PopUpPurchaseItem.PurchaseModeState.Booster, 
                       quantity = values[boostersIndex], 
                       boosterId = keys[boostersIndex]
                   });
               }
            }
        }
    }
}
