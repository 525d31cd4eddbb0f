/*
 * Shows three starting-booster buttons and tracks which boosters the player has selected.
 * createStartingBoosterPanel must run first: it binds the buttons, seeds the selection from
 * BoosterManager's active boosters and drops any whose quantity is zero. A click then toggles
 * selection, or asks for a purchase when the booster has none, and raises the matching signal,
 * which LevelPopUp handles. After every change the checkboxes are redrawn from the selection.
 */
using System.Collections.Generic;
using Sources.Economics.Boosters;
using Sources.Economics.Boosters.UI;
using UnityEngine;

namespace Sources.PopUps.LevelPopUp
{
    public class StartingBoosterPanel : MonoBehaviour
    {
        [Header("StartingBoosterPanel config")]
        public List<BoosterButton> boosterButtons;

        [System.NonSerialized]
        public Signal<Booster> signalBoosterDeactivated = new Signal<Booster>();

        [System.NonSerialized]
        public Signal<Booster> signalBoosterActivated = new Signal<Booster>();

        [System.NonSerialized]
        public Signal<Booster> signalBuyBooster = new Signal<Booster>();

        private List<Booster> active_boosters = new List<Booster>();
        private List<Booster> boosters = new List<Booster>();

        /// <summary>
        /// Searches the buttons in order and returns the first one bound to the booster, or null if
        /// none matches.
        /// </summary>
        public BoosterButton getBoosterButton(Booster id)
        {
            foreach (var button in boosterButtons)
            {
                if (button.booster == id)
                {
                    return button;
                }
            }

            return null;
        }

        /// <summary>
        /// Deselects a selected booster, selects an unselected one that is in stock, or raises
        /// signalBuyBooster without changing the selection, then refreshes the checkboxes.
        /// </summary>
        public void onBoosterClick(Booster booster)
        {
            if (active_boosters.Contains(booster))
            {
                active_boosters.Remove(booster);
                signalBoosterDeactivated.Invoke(booster);
            }
            else if (BoosterManager.Instance.getBoosterQuantity(booster) > 0)
            {
                active_boosters.Add(booster);
                signalBoosterActivated.Invoke(booster);
            }
            else
            {
                signalBuyBooster.Invoke(booster);
            }

            updateBoosterSelection();
        }

        /// <summary>
        /// Position i in boosters maps to boosterButtons[i], so both lists must line up.
        /// </summary>
        void updateBoosterSelection()
        {
            for (int i = 0; i < boosters.Count; i++)
            {
                var id = boosters[i];
                if (active_boosters.Contains(id))
                {
                    boosterButtons[i].setCheckboxChecked(true);
                }
                else
                {
                    boosterButtons[i].setCheckboxChecked(false);
                }
            }
        }

        /// <summary>
        /// Returns the panel's own list, so callers see later changes and any change they make
        /// alters the selection.
        /// </summary>
        public List<Booster> getSelectedBoosters()
        {
            return active_boosters;
        }

        public void uncheckAll()
        {
            active_boosters.Clear();
            updateBoosterSelection();
        }

        public void createStartingBoosterPanel(List<Booster> startingBoosters)
        {
            boosters = startingBoosters;

            // Booster entries with zero quantity are removed from the list that BoosterManager
            // returned, which is kept as the selection.
            active_boosters = BoosterManager.Instance.getActiveBoosters();

            for (int i = 0; i < startingBoosters.Count; i++)
            {
                Booster booster = startingBoosters[i];
                if (active_boosters.Contains(booster) &&
                    BoosterManager.Instance.getBoosterQuantity(booster) == 0)
                {
                    active_boosters.Remove(booster);
                }
            }

            // Exactly three buttons are wired, so startingBoosters needs at least three entries.
            // Each handler ignores the id it receives and uses the booster at its fixed index.
            boosterButtons[0].signalOnClick.AddListener(delegate(Booster id) { onBoosterClick(startingBoosters[0]); });
            boosterButtons[1].signalOnClick.AddListener(delegate(Booster id) { onBoosterClick(startingBoosters[1]); });
            boosterButtons[2].signalOnClick.AddListener(delegate(Booster id) { onBoosterClick(startingBoosters[2]); });

            boosterButtons[0].booster = startingBoosters[0];
            boosterButtons[0].quantity = BoosterManager.Instance.getBoosterQuantity(startingBoosters[0]);
            boosterButtons[1].booster = startingBoosters[1];
            boosterButtons[1].quantity = BoosterManager.Instance.getBoosterQuantity(startingBoosters[1]);
            boosterButtons[2].booster = startingBoosters[2];
            boosterButtons[2].quantity = BoosterManager.Instance.getBoosterQuantity(startingBoosters[2]);
            updateBoosterSelection();
        }
    }
}
