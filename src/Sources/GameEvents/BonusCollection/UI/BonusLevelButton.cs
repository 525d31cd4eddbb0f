/*
 * A bonus level button whose look comes from a three-state layout. init sets the state, picks the
 * blue-stroke label for Active or the gray-stroke label for Closed, writes the level number into
 * that label, and caches the width of the UIWidget on the same object.
 */
using UnityEngine;
using Sources.DeveloperTools.StateLayout;

namespace Sources.GameEvents.BonusCollection.UI
{
    public class BonusLevelButton: MonoBehaviour
    {
        [StateLayoutEnum]
        public enum BonusLevelState
        {
            Active = 1,
            Closed = 2,
            Done = 3
        }
        public Transform heroPosition;
        public GGButton button;
        public StateLayout bonusLevelStateLayout;
        [SerializeField]
        CandyLabel labelGrayStroke;
        [SerializeField]
        CandyLabel labelBlueStroke;
        /// <summary>
        /// Stays null for Done or when the layout is missing, and then no level number is shown.
        /// </summary>
        private CandyLabel levelLabel;

        private int _level;
        private int _width;

        public void init(BonusLevelState state, int someLevel)
        {
            if (bonusLevelStateLayout != null)
            {
                bonusLevelStateLayout.setState<BonusLevelState>(state);
                if (state == BonusLevelState.Active)
                    levelLabel = labelBlueStroke;
                else if (state == BonusLevelState.Closed)
                    levelLabel = labelGrayStroke;
            }
            else
            {
                Debug.LogError("State layout in bonus level button is missing");
            }

            // Assigned after the label is chosen, because the setter writes text only into the
            // current label.
            level = someLevel;

            UIWidget widget = this.gameObject.GetComponent<UIWidget>();
            // init requires a UIWidget on the same game object to read this width.
            width = widget.width;
        }
        
        /// <summary>
        /// Write-only: setting it stores the number and shows it on the chosen label, if there is
        /// one.
        /// </summary>
        private int level
        {
            set 
            {
                _level = value;
                if (levelLabel != null)
                    levelLabel.text = _level.ToString();
            }
        }
        
        public int width 
        {
            get { return _width; }
            set { _width = value; }
        }
    }
}
