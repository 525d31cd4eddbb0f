/*
 * Holds one selectable decor tile: its server id, its coin price, its icon and its selected or
 * normal background. Clicks on the tile's button are forwarded into signalOnClick, which the popup
 * subscribes to. The popup and the route read the id and price back through the getters.
 */
using System;
using Sources.DeveloperTools.StateLayout;
using UnityEngine;

namespace Sources.PopUps.ChooseDecorPopUp
{
    public class ChooseDecorOneItem : MonoBehaviour
    {
        [SerializeField]
        public GameObject itemObject;
        [SerializeField]
        public UIWidget itemWidget;
        [SerializeField]
        private UIUnitySprite icon;
        [SerializeField]
        private Sprite activeSprite;
        [SerializeField]
        private Sprite normalSprite;
        [SerializeField]
        public GameObject coinObject;
        
        public GGButton button;

        private int serverId;
        private int price;
        
        [NonSerialized]
        public SignalVoid signalOnClick = new SignalVoid();

        void Start()
        {
            // Forwards button clicks to signalOnClick, where the popup attaches its selection
            // handler.
            button.signalOnClick.AddListener(signalOnClick);
        }

        public void setServerId(int id)
        {
            serverId = id;
        }

        public int getServerId()
        {
            return serverId;
        }

        public void setPrice(int newPrice)
        {
            // Only a positive price shows the coin marker; a price of 0 marks a free or already
            // bought decor.
            price = newPrice;

            if (price > 0)
            {
                coinObject.SetActive(true);
            }
            else
            {
                coinObject.SetActive(false); 
            }
        }

        public int getPrice()
        {
            return price;
        }

        /// <summary>
        /// Selection only swaps the button background between the active and normal sprites.
        /// </summary>
        public void setSelected(bool value)
        {
            if (value)
            {
                setBackground(activeSprite);
            }
            else
            {
                setBackground(normalSprite);
            }
        }
        
        private void setBackground(Sprite sp)
        {
            button.setBackgroundSprite(sp);
        }

        public void setDecorSprite(Sprite decor_icon)
        {
            icon.sprite2D = decor_icon;
        }
        
        [StateLayoutEnum]
        public enum IconMode
        { 
            Free,
            Coins
        }
    } 
}
