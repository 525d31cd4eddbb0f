/*
 * Shows a decor price in the choose-decor info panel. The panel's state layout switches between a
 * coins icon with the number and a translated "Free" label; zero and negative prices both count as
 * free.
 */
using Sources.DeveloperTools.StateLayout;
using UnityEngine;

namespace Sources.PopUps.ChooseDecorPopUp
{
    public class ChooseDecorInfoLabel : MonoBehaviour
    {
        [SerializeField]
        private CandyLabel infoLabel;
        [SerializeField]
        private StateLayout infoPanelStateLayout;
        
        public void setPrice(int price)
        {
            if (price > 0)
            {
                infoLabel.text = price.ToString();
                infoPanelStateLayout.setState(ChooseDecorInfoLabel.IconMode.Coins);
            }
            else
            {
                infoLabel.text = Translation._("Free"); 
                infoPanelStateLayout.setState(ChooseDecorInfoLabel.IconMode.Free);   
            }
        }
    
        [StateLayoutEnum]
        public enum IconMode
        { 
            Free,
            Coins
        }
    }
}
