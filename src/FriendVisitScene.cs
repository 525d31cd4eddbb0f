/*
 * Shows a friend's farm as a scene. The static entry point builds a loading task whose open
 * callback calls init, which stores the friend, picks the friend-button state and logs the visit.
 * The scene's before-start task wires the signals, then runs a list that draws the friend's world
 * and fills the top panel. The add and delete handlers show a toast, set the layout to NoAction,
 * then call FriendsManager. The back button reopens level choice with the friends pop-up open.
 */
using System;
using Sources.Economics.Avatars.UI;
using Sources.Platform.Analytics;
using Sources.Platform.Social;
using Sources.World.Map.Viewer;
using Sources.DeveloperTools.StateLayout;
using UnityEngine;
using UnityEngine.Events;

public class FriendVisitScene : GameScene
{
    public class Params
    {
        public PlayerShort friend;
    }

    [StateLayoutEnum]
    public enum FriendsLayout
    {
        NoAction,
        AddFriend,
        DeleteFriend,
        AddFriendOverflow
    }

    public AudioClip Sound_Background;

    /// <summary>
    /// Set only in init. Every handler and loading step reads _params.friend, so init must run
    /// before any of them.
    /// </summary>
    [NonSerialized]
    public Params _params;

    [Header("TopPanel")]
    public GGButton backButton;
    public CandyLabel friendName;
    public PlayerAvatarViewer friendAvatar;

    public UIPanel UIZone;
    
    [Header("Map")]
    public WorldRenderer worldRenderer;
    public Sources.DeveloperTools.StateLayout.StateLayout addFriendLayout;
    public GGButton buttonAddFriend;
    public GGButton buttonAddFriendOverflow;
    public GGButton buttonDeleteFriend;

    private void init(Params args)
    {
        _params = args;
        initFriendState();
        AnalyticsManager.Instance.logSocialEvent(SocialAnalyticsEvents.VisitFriendFarm);
    }

    protected override void onSetSceneDepth(int depth)
    {
        // The panel sits two depth steps above the depth the scene is given.
        UIZone.depth = depth + 2;
    }

    private void connectSignals()
    {
        signalOnPopUpOpened.AddListener(worldRenderer.onWindowOpened);
        buttonAddFriend.signalOnClick.AddListener(onAddFriend);
        buttonAddFriendOverflow.signalOnClick.AddListener(onAddFriendOverflow);
        buttonDeleteFriend.signalOnClick.AddListener(onDeleteFriend);
    }

    
    /// <summary>
    /// The checks run in priority order. If a friend can be deleted, delete is shown even if adding
    /// is also possible. The overflow state is reached only when neither plain delete nor add is
    /// allowed, and NoAction covers every remaining case.
    /// </summary>
    private void initFriendState()
    {
        if (FriendsManager.Instance.canDeleteFriend(_params.friend))
        {
            addFriendLayout.setState(FriendsLayout.DeleteFriend);
            return;
        }
        
        if (FriendsManager.Instance.canAddFriend(_params.friend))
        {
            addFriendLayout.setState(FriendsLayout.AddFriend);
            return;
        }
        
        if (FriendsManager.Instance.canAddFriendIfHasSlots(_params.friend))
        {
            addFriendLayout.setState(FriendsLayout.AddFriendOverflow);
            return;
        }
        
        addFriendLayout.setState(FriendsLayout.NoAction);
    }

    private void hideFriendsButton()
    {
        addFriendLayout.setState(FriendsLayout.NoAction);
    }
    
    private void onAddFriend()
    {
        showToast(Translation._("Your invitation has been sent"));
        // The layout moves to NoAction before the request is sent, so the add button is hidden for
        // the rest of the visit.
        hideFriendsButton();
        FriendsManager.Instance.sendFriendRequest(_params.friend);
    }
    
    private void onAddFriendOverflow()
    {
        // Only a toast is shown here. The layout is left unchanged, so the overflow button stays
        // visible.
        showToast(Translation._("You have reached maximum friends limit"));
    }

    private void onDeleteFriend()
    {
        showToast(Translation._("You are not friends any more"));
        hideFriendsButton();
        FriendsManager.Instance.deleteFriend(_params.friend);
    }

    private LoadingTask getDrawWorldTask()
    {
        return worldRenderer.getDrawAllWorldLoadingTask(new FriendWorldStateInfo(_params.friend));
    }
    
    private void initButtons()
    {
        backButton.signalOnClick.AddListener(onBackClick);
        friendName.text = _params.friend.friendName;
        friendAvatar.changeAvatar(_params.friend);
    }

    private void onBackClick()
    {
        LevelManager.Instance.openChooseLevelScene(new ChooseLevelScene.Params {openFriendsPopUp = true});
    }
    
    private LoadingTask getInitButtonsTask()
    {
        return LoadingTaskSimple.create(callback =>
        {
            initButtons();
            callback();
        });
    }

    protected override LoadingTask getBeforeStartLoadingTask()
    {
        // Listeners are added here, not in init, so each before-start run adds them once.
        connectSignals();
        LoadingTaskList taskList = new LoadingTaskList();

        taskList.addTask(getDrawWorldTask(), 90);
        // The button task fills the name label and avatar and calls its callback straight away.
        taskList.addTask(getInitButtonsTask(), 10);
        return taskList;
    }

    protected override void onStartFullyVisible()
    {
        SoundManager.playBackgroundMusic(Sound_Background);
    }

    protected override void onBeforeDestroy()
    {
        // Tears down the world drawn by getDrawWorldTask.
        worldRenderer.destroyCompletely();
    }

    private static LoadingTask getLoadingTask(Params args, Callback<FriendVisitScene> sceneCallback = null)
    {
        return GameScene.getOpenSceneLoadingTask<FriendVisitScene>("FriendVisitScene",
            scene =>
            {
                scene.init(args);
                // The optional callback runs only after init has set up the scene.
                sceneCallback?.Invoke(scene);
            }, null);
    }

    public static void openVisitFriend(Params args)
    {
        // Opens the scene with no extra scene callback.
        LoadingScene.executeLoadingTaskInteractive(getLoadingTask(args), null);
    }
}
