/*
 * Checks the low-level services on the fresh engine that GameTestBase sets up: encrypted key-value
 * storage over PlayerPrefs, the string cipher and hash, weighted loading tasks driven frame by
 * frame, JSON build and reparse, state routing, and a position tween. Each test builds its own
 * objects, runs a fixed number of engine frames, then checks the result.
 */
namespace Game.Tests;

using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The secured storage, Crypto, the loading-task kit, JSON, StateRouter and UTween.
public class FoundationTests : GameTestBase
{
    [Fact]
    public void SecuredValueReadsBackAndIsNotStoredInPlainText()
    {
        // The storage is bound to the key given to init. Reading back needs the same key: after
        // init with another key the entry is not found, and readString returns the given default,
        // null.
        SecuredKeyValue.init("device-key");
        SecuredKeyValue.writeString("off_player", "{\"coins\":42}");
        // Save writes PlayerPrefs.json under persistentDataPath. The next lines read that raw file
        // to check that neither the entry name nor the value appears in it.
        PlayerPrefs.Save();

        Assert.Equal("{\"coins\":42}", SecuredKeyValue.readString("off_player", null));
        string saved = System.IO.File.ReadAllText(PlayerPrefsFile());
        Assert.DoesNotContain("off_player", saved);
        Assert.DoesNotContain("coins", saved);

        SecuredKeyValue.init("another-device");
        Assert.Null(SecuredKeyValue.readString("off_player", null));
    }

    [Fact]
    public void CryptoRoundTripsAndHashes()
    {
        string coded = Crypto.encode("secret text", "key");
        Assert.NotEqual("secret text", coded);
        Assert.Equal("secret text", Crypto.decode(coded, "key"));
        // Two encodings of the same text differ, yet each one decodes back with the key.
        Assert.NotEqual(coded, Crypto.encode("secret text", "key"));
        Assert.Equal(Crypto.hash64("a"), Crypto.hash64("a"));
        Assert.NotEqual(Crypto.hash64("a"), Crypto.hash64("b"));
    }

    [Fact]
    public void LoadingTasksReportRisingPercentsAndFinishOnce()
    {
        var list = new LoadingTaskList();
        // The first half of the weight (50) goes to a parallel task of 3 and 5 frames, the second
        // half to a 2-frame task. Reported percents may never fall and must end at exactly 100.
        list.addTask(new LoadingTaskParallel(frames(3), frames(5)), 50);
        list.addTask(frames(2), 50);
        var seen = new List<int>();
        int finished = 0;

        LoadingTaskExecutor.execute(list, p => seen.Add(p), () => finished++);
        Engine.Run(60);

        Assert.Equal(1, finished);
        Assert.Equal(100, seen[seen.Count - 1]);
        for (int i = 1; i < seen.Count; i++) Assert.True(seen[i] >= seen[i - 1]);
    }

    private static LoadingTask frames(int count)
    {
        return new LoadingTaskCoroutineSimple(percents => run(count, percents));
    }

    private static System.Collections.IEnumerator run(int count, CallbackPercents percents)
    {
        for (int i = 0; i < count; i++)
        {
            // For count 3 this reports 0, 33 and 66 by integer division, never 100. The final 100
            // the test expects therefore comes from the list or the executor when the coroutine
            // ends.
            percents(i * 100 / count);
            yield return null;
        }
    }

    [Fact]
    public void JsonReadsAndWritesNestedData()
    {
        var obj = new JSONObject();
        var arr = new JSONArray();
        var inner = new JSONObject();
        inner.set("id", 7L);
        arr.Add(inner);
        obj.set("items", arr);
        obj.set("ids", JSONArray.toArray(new List<int> { 1, 2, 3 }));
        obj.set("name", "farm");

        var back = new JSONObject(obj.ToString());

        Assert.Equal("farm", back.getString("name"));
        Assert.Equal(7L, back.getArray("items").getObject(0).getLong("id"));
        Assert.Equal(new List<int> { 1, 2, 3 }, JSONArray.readInt(back.getArray("ids")));
        // readInt on a key that was never set gives an empty list rather than failing.
        Assert.Empty(JSONArray.readInt(back.getArray("missing")));
    }

    [Fact]
    public void StateRouterRoutesByZoneAndTagAndSkipsEmptyZones()
    {
        var router = new StateRouter();
        var got = new List<int>();
        router.registerNewStateListener(2, 3, change => got.Add(change.newState));

        router.route(StateChange.createNoPoint(20300));
        router.route(StateChange.createNoPoint(20400));
        router.route(StateChange.createNoPoint(10300));

        Assert.Equal(new List<int> { 20300 }, got);
    }

    [Fact]
    public void TweenMovesToTheTargetOverFrames()
    {
        var obj = new GameObject("tweened");
        var tween = obj.AddComponent<UTweenManager>();
        var node = obj.AddComponent<UTweenable>();
        node.setPosition(Vector2.zero);

        tween.runAction(node, UTweenAction.MoveTo(0.5f, new Vector2(100, 50)));
        Engine.Run(10);
        Vector2 halfway = node.getPosition();
        Engine.Run(30);

        Assert.InRange(halfway.x, 1f, 99f);
        Assert.Equal(new Vector2(100, 50), node.getPosition());
    }
}
