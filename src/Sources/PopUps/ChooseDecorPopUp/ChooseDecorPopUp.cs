/*
 * Lets the player pick one decor variant for a map group from a horizontal scrolling list,
 * previewing each choice on the map. init builds the tiles in the same order ChooseDecorRoute
 * builds buttonStates: the three variants first, then the paid decors. That way tile i and
 * buttonStates[i] name the same choice. Clicking a tile marks it, switches the map group through
 * the route and shows a price panel above it. Yes and no hand the decision back to the route's
 * approve and cancel handlers. parentRoute must be set in Params before the popup opens, because
 * init and the later handlers read it.
 */
using System;
using System.Collections.Generic;
using Sources.World.Map.Config;
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using Sources.World.Tasks;
using Sources.World.Tasks.Entities;
using UnityEngine;

namespace Sources.PopUps.ChooseDecorPopUp
{
    public class ChooseDecorPopUp : PopUp
    {
        public delegate void Callback(int applied_server_id);

        public class Params
        {
            public SerGroup group;
            public SerTask task;
            public SerTaskAction variants;
            
            public bool newMode;

            public Callback saveStateCallback;

            internal ChooseDecorRoute parentRoute;
        }
        
        [Header("ChooseDecorPopUp config")]
        public GameObject oneItemPrefab;
        
        public UIGrid itemList;
        public UIScrollView scroll;
        public UIPanel scrollPanel;
        public UIWidget listBackground;
        public GGButton yesButton;
        public GGButton noButton;
        public ChooseDecorInfoLabel infoLabel;
        public Transform infoPanel;

        public AudioClip soundChooseDecor;
        
        private Params _args;

        /// <summary>
        /// Tiles in list order; ChooseDecorRoute reads this list to map a button index back to a
        /// server id.
        /// </summary>
        public readonly List<ChooseDecorOneItem> decors = new List<ChooseDecorOneItem>();

        void Start()
        {
            // Puts the scroll panel one layer above the popup's panel.
            scrollPanel.depth = myDepth + 1;
            scroll.onDragStarted = onScrollStarted;
        }

        private void onScrollStarted()
        {
            // The info panel is placed over one tile, so it is hidden as soon as the list starts
            // moving.
            infoPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each tile starts unselected; a price of 0 hides its coin marker.
        /// </summary>
        private void initDecorItem(int serverId, int price = 0)
        {
            GameObject item = NGUITools.AddChild(itemList.gameObject, oneItemPrefab);

            ChooseDecorOneItem decorItem = item.GetComponent<ChooseDecorOneItem>();
            decorItem.setServerId(serverId);
            decorItem.setPrice(price);
            decorItem.setSelected(false);

            UIWidget widget = decorItem.GetComponent<UIWidget>();
            widget.depth = 1;

            decors.Add(decorItem);
        }
        
        /// <summary>
        /// Hides the existing children before destroying them, and repositions before and after, so
        /// the grid ends up holding only the tiles that init adds.
        /// </summary>
        void clearGrid(UIGrid grid)
        {
            grid.Reposition();

            foreach (Transform t in grid.transform)
            {
                t.gameObject.SetActive(false);
            }
           
            NGUITools.DestroyChildren(grid.transform);
            grid.Reposition();
        }

        private void init(Params args)
        {
            _args = args;

            infoPanel.gameObject.SetActive(false);

            clearGrid(itemList);

            scroll.ResetPosition();

            initDecorItem(_args.variants.serverId1, 0);
            initDecorItem(_args.variants.serverId2, 0);
            initDecorItem(_args.variants.serverId3, 0);

            // Paid decors follow the three free variants. Each paid decor not yet bought shows the
            // task's price for its server id; bought ones show as free.
            if (_args.task.paidDecorOrder != null)
            {
                foreach (int serverId in _args.task.paidDecorOrder)
                {
                    int price = 0;
                    if (TaskManager.Instance.isPaidDecorBought(_args.task.taskId, serverId) == false)
                    {
                        // You need coins for this Decor
                        price = _args.task.getPriceForServerId(serverId);
                    }

                    initDecorItem(serverId, price);
                }
            }

            // Sizes the list background at 214 units per tile plus 70, capped at the UI width left
            // after reserving 480. That width is activeHeight scaled by the safe area's
            // width-to-height ratio. Example: 3 tiles give 712; with activeHeight 1080 on a 1920
            // by 1080 safe area the cap is 1920 - 480 = 1440, so 712 is used.
            int decorHeightNormal = 214 * decors.Count + 70;
            UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
            int panelHeight = (int)(root.activeHeight / SafeAreaScreen.height * SafeAreaScreen.width);
            int panelWidthReserved = panelHeight - 480;

            int listWidth = System.Math.Min(decorHeightNormal, panelWidthReserved);
            listBackground.width = listWidth;

            itemList.Reposition();
            scroll.ResetPosition();
            scroll.UpdatePosition();

            yesButton.signalOnClick.AddListener(onYesClick);

            // New mode has no cancel button, so the player can only approve a choice.
            if (_args.newMode)
            {
                noButton.gameObject.SetActive(false);
            }
            else
            {
                noButton.signalOnClick.AddListener(onNoClick);
            }

            // Handlers and icons follow buttonStates. Each tile's icon is the group's icon sprite
            // for the state at the same index.
            int variantCnt = _args.parentRoute.buttonStates.Count;
            for (int i = 0; i < variantCnt; i ++)
            {
                int btn_i = i;
                decors[i].signalOnClick.AddListener(
                    delegate
                    {
                        this.changeMapDecor(btn_i);
                        this.onItemSelected(btn_i);
                    });

                string spriteName = _args.group.getStateIconSprite(_args.parentRoute.buttonStates[i]);
                decors[i].setDecorSprite(MapConfig.Instance.mapSprites.getValue(spriteName));
            }
            
            // Marks the tile for the state the group had when the route started; getButtonId gives
            // 0 for a state not in the list. The map is already in that state, so setCurrentState
            // leaves it alone.
            int index = _args.parentRoute.getButtonId(_args.parentRoute.stateBefore);
            changeMapDecor(index);
        }

        private void onItemSelected(int itemIndex)
        {
            setScrollToDisplayItem(itemIndex);
            showInfoPanel(itemIndex);
        }

        /// <summary>
        /// Works in the scroll panel's local space, corrected by the clip offset, against a view
        /// centred on 0. If the tile's right edge passes the right bound, the list moves left by
        /// the overlap; a tile cut off on the left moves it right. Example: a view 1000 wide has
        /// bounds at ±500, so a tile spanning 400 to 620 moves the list by -120.
        /// </summary>
        private void setScrollToDisplayItem(int itemIndex)
        {
            ChooseDecorOneItem item = decors[itemIndex];
            Vector3 itemPosition = scrollPanel.cachedTransform.InverseTransformPoint(item.itemObject.transform.position);
            
            Vector2 scrollSize = scrollPanel.GetViewSize();
            
            float itemLeft = itemPosition.x - item.itemWidget.width / 2f - scrollPanel.clipOffset.x;
            float itemRight = itemPosition.x + item.itemWidget.width / 2f - scrollPanel.clipOffset.x;
            float relativeScrollLeft = -scrollSize.x / 2f;
            float relativeScrollRight = scrollSize.x / 2f;
            
            if (itemRight > relativeScrollRight) // Need to move to left
            {
                var offset = new Vector3(relativeScrollRight - itemRight, 0f, 0f);
                scroll.MoveRelative(offset);
            }
            else if (itemLeft < relativeScrollLeft)
            {
                var offset = new Vector3(relativeScrollLeft - itemLeft, 0f, 0f);
                scroll.MoveRelative(offset);
            }
        }

        /// <summary>
        /// init only marks the starting tile; scrolling to it and showing its price wait until the
        /// popup is fully visible.
        /// </summary>
        protected override void onPopUpFullyVisible()
        {
            int index = _args.parentRoute.getButtonId(_args.parentRoute.stateBefore);
            onItemSelected(index);
        }

        private void showInfoPanel(int decorIndex)
        {
            // An index out of range shows nothing.
            if (decorIndex < 0 || decorIndex >= decors.Count)
            {
                return;
            }

            ChooseDecorOneItem decorItem = decors[decorIndex];

            int price = decorItem.getPrice();
            infoLabel.setPrice(price);

            Transform item = decorItem.itemObject.transform;
            // Only x follows the tile; the panel keeps its own y and z.
            infoPanel.transform.position = new Vector3(item.position.x, infoPanel.transform.position.y, infoPanel.transform.position.z);

            infoPanel.gameObject.SetActive(true);
        }
        
        private void onYesClick()
        {
            // The popup closes before the route decides. If the coin check is declined, the route
            // opens a new popup rather than reusing this one.
            hide();
            _args.parentRoute.onApproveDecor();
        }

        private void onNoClick()
        {
            hide();
            _args.parentRoute.onCancelDecor();
        }

        /// <summary>
        /// Marks only the chosen tile, switches the map group to that tile's state, and plays the
        /// choice sound.
        /// </summary>
        private void changeMapDecor(int new_i)
        {
            for (int i = 0; i < decors.Count; i++)
            {
                bool flag = (i == new_i);
                decors[i].setSelected(flag);
            }
            
            _args.parentRoute.setCurrentState(_args.parentRoute.buttonStates[new_i]);
            
            SoundManager.playEffect(soundChooseDecor);
        }

        internal static void createPopUp(GameScene parent, Params args, Callback<ChooseDecorPopUp> callback)
        {
            openPopUp<ChooseDecorPopUp>(parent, "ChooseDecorPopUp", delegate(ChooseDecorPopUp popup)
            {
                popup.init(args);

                callback(popup);
            });
        }
    }
}
