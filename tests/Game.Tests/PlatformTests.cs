/*
 * Two tests cover the game's own helpers. The first plays a one-bone DragonBones clip through a UI
 * component and times its completion callback on the engine clock. The second saves a language,
 * initialises a Translation, checks which supported language it settles on, and checks placeholder
 * filling.
 */
namespace Game.Tests;

using System.Collections.Generic;
using DragonBones.Unity;
using DragonBones.Unity.Parsers;
using UnityEngine;
using Xunit;

// The project's own code on the plug-in stand-ins.
public class PlatformTests : GameTestBase
{
    // One bone moved over 12 frames at 24 fps: the animation lasts half a second.
    private const string Armature = @"{""name"":""t"",""version"":""5.5"",""frameRate"":24,""armature"":[{""name"":""arm"",""frameRate"":24,
        ""canvas"":{""x"":-50,""y"":-50,""width"":100,""height"":100},
        ""bone"":[{""name"":""root""},{""name"":""b1"",""parent"":""root"",""transform"":{""x"":10}}],
        ""slot"":[{""name"":""s1"",""parent"":""b1""}],
        ""skin"":[{""slot"":[{""name"":""s1"",""display"":[{""name"":""img"",""transform"":{}}]}]}],
        ""animation"":[{""name"":""jump"",""duration"":12,""playTimes"":1,
            ""bone"":[{""name"":""b1"",""translateFrame"":[{""duration"":12,""tweenEasing"":0,""x"":0,""y"":0},{""duration"":0,""x"":0,""y"":40}]}]}]}]}";

    [Fact]
    public void DragonBonesClipPlaysForItsDurationAndCallsBack()
    {
        var file = new GameObject("file").AddComponent<DragonBonesFile>();
        // armatureId must match the "arm" armature in the JSON, and the sprite key must match its
        // "img" display.
        file.dragonBonesUnity = DragonBonesDataUnity.readFromJson(Armature);
        file.armatureId = "arm";
        file.sprites.dictionary["img"] = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
        var clip = new DragonBonesClip { parentFile = file, clipName = "jump" };
        var root = new GameObject("root");
        root.AddComponent<UIRoot>();
        root.AddComponent<UIPanel>();
        var holder = new GameObject("db");
        holder.transform.parent = root.transform;
        var bones = holder.AddComponent<UIDragonBones>();

        float finishedAt = -1;
        // Two runs of the half-second clip should end after about 1.0 s, which is the 0.95 to 1.1
        // window checked below.
        bones.playClip(clip, 2, () => finishedAt = Time.time);
        Engine.Run(50);
        // After the first 50 steps, the two runs must still be in progress.
        Assert.Equal(-1, finishedAt);
        Engine.RunUntil(() => finishedAt >= 0, 200);

        Assert.InRange(finishedAt, 0.95f, 1.1f);

        // A pause before each run: the runs still start once it has passed.
        clip.minPause = clip.maxPause = 0.25f;
        float start = Time.time;
        finishedAt = -1;
        bones.playClip(clip, 2, () => finishedAt = Time.time);
        Assert.True(Engine.RunUntil(() => finishedAt >= 0, 300));
        // With a 0.25 s pause before each run, two runs take 2 × (0.25 + 0.5) = 1.5 s, counted
        // from start.
        Assert.InRange(finishedAt - start, 1.4f, 1.65f);
    }

    [Fact]
    public void TranslationPicksSavedLanguageThenSynonymThenDefaultAndFillsPlaceholders()
    {
        string languageAfterInit(string saved)
        {
            // The language is saved before each new Translation, so init reads this call's choice.
            Translation.saveLanguage(saved);
            var translation = new Translation();
            translation.setSupportedLanguages(new List<string> { "en", "ru", "de" });
            translation.setLanguageSynonims(new Dictionary<string, string> { { "uk", "ru" } });
            translation.init();
            return translation.language;
        }

        // "de_AT" is not listed yet resolves to "de", "uk" maps through the synonym table to "ru",
        // and "xx" falls back to "en".
        Assert.Equal("de", languageAfterInit("de_AT"));
        Assert.Equal("ru", languageAfterInit("uk"));
        Assert.Equal("en", languageAfterInit("xx"));
        // Each {key} is replaced with its dictionary value.
        Assert.Equal("Hello Ann, 3 lives", Translation._("Hello {name}, {n} lives", new Dictionary<string, string> { { "name", "Ann" }, { "n", "3" } }));
    }
}
