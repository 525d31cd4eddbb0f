/*
 * A scene opens in steps. OpenSceneTask.start sets the static _opening and loads the Unity scene
 * additively, and the new GameScene's Awake finds _opening and links itself to the task. When the
 * load completes, the task reports 20 percent, hands the scene to the caller and runs the scene's
 * own before-start task for the rest. Only then does it swap the scene in as active and report
 * 100. Depths come from one static counter shared by all layers.
 */
using System.Collections.Generic;
using Sources.Economics.Boosters.Routes;
using Sources.Economics.Coins.Routes;
using Sources.Economics.Crystals.Routes;
using Sources.Economics.Lives.Routes;
using Sources.Economics.Transactions.Routes;
using UnityEngine;
using UnityEngine.SceneManagement;

// The base of every scene: it is opened by name through getOpenSceneLoadingTask, which loads the
// Unity scene, hands the scene to the caller, runs the scene's own loading task and then replaces
// the scene shown before. Pop-ups register with the scene that they are opened on.
public class GameScene : ISceneLayer
{
    public delegate void Callback<T>(T scene) where T : GameScene;

    private const int DEPTH_STEP = 10;

    private static GameScene _activeScene;
    private static int _lastDepth;
    /// <summary>
    /// Set only while a load runs; Awake reads it, which links each GameScene to the task that
    /// loaded it.
    /// </summary>
    private static OpenSceneTask _opening;

    public LoadingOverlay loading;
    public Sources.Utilities.ToastViewer.ToastViewer toastViewer;

    [System.NonSerialized]
    public SignalVoid signalOnPopUpOpened = new SignalVoid();

    public PaymentRoute paymentRoute;
    public ProcessPendingPaymentsRoute processPendingPaymentsRoute;
    public BuyInnerProductRoute buyInnerProductRoute;
    public BuyBoosterRoute buyBoosterRoute;
    public BuyCoinsRoute buyCoinsRoute;
    public BuyCrystalsRoute buyCrystalsRoute;
    public LivesRoute livesRoute;

    private readonly List<PopUp> _popUps = new List<PopUp>();
    private BlockGUI _block;
    private bool _isActive;

    public static GameScene activeScene
    {
        get { return _activeScene; }
    }

    // Every read takes a new depth; a layer may use up to DEPTH_STEP - 1 depths above its own.
    public static int NextDepth
    {
        get
        {
            // Starting from 0, reads give 10, 20, 30; nothing here resets the counter, and the
            // 90000th read reaches TopDepth.
            _lastDepth += DEPTH_STEP;
            return _lastDepth;
        }
    }

    public static int TopDepth
    {
        get { return 900000; }
    }

    public static int TopMostDepth
    {
        get { return 1000000; }
    }

    public bool isActive
    {
        get { return _isActive; }
    }

    protected void Awake()
    {
        paymentRoute = new PaymentRoute(this);
        processPendingPaymentsRoute = new ProcessPendingPaymentsRoute(this);
        buyInnerProductRoute = new BuyInnerProductRoute(this);
        buyBoosterRoute = new BuyBoosterRoute(this);
        buyCoinsRoute = new BuyCoinsRoute(this);
        buyCrystalsRoute = new BuyCrystalsRoute(this);
        livesRoute = new LivesRoute(this);

        // Without an opening task the scene neither gets onAwake nor becomes active, though the
        // routes above are still made.
        if (_opening == null)
        {
            // Opened by itself rather than by the game: the game starts from its launcher.
            if (shouldStartFromLaunch())
            {
                Destroy(gameObject);
                new GameObject("Launcher").AddComponent<Launcher>();
            }
            return;
        }
        // If the loaded Unity scene holds several GameScenes, the task uses the last one to wake.
        _opening.scene = this;
        onAwake();
    }

    public void registerPopUp(PopUp popUp)
    {
        _popUps.Add(popUp);
    }

    public void unregisterPopUp(PopUp popUp)
    {
        _popUps.Remove(popUp);
    }

    public void showToast(string text)
    {
        toastViewer.showToast(text);
    }

    public void blockScene()
    {
        // A repeat call reuses the existing BlockGUI; after unblockScene, the next call makes a
        // new one.
        if (_block == null)
            _block = new BlockGUI(gameObject);
        else
            _block.blockLayer(gameObject);
    }

    public void unblockScene()
    {
        if (_block != null)
        {
            _block.unblockGUI();
            _block = null;
        }
    }

    protected virtual void onAwake()
    {
    }

    protected virtual LoadingTask getBeforeStartLoadingTask()
    {
        return null;
    }

    protected virtual void onSetSceneDepth(int depth)
    {
    }

    protected virtual void onStartBeforeVisible()
    {
    }

    protected virtual void onStartFullyVisible()
    {
    }

    protected virtual void onBeforeDestroy()
    {
    }

    public virtual bool shouldStartFromLaunch()
    {
        return true;
    }

    private void replaceActiveScene(GameScene sceneToReplace)
    {
        // With no scene given, the current active one is replaced; a scene never replaces itself.
        GameScene previous = sceneToReplace ?? _activeScene;
        if (previous != null && previous != this)
        {
            previous._isActive = false;
            previous.onBeforeDestroy();
            // A copy is iterated so the loop still holds if popups unregister while being
            // destroyed; null entries are popups already gone.
            foreach (PopUp popUp in previous._popUps.ToArray())
            {
                if (popUp != null) Destroy(popUp.gameObject);
            }
            previous._popUps.Clear();
            Scene previousScene = previous.gameObject.scene;
            // A separate Unity scene is unloaded whole; when both share one Unity scene, only the
            // previous scene's object is destroyed.
            if (previousScene.IsValid() && previousScene != gameObject.scene)
                SceneManager.UnloadSceneAsync(previousScene);
            else
                Destroy(previous.gameObject);
        }

        // The order matters: the depth is set before onStartBeforeVisible, and isActive turns true
        // only after it returns.
        _activeScene = this;
        myDepth = NextDepth;
        onSetSceneDepth(myDepth);
        onStartBeforeVisible();
        _isActive = true;
    }

    public static LoadingTask getOpenSceneLoadingTask<T>(string sceneName, Callback<T> onReady, GameScene sceneToReplace = null) where T : GameScene
    {
        // The cast throws if the loaded scene's GameScene is not a T; onReady may be null.
        return new OpenSceneTask(sceneName, scene => onReady?.Invoke((T)scene), sceneToReplace);
    }

    private class OpenSceneTask : LoadingTask
    {
        private const int SCENE_LOAD_PERCENTS = 20;

        private readonly string _sceneName;
        private readonly Callback<GameScene> _onReady;
        private readonly GameScene _sceneToReplace;
        public GameScene scene;

        public OpenSceneTask(string sceneName, Callback<GameScene> onReady, GameScene sceneToReplace)
        {
            _sceneName = sceneName;
            _onReady = onReady;
            _sceneToReplace = sceneToReplace;
        }

        public void prepare()
        {
        }

        public void start(CallbackPercents percents, CallbackVoid callback)
        {
            _opening = this;
            AsyncOperation operation = SceneManager.LoadSceneAsync(_sceneName, LoadSceneMode.Additive);
            operation.completed += op => onSceneLoaded(percents, callback);
        }

        private void onSceneLoaded(CallbackPercents percents, CallbackVoid callback)
        {
            // Cleared only if no later task has taken the slot, so a newer opening is not lost.
            if (_opening == this) _opening = null;
            // Without a scene the callback still runs, but no 100 percent is reported and the
            // active scene stays.
            if (scene == null)
            {
                Debug.LogError("[GameScene] scene " + _sceneName + " holds no GameScene");
                callback();
                return;
            }
            percents(SCENE_LOAD_PERCENTS);
            _onReady(scene);

            LoadingTask beforeStart = scene.getBeforeStartLoadingTask();
            if (beforeStart == null)
            {
                finish(percents, callback);
                return;
            }
            beforeStart.prepare();
            // The inner task's 0 to 100 maps onto 20 to 100: for example, 50 becomes 20 + 50 * 80
            // / 100 = 60.
            beforeStart.start(
                p => percents(SCENE_LOAD_PERCENTS + p * (100 - SCENE_LOAD_PERCENTS) / 100),
                () => finish(percents, callback));
        }

        private void finish(CallbackPercents percents, CallbackVoid callback)
        {
            scene.replaceActiveScene(_sceneToReplace);
            percents(100);
            callback();
            // Deferred by one frame, and skipped if the scene was destroyed or deactivated
            // meanwhile.
            EachSecond.onNextFrame(() =>
            {
                if (scene != null && scene.isActive) scene.onStartFullyVisible();
            });
        }
    }
}
