/*
 * Drives a lives indicator through a four-state layout. Start shows the count read from the
 * bonus-collection manager, and while the component is enabled, each lives-updated signal sets the
 * state again.
 */
using UnityEngine;
using Sources.DeveloperTools.StateLayout;

namespace Sources.GameEvents.BonusCollection.UI
{
    /// <summary>
    /// Автоматически обновляет количество жизней на основании событий в БонусЕвент Менеджер
    /// </summary>
    public class BonusEventLivesAutoupdate: MonoBehaviour
    {
        [StateLayoutEnum]
        public enum BonusLivesState
        {
            NoLives = 0,
            OneLive = 1,
            TwoLives = 2,
            ThreeLives = 3,
        }

        public StateLayout bonusLivesStateLayout;

        public void Start()
        {
            int remainingLives = BonusCollectionManager.Instance.getRemainingLives();
            updateCount(remainingLives);
        }
        
        private void OnEnable()
        {
            // Paired with the removal in OnDisable, so the listener is held only while the
            // component is enabled.
            BonusCollectionManager.Instance.signalOnLivesUpdated.AddListener(updateCount);
        }
        
        private void OnDisable()
        {
            BonusCollectionManager.Instance.signalOnLivesUpdated.RemoveListener(updateCount);
        }
        
        private void updateCount(int count)
        {
            // Enum values equal life counts, so the count is cast directly: 2 lives selects
            // TwoLives.
            bonusLivesStateLayout.setState<BonusLivesState>((BonusLivesState)count);
        }
    }
}
