/*
 * Chooses which of five background variants an animal slot shows, from the slot's index and the
 * number of animals in the row. The ends of the row get the Left and Right variants and the inner
 * slots get Middle. The perspective variants appear only when there are five or more animals.
 */
using UnityEngine;

using Sources.DeveloperTools.StateLayout;


namespace Sources.PopUps.AnimalHousePopUp
{
    public class AnimalHouseItemBackground : MonoBehaviour
    {
        public StateLayout stateLayout;

        [StateLayoutEnum]
        public enum AnimalBackgroundStatus
        {
            LeftPerspective,
            Left,
            Middle,
            Right,
            RightPerspective
        };

        /// <summary>
        /// -1 matches no real index or count, so the first call always applies a state.
        /// </summary>
        private int lastAnimalOrderNumber = -1;
        private int lastTotalAnimalCount = -1;

        /// <summary>
        /// Returns early when index and count match the last call, so the layout is set only on
        /// change.
        /// </summary>
        public void refreshRow(int animalOrderNumer, int totalAnimalCount)
        {
            if (lastAnimalOrderNumber == animalOrderNumer && lastTotalAnimalCount == totalAnimalCount)
            {
                return;
            }

            lastAnimalOrderNumber = animalOrderNumer;
            lastTotalAnimalCount = totalAnimalCount;

            // With two animals, index 0 is Left and index 1 is Right; any other index leaves the
            // state unchanged.
            if (totalAnimalCount == 2)
            {
                if (animalOrderNumer == 0)
                {
                    stateLayout.setState(AnimalBackgroundStatus.Left);
                }
                else if (animalOrderNumer == 1)
                {
                    stateLayout.setState(AnimalBackgroundStatus.Right);
                }
            }
            else if (totalAnimalCount == 3)
            {
                if (animalOrderNumer == 0)
                {
                    stateLayout.setState(AnimalBackgroundStatus.Left);
                }
                else if (animalOrderNumer == 1)
                {
                    stateLayout.setState(AnimalBackgroundStatus.Middle);
                }
                else
                {
                    stateLayout.setState(AnimalBackgroundStatus.Right);
                }
            }
            else if (totalAnimalCount == 4)
            {
                if (animalOrderNumer == 0)
                {
                    stateLayout.setState(AnimalBackgroundStatus.Left);
                }
                else if (animalOrderNumer == 1 || animalOrderNumer == 2)
                {
                    stateLayout.setState(AnimalBackgroundStatus.Middle);
                }
                else
                {
                    stateLayout.setState(AnimalBackgroundStatus.Right);
                }
            }
            else if (totalAnimalCount == 5)
            {
                // With five animals the index maps directly onto the enum: 0 is LeftPerspective, 2
                // is Middle, 4 is RightPerspective.
                stateLayout.setState((AnimalBackgroundStatus)animalOrderNumer);
            }
            else
            {
                // Any other count, six included, maps indices 0 to 2 directly and shifts later
                // ones down by one. For six: 0 LeftPerspective, 1 Left, 2 Middle, 3 Middle, 4
                // Right, 5 RightPerspective.
                if (animalOrderNumer <= 2)
                {
                    stateLayout.setState((AnimalBackgroundStatus)animalOrderNumer);
                }
                else
                {
                    stateLayout.setState((AnimalBackgroundStatus)(animalOrderNumer - 1));
                }
            }
        }
    }
}
