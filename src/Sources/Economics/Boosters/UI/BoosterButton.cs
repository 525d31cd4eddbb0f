/*
 * Shows one booster as a button: an icon from BoosterManager, a quantity label or an infinity
 * mark, and an optional checked state that swaps the counter for a check mark. At Start it picks
 * an enabled or disabled layout from the player's next level. Clicks on the inner button are
 * forwarded through signalOnClick with the current booster. The factory methods set the booster
 * right after creating the prefab, so it is known before Start picks the layout. The dynamic
 * variant also attaches BoosterButtonAutoupdate, and the static one sets a fixed quantity.
 */
using System;
using Sources.DeveloperTools.StateLayout;
using UnityEngine;
using UnityEngine.Events;

namespace Sources.Economics.Boosters.UI
{
    public class BoosterButton : MonoBehaviour
    {
        public StateLayout boosterModeStateLayout;

        [StateLayoutEnum]
        public enum BoosterMode { NormalBooster, Disabled };
        
        [SerializeField]
        private UI2DSprite iconSprite;

        [SerializeField]
        private UILabel quantityLabel;

        [SerializeField]
        private Transform checkPlace;

        [SerializeField]
        private Transform simpleCounterPlace;

        [SerializeField]
        private Transform quantityPlace;

        [SerializeField]
        private GGButton button;

        private Booster _booster;
        private int _quantity;

        private bool _is_unlimited;
        private bool _is_checked;
        private bool _enabled = true;

        [NonSerialized]
        public readonly SignalBooster signalOnClick = new SignalBooster();

        public bool isUnlimited
        {
            get { return _is_unlimited;}
        }

        /// <summary>
        /// After this, quantity assignments are ignored, so the label keeps showing the infinity
        /// mark.
        /// </summary>
        public void makeUnlimited()
        {
            _is_unlimited = true;
            isEnabled = true;
            quantityLabel.text = "∞";
        }

        public Sprite getIcon()
        {
            return Sources.Economics.Boosters.BoosterManager.Instance.getSpriteByBooster(_booster);
        }

        public Booster booster
        {
            get { return _booster; }

            set
            {
                _booster = value;
                iconSprite.sprite2D = getIcon();
            }
        }

        public void setCheckboxChecked(bool is_checked)
        {
            // If any of the three places is missing, nothing changes, not even the stored checked
            // flag.
            if (checkPlace == null || simpleCounterPlace == null || quantityPlace == null)
                return;

            _is_checked = is_checked;

            if (is_checked == false)
            {
                checkPlace.gameObject.SetActive(false);
                simpleCounterPlace.gameObject.SetActive(true);
                quantityPlace.gameObject.SetActive(true);
            }
            else
            {
                checkPlace.gameObject.SetActive(true);
                simpleCounterPlace.gameObject.SetActive(false);
                quantityPlace.gameObject.SetActive(false);
            }
        }

        public int quantity
        {
            get { return _quantity; }

            set
            {
                // The stored value stays at whatever it was before makeUnlimited.
                if (_is_unlimited)
                    return;

                _quantity = value;
                quantityLabel.text = _quantity.ToString();
            }
        }

        public bool isEnabled
        {
            get { return _enabled; }

            set
            {
                // The flag is stored even when no button is wired, so the getter still reports it.
                _enabled = value;

                if (button != null)
                    button.isEnabled = _enabled;
            }
        }

        private void onClick()
        {
            signalOnClick.Invoke(booster);
        }

        private void Start()
        {
            if (button != null)
                button.signalOnClick.AddListener(onClick);

            // Hides the check mark unless setCheckboxChecked(true) ran before Start.
            if (_is_checked == false && checkPlace != null)
                checkPlace.gameObject.SetActive(false);

            initBoosterLayout();
        }

        private void initBoosterLayout()
        {
            if (boosterModeStateLayout != null)
            {
                // Each of three start boosters is locked below its own next-level threshold; e.g.
                // Start_BombStripe is Disabled at next level 16 and NormalBooster at 17. Every
                // other booster gets NormalBooster.
                var level = LevelManager.Instance.playerNextLevel;

                bool super_booster_disabled = _booster == Booster.Start_Super && level < 22;
                bool bomb_stripes_disabled = _booster == Booster.Start_BombStripe && level < 17;
                bool moves_booster_disabled = _booster == Booster.Start_Moves5 && level < 26;
                var isBoosterDisabled = super_booster_disabled || bomb_stripes_disabled || moves_booster_disabled;
                if (isBoosterDisabled)
                    boosterModeStateLayout.setState(BoosterMode.Disabled);
                else
                    boosterModeStateLayout.setState(BoosterMode.NormalBooster);
            }
        }

        public static BoosterButton createDynamic(ChildPrefab prefab, Booster booster)
        {
            var obj = prefab.create<BoosterButton>();
            obj.booster = booster;
            // Only dynamic buttons get this component, and their quantity is not set here.
            obj.gameObject.AddComponent<BoosterButtonAutoupdate>();
            return obj;
        }

        public static BoosterButton createStatic(ChildPrefab prefab, Booster booster, int quantity = 1)
        {
            var obj = prefab.create<BoosterButton>();
            obj.booster = booster;
            // Setting quantity here also writes the label text.
            obj.quantity = quantity;
            return obj;
        }
    }
}
