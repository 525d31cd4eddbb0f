/*
 * A goal marker on the piggy event bar: a StateLayout whose states are the two values of
 * EventGoalState, tagged with StateLayoutEnum.
 */
using Sources.DeveloperTools.StateLayout;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Sources.common.piggyEventBar {
    public class PiggyEventGoal : MonoBehaviour {
        public StateLayout eventGoalStateLayout;
        
        [StateLayoutEnum]
        public enum EventGoalState {
            ToAchieve = 1, Achieved = 2
        }
    }
}
