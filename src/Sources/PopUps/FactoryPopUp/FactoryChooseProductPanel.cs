/*
 * Product picker panel of the factory pop-up. It lists the factory's products as draggable icons,
 * picks a layout state from the item count, and tests whether a dragged icon lies inside the drop
 * zone. It also owns one lazily created ingredients widget that follows the icon it is shown for.
 * init must run before isOverProductDropZone, because it caches the drop-zone bounds.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.Builder.Factory;
using Sources.DeveloperTools.StateLayout;
using Sources.PopUps;
using Sources.World.Map.Buildings.UI;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using UnityEngine;

namespace Sources.PopUps.FactoryPopUp
{
    public class FactoryChooseProductPanel : MonoBehaviour, IPanelClickInterceptor
    {
        /// <summary>
        /// Above this many products, the scrolling layout is used.
        /// </summary>
        private const int MAX_ITEMS = 6;

        [StateLayoutEnum]
        public enum Mode
        {
            Items1 = 1,
        
            Items2 = 2,
        
            Items3 = 3,
        
            Items4 = 4,
        
            Items5 = 5,
        
            Items6 = 6,
        
            Items6Scroll = 7,
        }

        public StateLayout widgetStateLayout;

        public DraggableIconsScrollView scrollView;
        public GameObject prefabProductInfo;
        public UIWidget productDropZone;
        /// <summary>
        /// Bounds of the drop zone in its parent's local space, computed once in init.
        /// </summary>
        Bounds dropZoneBounds;


        [System.NonSerialized]
        FactoryProductIngredients productInfoWidget;

        //------------------------------//
        //       Animation Helpers      //
        //------------------------------//

        private UTweenManager tween;

        private FactoryInfo factoryInfo;

        public FactoryBoxAnimations boxAnimations;

        bool isInfoWidgetShown;

        public void setDepth(int depth)
        {
            if (scrollView != null)
            {
                scrollView.setDepth(depth);
            }
        }

        //------------------------------//
        //       Public Functions       //
        //------------------------------//
        public void init(FactoryInfo newFactoryInfo)
        {
            // The tween manager is attached to this panel if it does not already have one.
            tween = NGUITools.AddMissingComponent<UTweenManager>(gameObject);

            // The bounds are cached at init, so later movement or resizing of the drop zone is not
            // reflected.
            dropZoneBounds = productDropZone.CalculateBounds(productDropZone.parent.transform);

            factoryInfo = newFactoryInfo;

            showAvailableProducts();
        }

        //------------------------------//
        //       Public Functions       //
        //------------------------------//

        public bool isOverProductDropZone(Transform tr)
        {
            Vector3 point = tr.position;
            // The world position is converted into the drop zone's parent space, the same space as
            // dropZoneBounds, before the containment test.
            Vector3 pointInParentSpace = productDropZone.parent.transform.InverseTransformPoint(point);

            return dropZoneBounds.Contains(pointInParentSpace);
        }

        FactoryProductIngredients getProductInfoWidget(ProductDraggableIcon parent)
        {
            // Created once on first use as a child of this panel; each later call only re-targets
            // it to the icon's parent and product.
            if (productInfoWidget == null)
            {
                GameObject p = NGUITools.AddChild(gameObject, prefabProductInfo);
                productInfoWidget = p.GetComponent<FactoryProductIngredients>();
            }

            productInfoWidget.followNode = parent.transform.parent;
            productInfoWidget.setProduct(parent.activeItem);

            return productInfoWidget;
        }

        public void hideInfoWidget()
        {
            // The flag makes hide and show idempotent, so repeated calls do nothing until the
            // state changes.
            if (isInfoWidgetShown)
            {
                if (productInfoWidget != null)
                {
                    productInfoWidget.gameObject.SetActive(false);
                }

                isInfoWidgetShown = false;
            }
        }

        public void showInfoWidget(ProductDraggableIcon parent)
        {
            if (!isInfoWidgetShown)
            {
                isInfoWidgetShown = true;

                FactoryProductIngredients widget = getProductInfoWidget(parent);
                widget.gameObject.SetActive(true);
            }
        }

        //------------------------------//
        //        Private Functions     //
        //------------------------------//

        private void showAvailableProducts()
        {
            List<BarnProductUnlockState> availableProductIds = FactoryManager.Instance.getAvailableFactoryProducts(factoryInfo.id);

            var products = new List<DraggableIconsScrollView.Item>();

            foreach (var unlockState in availableProductIds)
            {
                products.Add(new DraggableIconsScrollView.Item
                {
                    argument = unlockState,
                    icon = BarnProduct.getIcon(unlockState.product.id),
                    isLocked = unlockState.state == BarnProductUnlockState.State.Locked,
                });
            }
            // Maps the item count to a layout: 0 uses Items1, 1 to 6 cast directly (4 gives
            // Items4), and more than 6 (for example 9) gives Items6Scroll.
            if (products.Count > MAX_ITEMS)
            {
                widgetStateLayout.setState(Mode.Items6Scroll);
            }
            else if (products.Count < 1)
            {
                widgetStateLayout.setState(Mode.Items1);
            }
            else
            {
                // This cast relies on the enum values 1 to 6 matching the counts.
                widgetStateLayout.setState((Mode) products.Count);
            }

            // The panel is handed to the scroll view as its touch-intercept panel before the items
            // are built.
            scrollView.setTouchInterseptPanel(this);
            scrollView.initItems(products);
        }

        public DraggableIconsScrollView.Item getProduct(int index)
        {
            var productItem = scrollView.getItem(index);
            return productItem;
        }

        public void setClickInterseptionEnabled(bool isClickInterseptionEnabled)
        {

        }

        public UTweenManager getTween()
        {
            return this.tween;
        }

        private Vector2 screenHeight;
        private bool screenHeightCalculated;
        public Vector2 getScreenSize()
        {
            // The size is computed on the first call and then cached for the panel's lifetime.
            if (!screenHeightCalculated)
            {
                screenHeight = DraggableIconsScrollView.getScreenSize(gameObject);
                screenHeightCalculated = true;
            }
            return screenHeight;
        }

        public Transform getTransform()
        {
            return transform;
        } 
    }
}
