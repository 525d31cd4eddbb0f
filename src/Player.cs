/*
 * Holds the full state of the local player on top of the shared PlayerShort data: currencies,
 * remaining levels, boosters, payments, paid decor, event progress and social requests. fromJSON
 * and toJSON map each field to a JSON key that often differs from the field name, and the two
 * methods must stay in step. convertToLocalTime shifts the stored server timestamps onto the
 * device clock once, and isLocalTime records that this has already been done.
 */
using System.Collections.Generic;
using Sources.Builder;
using Sources.GameEvents.BonusCollection.Entities;
using Sources.Platform.Social;
using Sources.Platform.Social.Requests;
using Sources.World.Tasks;
using Sources.World.Tasks.Entities;

public class Player : PlayerShort {
    public int launch = 0;  //Время запуска приложения и получения игроком доступа к его уроню и бонусам. 
    public int coins = 0;
    public int crystals = 0;
    public int experience = 0;  // Количество опыта игрока. Используется для перехода на новые уровни

    /// <summary>
    /// Unlike the other lists, level starts with no value; fromJSON and createOfflinePlayer assign
    /// it.
    /// </summary>
    public List<int> level; // Список оставшихся уровней игрока 

    /// <summary>
    /// Persisted as "localTime"; once true, convertToLocalTime does nothing, so timestamps are
    /// never shifted twice.
    /// </summary>
    public bool isLocalTime = false;

    public List<int> boosters = new List<int>();
    public List<PendingPayment> pendingPayments = new List<PendingPayment>();
    public List<int> paymentHistory = new List<int>();
    
    public long lastPaymentDate = 0L;
    public List<int> paidDecor = new List<int>(); // Покупки декора за реальные деньги
    public List<TaskPaidDecorItem> newPaidDecor = new List<TaskPaidDecorItem>(); // Покупки декора за реальные деньги

    /// <summary>
    /// The start time is shifted by convertToLocalTime, but the duration is not, since it is a
    /// length rather than a point in time.
    /// </summary>
    public long unlimitedLifesStartTime = 0;  // Время начала действия неограниченного количества жизней
    public long unlimitedLifesDuration = 0;

    /// <summary>
    /// Filled from the "serverNow" key and not shifted by convertToLocalTime.
    /// </summary>
    public long lastUpdateTime = 0;
    public long created = 0;
    public long previousLaunch = 0;

    public int finishedDay = 0;
    public bool allowRewardedVideo = false;
    public bool isDailyBonus = false;

    public List<RequestInfo> requests = new List<RequestInfo>();
    public List<string> friends = new List<string>();

    public long piggyStart; // Время старта события "Копилка"
    public int piggyCoins; // Количество монет, заработанных в копилке ("Накоплено")
    public bool piggyFinished; // Завершилось ли событие "Копилка"
    public int piggyPass; // Прохождения события "Копилка"
    
    public int growUpEventLevel; // Текущий уровень в событии "Выход в люди"
    public long growUpEventStart; // Время старта события "Выход в люди"
    public int growUpEventGiftLevel; // Есть ли награда, по которой было показано окно приз фермы?

    public PlayerBonusCollection bonusCollection = new PlayerBonusCollection();

    public Player() : base() {
    }

    /// <summary>
    /// Lists read without a hasKey check are always replaced with whatever JSONArray returns for
    /// that key. newDecor, requests, friends and bonusCollection keep their current values when
    /// their key is absent.
    /// </summary>
    public override void fromJSON(JSONObject obj) {
        // The base class reads the id, names, builder and tasks first.
        base.fromJSON(obj);

        launch = obj.getInt("launch");

        crystals = obj.getInt("crystals");
        coins = obj.getInt("coins");
        experience = obj.getInt("experience");

        level = JSONArray.readInt(obj.getArray("level"));

        isLocalTime = obj.getBool("localTime");

        boosters = JSONArray.readInt(obj.getArray("booster"));
        pendingPayments = JSONArray.read<PendingPayment>(obj.getArray("pendingPayments"));
        paymentHistory = JSONArray.readInt(obj.getArray("paymentHistory"));
        paidDecor = JSONArray.readInt(obj.getArray("decor"));
        if (obj.hasKey("newDecor")) {
            newPaidDecor = TaskPaidDecorItem.readArray(obj.getArray("newDecor"));
        }

        unlimitedLifesStartTime = obj.getLong("ulives_st");
        unlimitedLifesDuration = obj.getLong("ulives");

        lastUpdateTime = obj.getLong("serverNow");
        created = obj.getLong("created");
        previousLaunch = obj.getLong("prev_launch");

        finishedDay = obj.getInt("day");

        allowRewardedVideo = obj.getBool("allowRewardedVideo");
        isDailyBonus = obj.getBool("isDailyBonus");

        lastPaymentDate = obj.getLong("lastPayment");

        if (obj.hasKey("requests")) {
            requests = JSONArray.read<RequestInfo>(obj.getArray("requests"));
        }

        if (obj.hasKey("friends")) {
            friends = JSONArray.readString(obj.getArray("friends"));
        }

        piggyStart = obj.getLong("piggyStart");
        piggyCoins = obj.getInt("piggyCoins");
        piggyFinished = obj.getBool("piggyFinished");
        piggyPass = obj.getInt("piggyPass");
        
        growUpEventLevel = obj.getInt("growUpEventLevel");
        growUpEventStart = obj.getLong("growUpEventStart");
        growUpEventGiftLevel = obj.getInt("growUpEventGiftLevel");


        if (obj.hasKey("bonusCollection")) {
            JSONObject bonus_collection = obj.getObject("bonusCollection");
            // A present but null "bonusCollection" leaves the existing collection in place.
            if (bonus_collection != null) {
                bonusCollection = JSONObject.read<PlayerBonusCollection>(bonus_collection);
            }
        }
    }

    /// <summary>
    /// Every key is written, including the optional ones, so a saved player always reloads through
    /// the hasKey branches.
    /// </summary>
    public override JSONObject toJSON() {
        JSONObject obj = base.toJSON();

        obj.set("crystals", crystals);
        obj.set("coins", coins);
        obj.set("experience", experience);

        obj.set("level", JSONArray.toArray(level));

        obj.set("launch", launch);

        obj.set("localTime", isLocalTime);

        obj.set("booster", JSONArray.toArray(boosters));
        obj.set("pendingPayments", JSONArray.toArray(pendingPayments));
        obj.set("paymentHistory", JSONArray.toArray(paymentHistory));
        obj.set("decor", JSONArray.toArray(paidDecor));
        obj.set("newDecor", TaskPaidDecorItem.toArray(newPaidDecor));

        obj.set("ulives_st", unlimitedLifesStartTime);
        obj.set("ulives", unlimitedLifesDuration);

        obj.set("serverNow", lastUpdateTime);
        obj.set("created", created);
        obj.set("prev_launch", previousLaunch);

        obj.set("day", finishedDay);
        obj.set("allowRewardedVideo", allowRewardedVideo);
        obj.set("isDailyBonus", isDailyBonus);

        obj.set("lastPayment", lastPaymentDate);
        obj.set("friends", JSONArray.toArray(friends));
        obj.set("requests", JSONArray.toArray(requests));
        obj.set("bonusCollection", bonusCollection.toJSON());

        obj.set("piggyStart", piggyStart);
        obj.set("piggyCoins", piggyCoins);
        obj.set("piggyFinished", piggyFinished);
        obj.set("piggyPass", piggyPass);
        
        obj.set("growUpEventLevel", growUpEventLevel);
        obj.set("growUpEventStart", growUpEventStart);
        obj.set("growUpEventGiftLevel", growUpEventGiftLevel);

        return obj;
    }

    /// <summary>
    /// Shifts by the offset between the two clocks: completed tasks, unlimited-lives start,
    /// created, previous launch, piggy and grow-up starts, builder and bonus collection.
    /// lastUpdateTime and lastPaymentDate are left as they are.
    /// </summary>
    public void convertToLocalTime(long serverTime, long localTime) {
        if (!isLocalTime) {
            isLocalTime = true;
            foreach (CompletedTask t in completedTasks) {
                // Null entries in completedTasks are skipped.
                if (t != null) {
                    t.convertToLocalTime(serverTime, localTime);
                }
            }

            unlimitedLifesStartTime = convertTime(unlimitedLifesStartTime, serverTime, localTime);

            created = convertTime(created, serverTime, localTime);
            previousLaunch = convertTime(previousLaunch, serverTime, localTime);

            piggyStart = convertTime(piggyStart, serverTime, localTime);
            growUpEventStart = convertTime(growUpEventStart, serverTime, localTime);

            builder.convertToLocalTime(serverTime, localTime);
            bonusCollection.convertToLocalTime(serverTime, localTime);
        }
    }

    /// <summary>
    /// Keeps each time the same distance from now. With server 1000, local 1600 and time 900, (900
    /// - 1000) + 1600 = 1500. A zero means unset and stays zero, so a real timestamp of 0 cannot be
    /// told apart from an unset one.
    /// </summary>
    public static long convertTime(long timeToConvert, long serverTime, long localTime) {
        if (timeToConvert == 0L) { // time not set
            return 0L;
        } else {
            return (timeToConvert - serverTime) + localTime;
        }
    }
}
