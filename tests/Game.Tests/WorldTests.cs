namespace Game.Tests;

using System.Collections.Generic;
using MireRa.DeveloperTools.CustomDictionaries;
using Sources.Backend.PendingActions;
using Sources.Builder;
using Sources.Builder.Fields.Rendering;
using Sources.PopUps.ChooseDecorPopUp;
using Sources.PopUps.TaskPopUp;
using Sources.World.Dialogs.DeveloperTools;
using Sources.World.Dialogs.Entities;
using Sources.World.Dialogs.Viewer;
using Sources.World.Map.Config;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.Viewer;
using Sources.World.Map.Walking;
using Sources.World.Tasks;
using Sources.World.Tasks.PendingActions;
using Sources.World.Tasks.Routes;
using UnityEngine;
using Xunit;

// Issue 9: the farm map drawn from the world data, taps, tasks and days, dialogs and walking heroes, on a local player.
public class WorldTests : GameTestBase
{
    protected Player player;

    public WorldTests()
    {
        Translation.Instance.setSupportedLanguages(new List<string> { "en" });
        SecuredKeyValue.init("world-tests");
        Api.relogin();
        ApiPendingActions.Instance.init();
        player = new Player { coins = 100, level = new List<int>(), created = TimeUtilsMS.Now, isLocalTime = true, nickname = "Ann" };
        for (int i = 0; i < 5; i++)
            player.level.Add(10);
        Api.Instance.currentPlayer = player;
        // What Api's loading does: the prefabs loaded before the game, the world data and the rules.
        var loading = new LoadingTaskList();
        loading.addTask(LoadGame.getPrefabLoadingTask(), 1);
        loading.addTask(WorldHolder.Instance.getLoadingTask(), 1);
        loading.addTask(RulesManager.Instance.getLoadingTask(), 1);
        bool loaded = false;
        LoadingTaskExecutor.execute(loading, () => loaded = true);
        Assert.True(Engine.RunUntil(() => loaded, 300));
        Engine.Run(2);
        TaskManager.Instance.init();
        BuilderManager.Instance.init();
    }

    private void done(int taskId, int serverId = 0)
    {
        player.completedTasks.Add(new CompletedTask { taskId = taskId, serverId = serverId, endTime = TimeUtilsMS.Now - 1000 });
    }

    // The hero prefabs and dialog portraits that the inspector fills in MapConfig_Heroes and MDialogHerosHolder.
    private static void addHeroPrefabs()
    {
        MapConfig.Instance.heroes.dictionary["Alice"] = Resources.Load<AliceHero3D>("Alice").gameObject;
        var portrait = Resources.Load<MDialogHero>("alice");
        portrait.heroName = "Alice";
        portrait.mapHeroID = "Alice";
        Object.FindObjectOfType<MDialogHerosHolder>().heroesMap.GetComponent<PrefabDictionaryBuilder_GameObject>()
            .dictionary.dictionary["alice"] = portrait.gameObject;
    }

    private static ChooseLevelScene openMap()
    {
        ChooseLevelScene opened = null;
        bool ready = false;
        LoadingTaskExecutor.execute(ChooseLevelScene.getLoadingTask(new ChooseLevelScene.Params(), s => opened = s), () => ready = true);
        Assert.True(Engine.RunUntil(() => ready, 600));
        Engine.Run(2);
        return opened;
    }

    private static T find<T>() where T : Object
    {
        Engine.Run(5);
        return Object.FindObjectOfType<T>();
    }

    private static void close(PopUp popUp)
    {
        popUp.hide();
        Engine.Run(60);
    }

    // Taps through a big dialog until it ends.
    private static void readDialog(MainDialogViewer viewer, System.Func<bool> ended)
    {
        for (int i = 0; i < 100 && !ended(); i++)
        {
            Engine.Run(30);
            viewer.buttonSkip.signalOnClick.Invoke();
        }
        Assert.True(ended());
    }

    private static List<PendingAction> queued()
    {
        return ApiPendingActions.Instance.takePendingActions();
    }

    [Fact]
    public void TheFarmIsDrawnFromTheCompletedTasksForThePlayerAndForAFriend()
    {
        done(1);
        var scene = openMap();
        WorldRenderer map = scene.worldRenderer;

        Assert.Equal("clean", map.world.stateGroups["loc1-yard"].currentState);
        Assert.Equal("default", map.world.stateGroups["loc1-fence"].currentState);
        Assert.NotNull(map.getIsoById("barn").objectTransform.clickActionCache);
        Assert.Equal(4, map.renderedBuildings.FindAll(b => b is FieldBuilding).Count);
        Assert.True(map.getIsoById("orders").is_black);
        Assert.False(map.getIsoById("barn").is_black);

        var friend = new PlayerShort { playerId = "friend", nickname = "Bob", farmName = "Bob's farm" };
        friend.completedTasks.Add(new CompletedTask { taskId = 2, endTime = TimeUtilsMS.Now - 1000 });
        FriendVisitScene.openVisitFriend(new FriendVisitScene.Params { friend = friend });
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<FriendVisitScene>() != null
            && Object.FindObjectOfType<FriendVisitScene>().worldRenderer.world != null, 900));
        WorldRenderer friendMap = Object.FindObjectOfType<FriendVisitScene>().worldRenderer;

        Assert.Equal("repaired", friendMap.world.stateGroups["loc1-fence"].currentState);
        Assert.Equal("default", friendMap.world.stateGroups["loc1-yard"].currentState);
        Assert.Null(friendMap.getIsoById("barn").objectTransform.clickActionCache);
    }
}
