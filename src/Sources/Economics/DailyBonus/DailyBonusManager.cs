/*
 * The daily bonus wheel: the server marks the player's day bonus (isDailyBonus); the wheel's eight
 * sectors hold fixed gifts picked by weight, and the reward is credited by DailyBonusRewardAction,
 * which also uses up the day's bonus, and plans the reminder push for the next one.
 */
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Economics.Boosters;
using Sources.Economics.DailyBonus.PendingActions;
using Sources.Economics.Transactions;
using Sources.Platform.Pushes;
using UnityEngine;

namespace Sources.Economics.DailyBonus
{
    public class DailyBonusManager : EconomyManager<DailyBonusManager>
    {
        private const string STORAGE_USAGE = "dailyBonus.usage";
        private static readonly long HOUR = TimeUtilsMS.hoursToMs(1);

        private static readonly int[] WEIGHTS = { 20, 20, 15, 15, 10, 10, 8, 2 };

        private readonly List<BonusGift> _sectors = new List<BonusGift>
        {
            new BonusGift { coins = 10 },
            new BonusGift { boosters = { { Booster.Bomb, 1 } } },
            new BonusGift { coins = 20 },
            new BonusGift { boosters = { { Booster.Stripes, 1 } } },
            new BonusGift { boosters = { { Booster.Start_Moves5, 1 } } },
            new BonusGift { coins = 50 },
            new BonusGift { boosters = { { Booster.Start_Super, 1 } } },
            new BonusGift { coins = 100, unlimitedLivesTime = HOUR, boosters = { { Booster.Bomb, 1 }, { Booster.Stripes, 1 }, { Booster.Start_BombStripe, 1 } } }
        };

        // When the last daily bonus was taken (0 if never).
        public long dailyBonusTimeUsage
        {
            get { return KeyValue.readLong(STORAGE_USAGE); }
        }

        public bool isDailyBonusTime()
        {
            return player.isDailyBonus && LevelManager.Instance.playerNextLevel >= GameStory.DailyBonus_MinNextLevel;
        }

        public int getDailyBonusSector()
        {
            int roll = Random.Range(0, 100);
            for (int sector = 0; sector < WEIGHTS.Length; sector++)
            {
                roll -= WEIGHTS[sector];
                if (roll < 0)
                    return sector;
            }
            return 0;
        }

        public BonusGift getSectorGift(int sector)
        {
            return sector >= 0 && sector < _sectors.Count ? _sectors[sector] : null;
        }

        public void getDailyBonusReward(BonusGift gift)
        {
            if (!isDailyBonusTime())
                return;
            KeyValue.writeLong(STORAGE_USAGE, TimeUtilsMS.Now);
            ApiPendingActions.Instance.addAction(new DailyBonusRewardAction { gift = gift });
            PushNotificationsManager.scheduleDailyBonusNotification();
        }
    }
}
