/*
 * Keeps the player's farm level in step with server player updates and turns total experience into
 * progress within the current level. init must run after the rules are loaded: it reads the level
 * from the current player, then listens for player updates, and each real change of level is sent
 * out through signalOnFarmLevelChanged. isTimeToLevelUp and performLevelUp use
 * getNextLevelExperience to queue level-up pending actions that carry crystal rewards.
 */
#region

using Sources.Backend.PendingActions;
using Sources.Builder.Entities;
using Sources.Builder.FarmLevel.PendingActions;
using Sources.Economics.Experience;
using Sources.Platform.Analytics;

#endregion

namespace Sources.Builder.FarmLevel
{
    public class FarmLevelManager
    {
        #region Singleton

        private static FarmLevelManager instance;

        public static FarmLevelManager Instance
        {
            get
            {
                if (instance == null) instance = new FarmLevelManager();
                return instance;
            }
        }

        #endregion

        public readonly SignalInt signalOnFarmLevelChanged = new SignalInt();

        /// <summary>
        /// Starts at -1, so the first player update normally counts as a change and fires the
        /// signal; farmLevel reads -1 until init runs.
        /// </summary>
        private int lastFarmLevel = -1;

        private Rules rules;

        public FarmLevelManager()
        {
        }

        public void init()
        {
            rules = RulesManager.Instance.rules;
            // The level is read once right away, so farmLevel is valid before any update arrives.
            onPlayerUpdated(Api.Instance.currentPlayer);
            Api.Instance.signalPlayerUpdated.AddListener(onPlayerUpdated);
        }

        private void onPlayerUpdated(Player player)
        {
            var builderState = player.builder;
            farmLevel = builderState.farmLevel;
        }

        public int farmLevel
        {
            get => lastFarmLevel;
            private set
            {
                if (lastFarmLevel != value)
                {
                    lastFarmLevel = value;
                    signalOnFarmLevelChanged.Invoke(lastFarmLevel);
                }
            }
        }

        /// <summary>
        /// Rules thresholds are cumulative experience totals, so progress counts from the current
        /// level's threshold: with 300 at the current level, 500 at the next and 420 experience,
        /// nextLevelExperience is 200 and currentLevelExperience is 120.
        /// </summary>
        public FarmLevelInfo getNextLevelExperience()
        {
            var currentLevel = farmLevel;
            var nextLevelInfo = rules.getFarmLevelInfo(currentLevel + 1);
            // A missing rules entry for the next level means the top level; only the experience
            // above the current threshold is reported, and it is not clamped.
            if (nextLevelInfo == null)
            {
                var currentLevelExperienceStart = 0;
                var currentLevelInfo = rules.getFarmLevelInfo(currentLevel);
                if (currentLevelInfo != null)
                    currentLevelExperienceStart =
                        ExperienceManager.Instance.experienceQuantity - currentLevelInfo.experience;

                return new FarmLevelInfo
                {
                    hasNextLevel = false,
                    currentLevelExperience = currentLevelExperienceStart
                };
            }

            var experienceQuantity = ExperienceManager.Instance.experienceQuantity;
            var prevLevelExp = 0;
            if (currentLevel > 1)
            {
                var prevLevelInfo = rules.getFarmLevelInfo(currentLevel);
                prevLevelExp = prevLevelInfo.experience;
            }

            var nextLevelExperience = nextLevelInfo.experience - prevLevelExp;
            var currentLevelExperience = experienceQuantity - prevLevelExp;
            // Clamped into 0..nextLevelExperience, so surplus experience never gives a bar outside
            // its range.
            if (currentLevelExperience > nextLevelExperience)
                currentLevelExperience = nextLevelExperience;

            if (currentLevelExperience < 0) currentLevelExperience = 0;

            return new FarmLevelInfo
            {
                hasNextLevel = true,
                currentLevelExperience = currentLevelExperience,
                nextLevelExperience = nextLevelExperience
            };
        }

        public bool isTimeToLevelUp()
        {
            var info = getNextLevelExperience();
            if (info.hasNextLevel && info.currentLevelExperience >= info.nextLevelExperience) return true;
            return false;
        }

        /// <summary>
        /// Only queues the pending action with the next level and its crystal reward; farmLevel
        /// itself changes only later, through onPlayerUpdated.
        /// </summary>
        private void performSingleLevelUp()
        {
            var currentLevel = farmLevel;
            var nextLevel = currentLevel + 1;
            var rulesOnNextLevel = rules.getFarmLevelInfo(nextLevel);

            var action = new BuilderFarmLevelUpAction();
            action.level = nextLevel;
            action.crystals = rulesOnNextLevel.crystals;

            ApiPendingActions.Instance.addAction(action);
        }

        public FarmLevelNextLevelInfo getNextLevelInfo()
        {
            var info = new FarmLevelNextLevelInfo();
            info.nextLevelId = farmLevel + 1;

            var rulesOnNextLevel = rules.getFarmLevelInfo(info.nextLevelId);
            info.rewardCrystals = rulesOnNextLevel.crystals;

            info.unlockedItems = BuilderManager.Instance.getUnlockedOnLevel(info.nextLevelId);

            return info;
        }


        public bool performLevelUp()
        {
            var levelIncreased = false;

            // Each pass re-reads farmLevel through isTimeToLevelUp, so the loop moves on only once
            // a player update has advanced the level.
            while (isTimeToLevelUp())
            {
                levelIncreased = true;

                performSingleLevelUp();
            }

            return levelIncreased;
        }

        public bool isBuilderUnlocked()
        {
            return World.Tasks.TaskManager.Instance.isTaskDone(9);
        }
    }
}
