/*
 * Sets up the match-3 rules once at startup. It first registers the task types through
 * TaskTypesConfig, then sets the six field colours 1 to 6 as the allowed colours of
 * StandartCombinations, and then adds fifty-seven feature instances to FeatureManager, one per
 * call, in a fixed order. Nothing here checks for an earlier call, so a second init would add
 * every feature again; in the shown code it is called from Launcher's basicInitSteps, which the
 * initMade flag guards.
 */
using System.Collections.Generic;

public class Match3Config
{
    public static void init() {
        // Task types are registered before any feature is added.
        TaskTypesConfig.registerTaskTypes();

        List<int> fieldColors = new List<int>{
            1,
            2,
            3,
            4,
            5,
            6
        };

        // Set on the static field before the StandartCombinations instance is added below.
        StandartCombinations.allowedColors = fieldColors;

        // Every line adds a new instance; features that come in families are added one after
        // another.
        FeatureManager.Instance.addFeature(new CoreShuffleMatch3());
        FeatureManager.Instance.addFeature(new StandartCombinations());
        // The base BetonFeature comes here; its six coloured variants are added at the end.
        FeatureManager.Instance.addFeature(new BetonFeature());
        FeatureManager.Instance.addFeature(new JellyFeature());
        FeatureManager.Instance.addFeature(new GrateFeature());
        FeatureManager.Instance.addFeature(new ShellFeature());
        FeatureManager.Instance.addFeature(new BlackShellFeature());
        FeatureManager.Instance.addFeature(new GumFeature());
        FeatureManager.Instance.addFeature(new ChocolateFeature());
        FeatureManager.Instance.addFeature(new ChocolateMakerFeature());
        FeatureManager.Instance.addFeature(new FindUnderLayerFeature());
        FeatureManager.Instance.addFeature(new FindUnderFeature());
        FeatureManager.Instance.addFeature(new SpiralFeature());
        // Collect1 and Collect2 share names with task types registered in TaskTypesConfig.
        FeatureManager.Instance.addFeature(new Collect1Feature());
        FeatureManager.Instance.addFeature(new Collect2Feature());
        FeatureManager.Instance.addFeature(new MoveDownLayerFeature());
        FeatureManager.Instance.addFeature(new MoveDown1Feature());
        FeatureManager.Instance.addFeature(new MoveDown2Feature());
        FeatureManager.Instance.addFeature(new MysteryCellFeature());
        FeatureManager.Instance.addFeature(new PositiveFlyingFeature());
        FeatureManager.Instance.addFeature(new NegativeFlyingFeature());
        FeatureManager.Instance.addFeature(new HoneyFeature());
        FeatureManager.Instance.addFeature(new BeeHoneyFeature());
        // The FruitCreator variants come as 5 here, then 2 and 6 further down.
        FeatureManager.Instance.addFeature(new FruitCreator5Feature());
        FeatureManager.Instance.addFeature(new RockFeature());
        // PortalIn is added right before PortalOut.
        FeatureManager.Instance.addFeature(new PortalInFeature());
        FeatureManager.Instance.addFeature(new PortalOutFeature());
        FeatureManager.Instance.addFeature(new MultiCakeFeature());
        FeatureManager.Instance.addFeature(new FruitCreator2Feature());
        FeatureManager.Instance.addFeature(new PlateFeature());
        FeatureManager.Instance.addFeature(new FruitCreator6Feature());
        FeatureManager.Instance.addFeature(new FindUnderBigCoverLayerFeature());
        FeatureManager.Instance.addFeature(new FindUnderBigFeature());
        FeatureManager.Instance.addFeature(new Chameleon1Feature());
        FeatureManager.Instance.addFeature(new Chameleon2Feature());
        FeatureManager.Instance.addFeature(new Chameleon3Feature());
        // TimerFruit and ColorEater each come in six numbered variants, 1 to 6.
        FeatureManager.Instance.addFeature(new TimerFruit1Feature());
        FeatureManager.Instance.addFeature(new TimerFruit2Feature());
        FeatureManager.Instance.addFeature(new TimerFruit3Feature());
        FeatureManager.Instance.addFeature(new TimerFruit4Feature());
        FeatureManager.Instance.addFeature(new TimerFruit5Feature());
        FeatureManager.Instance.addFeature(new TimerFruit6Feature());
        FeatureManager.Instance.addFeature(new ColorEater1());
        FeatureManager.Instance.addFeature(new ColorEater2());
        FeatureManager.Instance.addFeature(new ColorEater3());
        FeatureManager.Instance.addFeature(new ColorEater4());
        FeatureManager.Instance.addFeature(new ColorEater5());
        FeatureManager.Instance.addFeature(new ColorEater6());
        FeatureManager.Instance.addFeature(new RollOutFeature());
        FeatureManager.Instance.addFeature(new RollOutCreatorFeature());
        FeatureManager.Instance.addFeature(new TapFeature());
        // Six coloured beton variants close the list.
        FeatureManager.Instance.addFeature(new BlueBetonFeature());
        FeatureManager.Instance.addFeature(new RedBetonFeature());
        FeatureManager.Instance.addFeature(new YellowBetonFeature());
        FeatureManager.Instance.addFeature(new GreenBetonFeature());
        FeatureManager.Instance.addFeature(new OrangeBetonFeature());
        FeatureManager.Instance.addFeature(new VioletBetonFeature());
    }
}
