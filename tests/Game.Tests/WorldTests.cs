/*
 * Integration tests for the farm map, driven through simulated taps, button signals and engine
 * frames. Before each test the constructor sets a local player on Api and runs the loading tasks
 * for prefabs, world data and rules. TaskManager and BuilderManager are initialised only after
 * loading reports completion and two more frames have run. Each test then changes the player,
 * opens the map scene through its loading task and checks world state groups, coins, task manager
 * state or the pending server actions. The last test is a plain graph check with no scene.
 */
namespace Game.Tests;

using System.Collections.Generic;
using System.Linq;
using MireRa.DeveloperTools.CustomDictionaries;
using Sources.Backend.PendingActions;
using Sources.Builder;
using Sources.Builder.Fields.Rendering;
using Sources.PopUps.ChooseDecorPopUp;
using Sources.PopUps.TaskPopUp;
using Sources.World.Dialogs.DeveloperTools;
using Sources.World.Dialogs.Entities;
using Sources.World.Dialogs.Viewer;
using Sources.World.Map.Butterflies;
using Sources.World.Map.Config;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.MainCharacters.Actions;
using Sources.World.Map.Viewer;
using Sources.World.Map.Walking;
using Sources.World.Tasks;
using Sources.World.Tasks.PendingActions;
using Sources.World.Tasks.Routes;
using UnityEngine;
using Xunit;

// The farm map drawn from the world data, taps, tasks and days, dialogs and walking heroes, on a local player.
public class WorldTests : GameTestBase
{
    /// <summary>
    /// The player shared by the constructor and every test; tests change its completed tasks, level
    /// list, finished day or pet name before calling openMap.
    /// </summary>
    protected Player player;

    public WorldTests()
    {
        Translation.Instance.setSupportedLanguages(new List<string> { "en" });
        SecuredKeyValue.init("world-tests");
        Api.relogin();
        ApiPendingActions.Instance.init();
        player = new Player { coins = 100, level = new List<int>(), created = TimeUtilsMS.Now, isLocalTime = true, nickname = "Ann" };
        // The star tests change this five-entry list: one clears it and expects the stars pop-up,
        // another adds two more entries before buying paid decor.
        for (int i = 0; i < 5; i++)
            player.level.Add(10);
        Api.Instance.currentPlayer = player;
        // What Api's loading does: the prefabs loaded before the game, the world data and the rules.
        var loading = new LoadingTaskList();
        loading.addTask(LoadGame.getPrefabLoadingTask(), 1);
        loading.addTask(WorldHolder.Instance.getLoadingTask(), 1);
        loading.addTask(RulesManager.Instance.getLoadingTask(), 1);
        bool loaded = false;
        // The executor calls back once all three tasks are done; RunUntil is given a 300-frame
        // limit, and Assert.True fails the constructor if loaded is still false then.
        LoadingTaskExecutor.execute(loading, () => loaded = true);
        Assert.True(Engine.RunUntil(() => loaded, 300));
        Engine.Run(2);
        TaskManager.Instance.init();
        BuilderManager.Instance.init();
        Random.InitState(9); // the heroes' idle walks and the butterflies repeat from run to run
        WorldHerosController.isTurnedOff = false;
    }

    /// <summary>
    /// Records the task as completed a second in the past; serverId carries a chosen variant, as in
    /// the decor test where done(3, 2) draws the bench as bench-iron.
    /// </summary>
    private void done(int taskId, int serverId = 0)
    {
        player.completedTasks.Add(new CompletedTask { taskId = taskId, serverId = serverId, endTime = TimeUtilsMS.Now - 1000 });
    }

    /// <summary>
    /// Runs the scene's loading task; the scene callback captures the scene and the progress
    /// callback records every value only when a list is passed; it waits up to 600 frames, then
    /// runs two more.
    /// </summary>
    private static ChooseLevelScene openMap(List<float> progress = null)
    {
        ChooseLevelScene opened = null;
        bool ready = false;
        LoadingTaskExecutor.execute(ChooseLevelScene.getLoadingTask(new ChooseLevelScene.Params(), s => opened = s),
            p => progress?.Add(p), () => ready = true);
        Assert.True(Engine.RunUntil(() => ready, 600));
        Engine.Run(2);
        return opened;
    }

    /// <summary>
    /// Projects the iso object's position, lifted 0.05 on y, through the input camera so
    /// processClick receives a screen point over that object.
    /// </summary>
    private static Vector3 screenPoint(WorldRenderer map, string isoId)
    {
        return map.input._camera.WorldToScreenPoint(map.getIsoById(isoId).objectTransform.transform.position + new Vector3(0, 0.05f, 0));
    }

    /// <summary>
    /// Runs five frames so a pop-up opened by the previous step exists, then returns the first
    /// object of that type or null if there is none.
    /// </summary>
    private static T find<T>() where T : Object
    {
        Engine.Run(5);
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Hides the pop-up and runs 60 frames before the test goes on to its next tap.
    /// </summary>
    private static void close(PopUp popUp)
    {
        popUp.hide();
        Engine.Run(60);
    }

    // Taps through a big dialog until it ends.
    private static void readDialog(MainDialogViewer viewer, System.Func<bool> ended)
    {
        // Each round checks ended first, then runs 30 frames and taps skip; a dialog needing more
        // than 100 taps leaves ended false and the assert below fails.
        for (int i = 0; i < 100 && !ended(); i++)
        {
            Engine.Run(30);
            viewer.buttonSkip.signalOnClick.Invoke();
        }
        Assert.True(ended());
    }

    private static TaskPopUpOneRow row(string title)
    {
        // First throws if no visible row has this title, which fails the test with a clear error.
        return Object.FindObjectsOfType<TaskPopUpOneRow>().First(r => r.taskBigTitle.text == title);
    }

    private static List<PendingAction> queued()
    {
        // The actions queued for the server by the steps before; tests look for ApproveTaskAction
        // or FinishDayAction in this list.
        return ApiPendingActions.Instance.takePendingActions();
    }

    [Fact]
    public void TheFarmIsDrawnFromTheCompletedTasksForThePlayerAndForAFriend()
    {
        // Only task 1 is completed: the yard is drawn clean while the fence stays at its default
        // state.
        done(1);
        var progress = new List<float>();
        var scene = openMap(progress);
        WorldRenderer map = scene.worldRenderer;

        // Comparing the reported progress with its sorted copy checks that the values never go
        // down; an empty list also passes.
        Assert.Equal(progress.OrderBy(p => p), progress);

        Assert.Equal("clean", map.world.stateGroups["loc1-yard"].currentState);
        Assert.Equal("default", map.world.stateGroups["loc1-fence"].currentState);
        Assert.NotNull(map.getIsoById("barn").objectTransform.clickActionCache);
        Assert.Equal(4, map.renderedBuildings.FindAll(b => b is FieldBuilding).Count);
        // Orders is still shown black here; after a finished day it is not, as the new-day test
        // checks.
        Assert.True(map.getIsoById("orders").is_black);
        Assert.False(map.getIsoById("barn").is_black);

        var friend = new PlayerShort { playerId = "friend", nickname = "Bob", farmName = "Bob's farm" };
        friend.completedTasks.Add(new CompletedTask { taskId = 2, endTime = TimeUtilsMS.Now - 1000 });
        // The friend has only task 2 completed, so the friend's map shows the fence repaired and
        // the yard at default, and the barn has no click action there.
        FriendVisitScene.openVisitFriend(new FriendVisitScene.Params { friend = friend });
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<FriendVisitScene>() != null
            && Object.FindObjectOfType<FriendVisitScene>().worldRenderer.world != null, 900));
        WorldRenderer friendMap = Object.FindObjectOfType<FriendVisitScene>().worldRenderer;

        Assert.Equal("repaired", friendMap.world.stateGroups["loc1-fence"].currentState);
        Assert.Equal("default", friendMap.world.stateGroups["loc1-yard"].currentState);
        Assert.Null(friendMap.getIsoById("barn").objectTransform.clickActionCache);
    }

    [Fact]
    public void TappingAFieldSelectsItEmptyGroundDeselectsAndBuildingsOpenTheirPopUps()
    {
        // With these tasks done and day 1 finished, the four fields, barn, orders, bakery and
        // cowshed all respond to taps.
        foreach (int id in new[] { 1, 2, 3, 9, 19, 98, 114 })
            done(id);
        player.finishedDay = 1;
        WorldRenderer map = openMap().worldRenderer;

        map.input.processClick(screenPoint(map, "field-0"));
        Assert.IsType<FieldBuilding>(map.activeBuilding);
        Assert.IsType<Sources.World.Map.Buildings.UI.FieldStartGrowing.FieldStartGrowingWidget>(map.activeBuildingUI);

        // A world point far off the farm counts as empty ground, so the tap clears the active
        // building.
        map.input.processClick(map.input._camera.WorldToScreenPoint(new Vector3(-40, -40, 0)));
        Assert.Null(map.activeBuilding);

        map.input.processClick(screenPoint(map, "barn"));
        close(find<Sources.PopUps.BarnPopUp.BarnPopUp>());
        map.input.processClick(screenPoint(map, "orders"));
        close(find<Sources.PopUps.OrdersPopUp.OrdersPopUp>());
        map.input.processClick(screenPoint(map, "bakery"));
        close(find<Sources.PopUps.FactoryPopUp.FactoryPopUp>());
        map.input.processClick(screenPoint(map, "cowshed"));
        Assert.NotNull(find<Sources.PopUps.AnimalHousePopUp.AnimalHousePopUp>());
    }

    [Fact]
    public void ALongPressOnChosenDecorLetsThePlayerChooseAgain()
    {
        done(1);
        // serverId 2 selects the iron bench; after the player picks decors[2] and confirms, the
        // state becomes bench-stone and the stored serverId becomes 3.
        done(3, 2);
        var scene = openMap();
        var bench = scene.worldRenderer.getIsoById("bench").objectTransform;
        Assert.Equal("bench-iron", scene.worldRenderer.world.stateGroups["loc1-bench"].currentState);

        Assert.True(bench.longClickHandler(bench));
        var popUp = find<ChooseDecorPopUp>();
        popUp.decors[2].signalOnClick.Invoke();
        popUp.yesButton.signalOnClick.Invoke();
        Engine.Run(60);

        Assert.Equal("bench-stone", scene.worldRenderer.world.stateGroups["loc1-bench"].currentState);
        Assert.Equal(3, player.getCompletedTaskById(3).serverId);
        var barn = scene.worldRenderer.getIsoById("barn").objectTransform;
        // The barn is not decor, so its long-press handler reports false.
        Assert.False(barn.longClickHandler(barn));
    }

    [Fact]
    public void TheTaskPopUpListsTheDaysTasksAndATaskPaidWithStarsPlaysAndCompletes()
    {
        // No tasks are completed, so the list holds only the first day's two open tasks, checked
        // in sorted order.
        var scene = openMap();
        TaskPopUp.showTasksPopUp(new TaskPopUp.Params(), scene);
        Engine.Run(120);
        var rows = Object.FindObjectsOfType<TaskPopUpOneRow>();
        Assert.Equal(new[] { "Clean the yard", "Repair the fence" }, rows.Select(r => r.taskBigTitle.text).OrderBy(x => x));

        row("Clean the yard").doItButton.signalOnClick.Invoke();
        Engine.Run(180);

        // After Do it on the yard task the star count reads 4, task 1 is done, and exactly one
        // ApproveTaskAction is queued.
        Assert.Equal(4, TaskManager.Instance.getStarsQuantity());
        Assert.True(TaskManager.Instance.isTaskDone(1));
        Assert.Single(queued(), a => a is ApproveTaskAction);
        readDialog(scene.dialogViewer, () => scene.worldRenderer.world.stateGroups["loc1-yard"].currentState == "clean");
        // Once the dialog ends and the yard is clean, tasks 2 and 3 are the active ones.
        Assert.Equal(new[] { 2, 3 }, TaskManager.Instance.getActiveTasks().ConvertAll(t => t.taskId));
    }

    [Fact]
    public void WithoutStarsATaskDoesNotStartAndTheStarsPopUpOpens()
    {
        // With the level list emptied, Do it completes nothing and queues nothing, and the stars
        // message pop-up opens instead; startTaskAnimation also reports false.
        player.level.Clear();
        var scene = openMap();
        TaskPopUp.showTasksPopUp(new TaskPopUp.Params(), scene);
        Engine.Run(120);

        row("Clean the yard").doItButton.signalOnClick.Invoke();
        Engine.Run(60);

        Assert.Empty(player.completedTasks);
        Assert.Empty(queued());
        Assert.Equal("StarsPopUp", find<MessagePopUp>().name);
        bool? started = null;
        TaskManager.Instance.startTaskAnimation(TaskManager.Instance.getTaskById(1), ok => started = ok);
        Assert.False(started);
    }

    [Fact]
    public void ATimedTaskWaitsForItsTimerAndCoinsSpeedItUp()
    {
        var scene = openMap();
        Hero3D alice = scene.worldRenderer.heroesController.getVisibleHero("Alice");
        bool? shown = null;
        // Task 2 has a timer: Alice walks to the alice-fence vertex and the callback reports true,
        // but the task stays undone and the fence keeps its default state.
        TaskManager.Instance.startTaskAnimation(TaskManager.Instance.getTaskById(2), ok => shown = ok);
        Engine.Run(30);
        Assert.True(alice.isWalking());
        Assert.True(Engine.RunUntil(() => shown != null, 1200));
        Assert.True(shown);
        Assert.Equal(scene.worldRenderer.world.graph.getVertexByTrackId("alice-fence").position, alice.walkContorller.isoTr.Position);
        Assert.False(TaskManager.Instance.isTaskDone(2));
        Assert.Equal("default", scene.worldRenderer.world.stateGroups["loc1-fence"].currentState);

        TaskPopUp.showTasksPopUp(new TaskPopUp.Params(), scene);
        Engine.Run(120);
        row("Repair the fence").finishButtonforTimer.signalOnClick.Invoke();
        Engine.Run(60);

        // Finishing the timer early with coins takes 10 from the 100 set in the constructor.
        Assert.Equal(90, player.coins);
        Assert.True(TaskManager.Instance.isTaskDone(2));
        readDialog(scene.dialogViewer, () => scene.worldRenderer.world.stateGroups["loc1-fence"].currentState == "repaired");
    }

    [Fact]
    public void PaidDecorIsBoughtWithCoinsWhenChosen()
    {
        // Tasks 1, 2, 3 and 9 done, day 1 finished and two extra level entries make task 22
        // startable; it offers four decors.
        foreach (int id in new[] { 1, 2, 3, 9 })
            done(id);
        player.finishedDay = 1;
        player.level.AddRange(new[] { 10, 10 });
        var scene = openMap();
        bool? finished = null;
        TaskManager.Instance.startTaskAnimation(TaskManager.Instance.getTaskById(22), ok => finished = ok);
        var popUp = find<ChooseDecorPopUp>();
        Assert.Equal(4, popUp.decors.Count);
        popUp.decors[3].signalOnClick.Invoke();
        popUp.yesButton.signalOnClick.Invoke();
        Engine.Run(60);

        Assert.True(finished);
        // Picking decors[3] costs 30 coins (100 to 70), stores serverId 14 on task 22 and paints
        // the bicycle yellow.
        Assert.Equal(70, player.coins);
        Assert.Equal(14, player.getCompletedTaskById(22).serverId);
        Assert.True(TaskManager.Instance.isPaidDecorBought(22, 14));
        Assert.Equal("bicycle-yellow", scene.worldRenderer.world.stateGroups["loc2-fair-bicycle"].currentState);
    }

    [Fact]
    public void AFinishedDayGivesItsGiftAndTheNextDayBegins()
    {
        var scene = openMap();
        bool ended = false;
        // With no tasks completed the day is not finished, so the route calls back at once and no
        // CompleteDayPopUp appears.
        TasksNewDayRoute.route(scene, () => ended = true);
        Assert.True(ended);
        Assert.Null(Object.FindObjectOfType<CompleteDayPopUp>());

        foreach (int id in new[] { 1, 2, 3, 9 })
            done(id);
        ended = false;
        // After tasks 1, 2, 3 and 9 the route plays a dialog, the complete-day pop-up, the new-day
        // pop-up and another dialog before calling back.
        TasksNewDayRoute.route(scene, () => ended = true);
        readDialog(scene.dialogViewer, () => Object.FindObjectOfType<CompleteDayPopUp>() != null);
        Object.FindObjectOfType<CompleteDayPopUp>().continueButton.signalOnClick.Invoke();
        Assert.NotNull(find<NewDayPopUp>());
        readDialog(scene.dialogViewer, () => ended);

        Assert.Equal(1, player.finishedDay);
        // The day's gift raises coins from 100 to 200, the current day becomes 2 and a
        // FinishDayAction is queued.
        Assert.Equal(200, player.coins);
        Assert.Equal(2, TaskManager.Instance.getCurrentDayId());
        Assert.False(scene.worldRenderer.getIsoById("orders").is_black);
        Assert.Contains(queued(), a => a is FinishDayAction);
    }

    [Fact]
    public void TheBigDialogShowsPortraitsTypesEachPhraseTurnsTheHeroesAndCallsBackOnce()
    {
        var scene = openMap();
        MainDialogViewer viewer = scene.dialogViewer;
        Hero3D alice = scene.worldRenderer.heroesController.getVisibleHero("Alice");
        // Alice's rotation before any dialog; the test expects it to change during the second
        // dialog and return to this value when that dialog ends.
        float facing = alice.walkContorller.getTargetRotation();
        var calls = new List<string>();
        viewer.signalOnDialogFinished.AddListener(() => calls.Add("finished"));

        // The tutorial's welcome dialog (idle heroes held as TutorialManager.showDialog does); its callback starts the next
        // one, whose first phrase turns Alice to the yard.
        WorldHerosController.isTurnedOff = true;
        // The first dialog's callback starts the second, so the two callbacks must fire in order,
        // each once, with true.
        viewer.startDialog(WorldHolder.Instance.dialogs.getDialog("welcome-intro"), ok =>
        {
            calls.Add("intro " + ok);
            viewer.startDialog(WorldHolder.Instance.dialogs.getDialog("task1-start"), ok2 => calls.Add("next " + ok2));
        });
        Engine.Run(150);
        Assert.Equal("Alice", viewer.leftHero.nameLabel.text);
        // Text captured at one moment is shorter than the text 20 frames later, so the phrase is
        // typed out over time; the full phrase includes the player's nickname.
        string typed = viewer.textViewer.typeTo.text;
        Engine.Run(20);
        Assert.True(viewer.textViewer.typeTo.text.Length > typed.Length);
        Engine.Run(300);
        Assert.Contains("Hello, Ann! Welcome to the farm.", viewer.textViewer.typeTo.text);

        readDialog(viewer, () => calls.Contains("intro True"));
        Engine.Run(200);
        Assert.Contains("The yard is full of leaves.", viewer.textViewer.typeTo.text);
        Assert.NotEqual(facing, alice.walkContorller.getTargetRotation());
        readDialog(viewer, () => calls.Contains("next True"));
        // Entries from signalOnDialogFinished are filtered out, so only the two start callbacks
        // are compared.
        Assert.Equal(new List<string> { "intro True", "next True" }, calls.FindAll(c => c != "finished"));
        Assert.Equal(facing, alice.walkContorller.getTargetRotation());
    }

    [Fact]
    public void ABubbleDialogShowsTheHerosPhraseAndEnds()
    {
        var scene = openMap();
        Hero3D alice = scene.worldRenderer.heroesController.getVisibleHero("Alice");
        FloatingDialogViewer bubble = scene.actionViewer.floatingDialogViewer;
        bool? ended = null;

        // The bubble shows the hero's phrase in the floating viewer and reports true when it ends.
        alice.showOneDialogNearMe(WorldHolder.Instance.dialogs.getDialog("hero_main_house/1"), ok => ended = ok);
        Engine.Run(30);
        Assert.Contains("Home, sweet home.", bubble.dialogTextLabel.text);
        Assert.True(Engine.RunUntil(() => ended != null, 1200));
        Assert.True(ended);

        // A bubble whose object is gone ends too.
        ended = null;
        var spot = new GameObject("spot").AddComponent<Sources.World.Map.Isometry.IsoTransform>();
        // The spot is destroyed while the bubble is showing; the test only waits for the callback
        // to come, whatever its value.
        bubble.startDialog(WorldHolder.Instance.dialogs.getDialog("hero_main_house/1"), spot, ok => ended = ok);
        Engine.Run(30);
        Object.Destroy(spot.gameObject);
        Assert.True(Engine.RunUntil(() => ended != null, 1200));
    }

    [Fact]
    public void PhraseMarkupColoursPausesAndNames()
    {
        player.petName = "Rex";
        // {name} becomes the player's nickname Ann and {dog} the pet name Rex; the text between
        // the *1* marks gets its own colour tag, and the markup after look gives a pause.
        var phrase = new SerDialogPhrase { text = "Hi {name}, *1*look*1*|**at {dog}", isTranslated = true };
        var parser = new MDialogPhraseParser(phrase);

        Assert.Equal("[884a05]Hi Ann, [-][098200]look[-][884a05]at Rex[-]", parser.getFullPhrase());
        // "Hi Ann, look" has 12 visible characters, so the pause of 1 sits at index 13.
        Assert.Equal(1, parser.getPause("Hi Ann, look".Length + 1));
        // Formatting to 4 characters keeps "Hi A" inside the opening colour tag and closes it.
        Assert.Equal("[884a05]Hi A[-]", parser.getFormattedPhrase(4));
        // Placeholder names match whatever their case, as {Dog} and {NAME} show.
        Assert.Equal("[884a05]Rex and Ann[-]", new MDialogPhraseParser(new SerDialogPhrase { text = "{Dog} and {NAME}", isTranslated = true }).getFullPhrase());
    }

    [Fact]
    public void HeroesWalkToATargetActReactToATappedObjectAndButterfliesFindTheFlowers()
    {
        done(1); // the dog comes with task 1
        WorldRenderer map = openMap().worldRenderer;
        Hero3D alice = map.heroesController.getVisibleHero("Alice");
        Graph graph = map.world.graph;
        bool? arrived = null;

        // The walk reports its result only on arrival: 30 frames in it is still null and Alice is
        // walking; she ends within 0.1 of the vertex.
        alice.walkContorller.walkToGraphVertex(graph.getVertexByTrackId("alice-fence"), WalkTargetAction.Auto, ok => arrived = ok);
        Engine.Run(30);
        Assert.Null(arrived);
        Assert.True(alice.isWalking());
        Assert.True(Engine.RunUntil(() => arrived != null, 1200));
        Assert.True(arrived);
        Assert.True(Vector3.Distance(graph.getVertexByTrackId("alice-fence").position, alice.walkContorller.isoTr.Position) < 0.1f);

        arrived = null;
        // This walk calls back false at once, before any frame runs.
        alice.walkContorller.walkToGraphVertex(graph.getVertexByTrackId("alice-fair"), WalkTargetAction.Auto, ok => arrived = ok);
        Assert.False(arrived);

        // Tapping the flowers makes Alice busy and sends her to (2, 0, 0).
        map.input.processClick(screenPoint(map, "flowers-1"));
        Assert.True(alice.isBusy());
        Assert.True(Engine.RunUntil(() => Vector3.Distance(alice.walkContorller.isoTr.Position, new Vector3(2, 0, 0)) < 0.1f, 1200));
        IHeroAction.Result? slept = null;
        map.heroesController.getVisibleHero("Dog").runHeroActionByName("Sleep", new HeroActionParameter(), r => slept = r);
        Assert.True(Engine.RunUntil(() => slept != null, 600));
        Assert.Equal(IHeroAction.Result.Success, slept);
        var butterflies = Object.FindObjectsOfType<ButterflyController>();
        Assert.InRange(butterflies.Length, 1, 3);
        // One to three butterflies exist, each resting on a spot whose click action is Flowers.
        Assert.All(butterflies, b => Assert.Equal(ClickActionCategory.Flowers, b._occupied_spot.clickAction.customAnimationAction));
    }

    [Fact]
    public void TheSoundSwitchInTheSettingsPanelIsKeptForTheNextLaunch()
    {
        var scene = openMap();
        scene.rightPanel.settingsButton.signalOnClick.Invoke();
        Engine.Run(30);
        SettingsButton sound = scene.rightPanel.settingsPanel.GetComponentsInChildren<SettingsButton>().Single(b => b.mode == SettingsButton.Mode.Sound);
        // The sound switch turns sound off while music stays on, and its icon takes the off
        // sprite.
        sound.button.signalOnClick.Invoke();
        Assert.False(SoundManager.isSoundOn);
        Assert.True(SoundManager.isMusicOn);
        Assert.Same(sound.spriteOff, sound.icon.sprite2D);

        // After the reset, onLaunch mutes the second AudioSource on the sound manager.
        Engine.Reset(); // the game ends: its settings are written, and read back on the next launch (Launcher)
        SoundManager.Instance.onLaunch();
        Assert.True(SoundManager.Instance.GetComponents<AudioSource>()[1].mute);
    }

    [Fact]
    public void TheShortestWayIsFoundOnASmallGraph()
    {
        // A long edge 1-2, a long edge 1-3 and a short cut 2-3: from near 2 to a third of the way along 1-3 the cut is shorter.
        var graph = new Graph();
        // Each vertex lists its id, position and connections as neighbour-length pairs; vertices 2
        // and 3 are 0.4 apart.
        graph.fromJSON(new JSONObject(@"{""a"": [
            {""i"": 1, ""p"": {""x"": 0, ""y"": 0, ""z"": 0}, ""h"": 1, ""c"": [[2, 4.0], [3, 4.02]]},
            {""i"": 2, ""p"": {""x"": 4, ""y"": 0, ""z"": 0}, ""h"": 1, ""c"": [[1, 4.0], [3, 0.4]]},
            {""i"": 3, ""p"": {""x"": 4, ""y"": 0, ""z"": 0.4}, ""h"": 1, ""c"": [[1, 4.02], [2, 0.4]]}], ""ti"": []}"));
        GraphPoint from = graph.getNearestPoint(new Vector3(3.96f, 0, 0), TrackHeroType.MainHero);
        GraphPoint to = graph.getNearestPoint(new Vector3(1.2f, 0, 0.12f), TrackHeroType.MainHero);

        // Via the cut: 0.04 to vertex 2, 0.4 to vertex 3, then 0.7 of 4.02 = 2.81, about 3.25 in
        // all; via vertex 1 it is 3.96 + 1.21 = 5.17.
        GraphTrace trace = graph.buildTrace(from, to, 1, TrackHeroType.MainHero);

        // The trace lists vertex 3 then vertex 2, leaving out vertex 1.
        Assert.Equal(new[] { 3, 2 }, trace.track.Select(v => v.ID));
        // A new vertex gets ID 4, the next after the highest loaded ID.
        Assert.Equal(4, graph.createVertex(Vector3.one).ID);
    }
}
