/*
 * Takes the game from the loading scene to its first playable scene and holds the per-login and
 * per-process setup. loadGame makes an instance that runs the loading-scene task;
 * onLoadingSceneReady stores the scene, and when the task ends startLoading begins auth with a
 * task opening either a tutorial redirect or the level chooser. getInitGameTask wraps
 * initLoadedGame, which runs onlyOnceEarly, eachLogin and onlyOnce around the shared _has_inited
 * flag, then logs launch params and handles notifications. eachLogin sets _gameReady, which
 * IsGameReady reports.
 */
using Sources.api.entities;
using Sources.Economics;
using Sources.Economics.Boosters;
using Sources.Economics.Coins;
using Sources.Economics.Crystals;
using Sources.Economics.DailyBonus;
using Sources.Economics.Experience;
using Sources.Economics.GrowUpEvent;
using Sources.Economics.Lives;
using Sources.Economics.PiggyEvent;
using Sources.Economics.Sales;
using Sources.Economics.Transactions;
using Sources.GameEvents.BonusCollection;
using Sources.Platform.Ads;
using Sources.Platform.Analytics;
using Sources.Platform.Pushes;
using Sources.Platform.Pushes.Routes;
using Sources.Platform.Social;
using Sources.Platform.Social.Requests;
using Sources.World;
using Sources.World.Tasks;
using Sources.Builder;
using UnityEngine;

public class LoadGame
{
    /// <summary>
    /// Null until the loading-scene task reports the scene; startLoading hands it to auth.
    /// </summary>
    LoadingScene _loading;

    public void start() {
        LoadingTask task = LoadingScene.getLoadingTask(onLoadingSceneReady);

        // onSceneLoaded, and with it auth, runs only after the loading task completes.
        LoadingTaskExecutor.execute(task, onSceneLoaded);
	}

    public void onLoadingSceneReady(LoadingScene scene)
    {
        _loading = scene;
    }

    public void onSceneLoaded() {
        startLoading();
    }

    #region Auth

    public static LoadingTask getOpenFirstSceneTask()
    {
        // Passes the factory itself rather than calling it here.
        return new LoadingTaskDelayed(createOpenFirstSceneTask);
    }

    static LoadingTask createOpenFirstSceneTask() {
        // A tutorial redirect, when not null, replaces the level chooser.
        LoadingTask redirectTask = TutorialManager.redirectOnStart ();
        if (redirectTask != null)
            return redirectTask;

        ChooseLevelScene.Params chooseLevelParams = new ChooseLevelScene.Params();

        return ChooseLevelScene.getLoadingTask(chooseLevelParams);
    }

    void startLoading() {
        ApiAuth.Instance.startAuth(_loading, getOpenFirstSceneTask(), () => {});
    }

    #endregion

    static LoadGame _instance;
    /// <summary>
    /// Guards onlyOnceEarly and onlyOnce; eachLogin runs on every call of initLoadedGame.
    /// </summary>
    static bool _has_inited = false;
    static bool _gameReady = false;

    public static void loadGame() {
        _instance = new LoadGame ();
		_instance.start ();
	}

	public static bool IsGameReady() {
        return _gameReady;
	}

	/// <summary>
	/// Managers are initialised in this fixed order before the current player is read for
	/// analytics.
	/// </summary>
	static void eachLogin()
	{
        LifeManager.Instance.init();
        CrystalsManager.Instance.init();
        CoinsManager.Instance.init();
        PiggyEventManager.Instance.init();
        ExperienceManager.Instance.init();
        PaymentsManager.Instance.init();
        BoosterManager.Instance.init();
        RequestsManager.Instance.init();
        DailyBonusManager.Instance.init();
        SaleManager.Instance.init();
        GrowUpEventManager.Instance.init();
        BonusCollectionManager.Instance.init();

        ApiLevel.Instance.init();
        TaskManager.Instance.init ();

        Player player = Api.Instance.currentPlayer;
        BuilderManager.Instance.init();

        Statistics2.UserData userData = new Statistics2.UserData();
        userData.playerId = player.playerId;
        // Reported level is one past the stored level list, e.g. 12 entries give level 13.
        userData.level = player.level.Count + 1;
        userData.launch = player.launch;
        Statistics2.setPlayerContext(userData, GameConfig.versionData); 

        AnalyticsManager.Instance.init();

        // Set last, after every manager and analytics init above.
        _gameReady = true;
	}

    static void onlyOnceEarly()
    {
        PricelistManager.Instance.init();        
        ProductId.init();
    }

    static void onlyOnce()
	{
        RewardedAds.Instance.init(GameConfig.IronSourceId);
        
        // Re-sends a push token received before this point.
        if (!string.IsNullOrEmpty(MireRaNative.pushToken))
            MireRaNative.Instance.setPushNotificationToken(MireRaNative.pushToken);

        PushPermissionRoute.onLaunch();
    }

    public static void initStatistics() {
        Statistics2.VersionData versionData = GameConfig.versionData;
        // The log provider and version line exist only in debug builds.
        if (Debug.isDebugBuild) {
            Statistics2.addProvider(new Statistics2_Log());
            Debug.Log("[Statistics2] Game Version: " + versionData.buildVersion);
        }

        Statistics2.addProvider(new Statistics2_Facebook());
        
        // DevToDev is skipped in the iOS simulator.
        if (!MireRaNative.isInIosSimulator) {
            Statistics2.addProvider(new Statistics2_DevToDev(GameConfig.DevToDev_AppId, GameConfig.DevToDev_Key, versionData.buildVersion));
        }

        Statistics2.addProvider(new Statistics2_UnityAnalytics());
        Statistics2.addProvider(new Statistics2_Firebase());
        
        // Called after every provider is added.
        Statistics2.init(versionData);
    }

    public static string getGameVersion() {
        string version = Application.version;
        // Keeps at most 8 characters, e.g. "1.23.4567-beta" becomes "1.23.456".
        if (version.Length > 8) {
            version = version.Substring(0, 8);
        }
        return version;
    }

    static void initLoadedGame(CallbackVoid callback) {
        // First call: onlyOnceEarly, eachLogin, then the flag is set and onlyOnce runs; later
        // calls run eachLogin only.
        if (!_has_inited) {
            onlyOnceEarly();
        }

        eachLogin();

        if (!_has_inited) {
            _has_inited = true;
            onlyOnce();
        }

        logLaunchParams();
        PushNotificationsManager.scheduleNotificationsOnAppLaunch();
        cancelDay1NotificationIfNecessary();

        callback.Invoke();
	}

    static void logLaunchParams() {
        string launchParams = MireRaNative.launchParams;
        // No launch params means nothing is logged.
        if (string.IsNullOrEmpty(launchParams)) {
            return;
        }
        JSONObject obj = new JSONObject(launchParams);
        // Only params holding both pushTypeId and variantId count as an open from a push
        // notification.
        if (obj.hasKey("pushTypeId")
            && obj.hasKey("variantId")) {
                PushNotification push = new PushNotification();
                NotificationContent content = new NotificationContent();
                push.fromJSON(obj);
                content.fromJSON(obj);
                push.addContent(content);
                AnalyticsManager.Instance.logOpenAppFromPushNotification(push);
        }
    }

    static void cancelDay1NotificationIfNecessary() {
        long now = TimeUtilsMS.Now;
        // 25 hours in milliseconds (90,000,000) after the daily bonus time; e.g. 10 hours after
        // it, "day1" is cancelled when the next level is above 20.
        long notificationSchedule = DailyBonusManager.Instance.dailyBonusTimeUsage + 25L * 60 * 60 * 1000;
        if (now < notificationSchedule
            && LevelManager.Instance.playerNextLevel > 20 /* kind of flag for veteran player = before notifications release */) {
            PushNotificationsManager.cancelNotification("day1");
        }
    }

    // call it on the loading screen to sync it with asset bundles
    public static LoadingTask getInitGameTask() {
        return LoadingTaskSimple.create(initLoadedGame);
    }

    public static LoadingTask getPrefabLoadingTask() {
        return new LoadingTaskCoroutineSimple(loadPrefabAsync);
    }

    static System.Collections.IEnumerator loadPrefabAsync(CallbackPercents progress) {
        // Loads the prefab named "LoadPrefabsBeforeGame" from Resources without blocking, then
        // instantiates it.
        ResourceRequest request = Resources.LoadAsync<GameObject>("LoadPrefabsBeforeGame");
        yield return request;
        if (request != null) {
            GameObject asset = request.asset as GameObject;
            GameObject.Instantiate(asset);
        }
    }
}
