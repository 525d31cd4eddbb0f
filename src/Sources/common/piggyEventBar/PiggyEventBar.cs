/*
 * Shows piggy event progress: init sets the bar from PiggyEventManager and marks each of two goal
 * markers as achieved or still to achieve.
 */
using System.Xml.Serialization;

using UnityEngine;

namespace Sources.common.piggyEventBar {
    public class PiggyEventBar : MonoBehaviour
    {
        public UIProgressBar progressRunner;
        public PiggyEventGoal minGoal;
        public PiggyEventGoal maxGoal;
        
        public void init()
        {
            var eventManager = Economics.PiggyEvent.PiggyEventManager.Instance;
            
            progressRunner.value = eventManager.getPiggyEventProgress();

            // The maximum goal is checked only once the minimum one is met, so the bar never shows
            // the maximum achieved with the minimum still open.
            if (eventManager.hasEnoughPiggyCoins()) {
                
                minGoal.eventGoalStateLayout.setState(PiggyEventGoal.EventGoalState.Achieved);
                
                if(eventManager.hasMaximumPiggyCoins()) {
                    maxGoal.eventGoalStateLayout.setState(PiggyEventGoal.EventGoalState.Achieved);
                    
                } else {
                    
                    maxGoal.eventGoalStateLayout.setState(PiggyEventGoal.EventGoalState.ToAchieve);
                }
            } else {
                
                minGoal.eventGoalStateLayout.setState(PiggyEventGoal.EventGoalState.ToAchieve);
                maxGoal.eventGoalStateLayout.setState(PiggyEventGoal.EventGoalState.ToAchieve);
            }
        }
    }
}
