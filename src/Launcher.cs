/*
 * Awake does the process-wide startup and then destroys its own game object. It starts the
 * Firebase dependency check on a coroutine and runs the one-time game config, which sets frame
 * rate, sleep, log and key prefix, limits resolution, seeds Random, sets up social and calls
 * LoadGame.loadGame and SolverApi.init. It then subscribes to push messaging events. Separately,
 * getLoadingTask returns a task that, on its first run, waits for ApiUserId.init and then spreads
 * basicInitSteps over several frames before calling back. Later runs call back at once. Two static
 * flags, _ininted and initMade, guard these two paths independently.
 */
using Firebase.Messaging;
using Sources.Platform.Analytics;
using System.Collections;
using UnityEngine;

public class Launcher : MonoBehaviour
{
    public static bool disableCameras = false;

    /// <summary>
    /// Static, so it outlives the destroyed Launcher object; a second Launcher's Awake skips
    /// initGameConfig.
    /// </summary>
    static bool _ininted = false;

    static void initGame()
    {
        if (_ininted)
            return;
        _ininted = true;
        initGameConfig();
    }

	/// <summary>
	/// Set before ApiUserId.init finishes, so a later run of the loading task during that wait gets
	/// its callback at once.
	/// </summary>
	static bool initMade = false;

    static IEnumerator initFirebase()
    {
        // Waits one frame before starting the check.
        yield return null;
        Debug.Log("[Firebase] CheckAndFixDependenciesAsync");
        try {
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                Debug.Log("[Firebase] CheckAndFixDependenciesAsync result");
                var dependencyStatus = task.Result;
                bool ready = false;
                // onSdkReady gets true only for Available; any other status is logged as an error
                // and passes false.
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    Debug.Log("[Firebase] Firebase is ready to use");
                    ready = true;
                }
                else
                {
                    Debug.LogError(string.Format("[Firebase] Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                }

                Statistics2_Firebase.onSdkReady(ready);
            });
        } catch (System.Exception e) {
            Debug.LogError(e);
        }
    }

    static void initPushNotifications() {
        Debug.Log("[PushNotifications] initPushNotifications");
        MireRaNative native = MireRaNative.Instance;
        try {
            // Both handlers are static, so the subscriptions stay valid after this object is
            // destroyed.
            FirebaseMessaging.TokenReceived += onTokenReceived;
            FirebaseMessaging.MessageReceived += onMessageReceived;
        } catch (System.Exception e) {
            Debug.LogError(e);
        }
    }

    static void onTokenReceived(object sender, TokenReceivedEventArgs token) {
        Debug.Log("[PushNotifications] Received Registration Token");
        MireRaNative.Instance.setPushNotificationToken(token.Token);
    }

    static void onMessageReceived(object sender, MessageReceivedEventArgs e) {
        Debug.Log("[PushNotifications] Received a new message from: " + e.Message.From);
    }

    void Awake() {
        disableCameras = true;
        // Started through EachSecond rather than this component, whose game object is destroyed at
        // the end of Awake.
        EachSecond.startCoroutine(initFirebase());
        initGame();
        initPushNotifications();

        // Only the object goes; static flags and event subscriptions remain.
        GameObject.Destroy (gameObject);
	}

    static void limitMaxResoultion()
    {
        int currentWidth = Screen.currentResolution.width;
        int currentHeight = Screen.currentResolution.height;
        // Either side at 2000 or more halves both in fullscreen, e.g. 2560x1440 becomes 1280x720,
        // while 1920x1080 is left as is.
        if (currentWidth >= 2000 || currentHeight >= 2000)
            Screen.SetResolution(currentWidth / 2, currentHeight / 2, true);
    }

    static void initGameConfig()
	{
        SafeAreaScreen.setFPS (60);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Plain Log messages drop their stack trace; warnings and errors keep theirs.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);

        KeyValue.setPrefix(GameConfig.GameId);

        limitMaxResoultion();

        // The cast keeps only the low 32 bits of the tick count.
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);

		// Social must be set up before loadGame starts the loading scene and auth.
		configureSocial ();
        LoadGame.loadGame();
        SolverApi.init();
    }

    static void configureMatch3()
    {
        Match3Config.init();
    }

    static void configureGameTranslation()
    {
        var tr = Translation.Instance;
        tr.setSupportedLanguages(new System.Collections.Generic.List<string>(){
            "en",
            "ru",
            "de",
            "fr",
            "es",
            "pt",
            "it",
            "ja",
            "zh_CN"
        });
        // Maps unsupported codes to supported ones, e.g. "uk" is served as "ru" and "zh_TW" as
        // "zh_CN".
        tr.setLanguageSynonims(new System.Collections.Generic.Dictionary<string, string>() {
            { "ca", "es" },
            { "zh_TW", "zh_CN" },
            { "zh", "zh_CN" },
            { "uk", "ru" }
        });
        tr.defaultLanguage = "en";
        tr.init();
    }

    static void configureSocial()
	{
		var facebook_params = new FacebookParams ();
        facebook_params.appPrefix = GameConfig.FacebookAppPrefix;
		facebook_params.friendPhotoSize = "250";

		var social = new FacebookSocial (facebook_params);

		Social.init (social);

	}

    static IEnumerator basicInitSteps(CallbackVoid callback)
    {
        // Runs inside the ApiUserId.init callback, so the device id is available to key the
        // secured store.
        SecuredKeyValue.init(ApiUserId.getUserDeviceId());
        Sources.Backend.PendingActions.ApiPendingActions.Instance.init ();
        // Each yield spreads the following step onto a later frame.
        yield return null;

        SessionManager.init();
        yield return null;

        configureGameTranslation();

        yield return null;

        SoundManager.Instance.onLaunch();
        
        configureMatch3 ();
        
        yield return null;

        LoadGame.initStatistics();
        FirstSession.init();

        // Logged only after FirstSession.init and statistics providers are set up.
        FirstSession.logFirstSessionStep(FirstSessionEvent.OpenGame);

        yield return null;
        
        // Reached only after every step above, so the loading task completes after all of them.
        callback.Invoke();
    }

    public static LoadingTask getLoadingTask()
    {
        return LoadingTaskSimple.create((callback) =>
        {
            if (initMade)
            {
                callback.Invoke();
            }
            else
            {
                initMade = true;
                ApiUserId.init(() => {
                    EachSecond.startCoroutine(basicInitSteps(callback));
                } );
            }
        });

    }
}
