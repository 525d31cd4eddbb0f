/*
 * Binds a map field tile to its FieldState and draws it. onInit reads the player's own state or a
 * friend's, creates crop and outline child sprites, adds change and event listeners only for the
 * current player, and draws once. onChange hides locked fields, swaps sprites when the product or
 * growing phase differs from what was last drawn, and fires hookOnChange. Selection toggles the
 * outline, and clicks open the UI that matches the growing phase; OnDestroy removes the listeners
 * onInit added.
 */
using UnityEngine;
using Sources.Builder.Config;
using Sources.World.Map.Buildings.UI;

namespace Sources.Builder.Fields.Rendering {

    /*
     * Класс филда, инстанцируемый на карте(находит нужные чилдр объекты + единственный публичный для взамодействия с филдом)
     */
    public class FieldBuilding : World.Map.Buildings.BuildingBase {
        public delegate void TutorialDelegate(FieldBuilding building);

        /// <summary>
        /// Called after every selection request on an unlocked field, even when the selection did
        /// not change, and at the end of each onChange that finds the field unlocked.
        /// </summary>
        public TutorialDelegate hookOnChange;
        private FieldState activeState;
        private FieldGrowingPhase renderedGrowingPhase;
        private BuilderConfig builderConfig;

        private SpriteRenderer cropsRenderer;
        private SpriteRenderer highlightRenderer;
        private bool isSelected;
        /// <summary>
        /// Starts at -10 so the first onChange sees a difference from the state's product and
        /// assigns sprites, including the empty-field outline when the product is 0.
        /// </summary>
        private int renderedProduct = -10;
        /// <summary>
        /// When false the state belongs to a friend's farm, and no signal listeners are added or
        /// removed.
        /// </summary>
        private bool isCurrentPlayer = true;

        public bool isHighlighted {
            get { return isSelected; }
        }

        public bool canStartGrowing {
            get {
                return (activeState.isUnlocked && activeState.growingPhase == FieldGrowingPhase.None);
            }
        }

        public bool canGather {
            get {
                return (activeState.isUnlocked && activeState.growingPhase == FieldGrowingPhase.Finished);
            }
        }

        public bool canSpeedUp {
            get {
                // True only while growing, that is in any phase other than None and Finished.
                return (activeState.isUnlocked && activeState.growingPhase != FieldGrowingPhase.Finished && activeState.growingPhase != FieldGrowingPhase.None);
            }
        }

        public FieldState state {
            get { return activeState; }
        }

        public Entities.BarnProduct growingProduct {
            get {
                // Product id 0 marks an empty field.
                if (activeState.product == 0) {
                    return null;
                }

                return RulesManager.Instance.rules.getProductInfo(activeState.product);
            }
        }

        protected override void onInit(World.Map.Entities.SerObject isoTransform) {
            isCurrentPlayer = worldRenderer.worldState.isCurrentPlayerMode();
            if (isCurrentPlayer) {
                activeState = FieldsManager.Instance.getFieldState(id);
            } else {
                activeState = FieldsManager.Instance.getFriendFieldState(id, worldRenderer.worldState.getPlayerInfo());
            }

            // Without a state the component is disabled and the child sprites are never created.
            if (activeState == null) {
                enabled = false;
                return;
            }

            builderConfig = World.Map.Config.MapConfig.Instance.builderConfig;

            cropsRenderer = createChildSprite("product");
            highlightRenderer = createChildSprite("outline");
            highlightRenderer.gameObject.AddComponent<FieldHighlight>();
            highlightRenderer.transform.localPosition = new Vector3(0, 0, -5f);
            cropsRenderer.transform.localPosition = new Vector3(0, 0, -0.01f);
            gameObject.name = "Field_" + id;

            // The outline stays hidden until setBuildingSelection turns it on.
            highlightRenderer.gameObject.SetActive(false);

            if (activeState != null && isCurrentPlayer) {
                activeState.signalOnChange.AddListener(onChange);
                activeState.signalOnEvent.AddListener(onEvent);
            }
            // Runs even for friend fields, which get no signal updates, so their sprites show the
            // state as read here.
            onChange();
        }

        public override void setBuildingSelection(bool newIsSelected) {
            // Locked fields ignore selection, so their outline never shows.
            if (activeState.isUnlocked == false) {
                return;
            }

            if (newIsSelected != isSelected) {
                isSelected = newIsSelected;
                highlightRenderer.gameObject.SetActive(isSelected);
            }

            if (hookOnChange != null) {
                hookOnChange(this);
            }
        }

        /// <summary>
        /// None opens the start-growing UI, Finished opens gather, and every other phase opens
        /// speed-up; the click always reports DoNothing.
        /// </summary>
        public override World.Map.Buildings.BuildingBase.AfterClickAction onClick() {
            if (activeState.growingPhase == FieldGrowingPhase.None) {
                worldRenderer.setActiveBuilding(this, BuildingUIType.FieldStartGrowing);
            } else if (activeState.growingPhase == FieldGrowingPhase.Finished) {
                worldRenderer.setActiveBuilding(this, BuildingUIType.FieldGather);
            } else {
                worldRenderer.setActiveBuilding(this, BuildingUIType.FieldSpeedUp);
            }

            return AfterClickAction.DoNothing;
        }

        void OnDestroy() {
            if (activeState != null && isCurrentPlayer) {
                activeState.signalOnChange.RemoveListener(onChange);
                activeState.signalOnEvent.RemoveListener(onEvent);
            }
        }

        void onEvent(FieldEvent fieldEvent) {
            // Plays the experience and collected-product animation from this field's position,
            // using the amounts carried by the event.
            worldRenderer.experienceAnimation.flyExperienceWithProduct(transform, fieldEvent.experience, fieldEvent.collectedProduct);
        }

        void onChange() {
            // A locked field deactivates its whole GameObject and returns before the hook, so
            // hookOnChange is not called from here for locked fields.
            if (activeState.isUnlocked) {
                gameObject.SetActive(true);
            } else {
                gameObject.SetActive(false);
                return;
            }

            // Sprites are reassigned only when the product or phase differs from the last drawn
            // pair; a change to any other state value only re-fires the hook.
            if (renderedProduct != activeState.product || renderedGrowingPhase != activeState.growingPhase) {
                renderedProduct = activeState.product;
                renderedGrowingPhase = activeState.growingPhase;

                if (renderedProduct == 0) {
                    cropsRenderer.sprite = null;
                    highlightRenderer.sprite = builderConfig.fieldConfig.emptyFieldOutline;
                } else {
                    var productConfig = builderConfig.barnProducts.getBarnProductConfig<CropBarnProductConfig>(renderedProduct);
                    if (productConfig != null) {
                        // A crop config supplies a crop sprite and an outline for each growing
                        // phase; a product id with no crop config clears both sprites.
                        var stage = productConfig.getGrowStageSprites(renderedGrowingPhase);
                        cropsRenderer.sprite = stage.productSprite;
                        highlightRenderer.sprite = stage.outline;
                    } else {
                        cropsRenderer.sprite = null;
                        highlightRenderer.sprite = null;
                    }
                }
            }

            if (hookOnChange != null) {
                hookOnChange(this);
            }
        }
    }
}
