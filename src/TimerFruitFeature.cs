/*
 * Base for the coloured timer features, all of which share one fruit type and one set of static
 * ids. The first init, detected by timerLineDirections still being null, creates those shared ids:
 * one line direction per timer value from 0 to TIMER_MAX, the timer fruit type, the extension ids,
 * and a state zone with one tag and three states. Every init then builds its subclass's template
 * with its own colour and the direction for value 9. getAlgorithmExtensions gives each timer level
 * its own fruit-creation extension. It adds at most one shared TimerFruit_AlgorithmExtension per
 * level, using a registration flag kept in the level info.
 */
using System.Collections.Generic;

public class TimerFruitFeature : AutoCreateFruitsFeature
{
    public class TimerFruitConfig : AutoCreateFruitsFeature.Config
    {
        public int fruitColor;
    }

    /// <summary>
    /// new int() is 0, so this reads 0 until the first init runs.
    /// </summary>
    public static int timerFruitType = new int();
    public static int timerFruitExtensionId = 0;
    public static int levelInfoExtensionId = 0;

    /// <summary>
    /// Doubles as the "shared setup done" flag: while it is null, the next init performs the
    /// one-time registration.
    /// </summary>
    public static List<int> timerLineDirections = null;

    public static StateId stateId;
    public static int StateZone;
    public static int StateTag;
    public static int StateChangeQuantity;
    public static int StateDetonate;
    public static int StateDetonateAndEraseMoves;

    public const int TIMER_MAX = 9;

    /// <summary>
    /// Kept alongside the base config so init can set the template on the subclass's
    /// TimerFruitConfig, which carries fruitColor.
    /// </summary>
    private TimerFruitConfig ch_config;

    protected TimerFruitFeature()
    {
     
    }

    /// <summary>
    /// Hides the base setConfig so the typed config is also kept. Subclasses must call it before
    /// init, or ch_config is null when init runs.
    /// </summary>
    protected void setConfig(TimerFruitConfig newConfig)
    {
        ch_config = newConfig;
        base.setConfig(newConfig);
    }

    #region [ Feature Methods ]

    public override void init()
    {
        if (timerLineDirections == null)
        {
            timerLineDirections = new List<int>();

            // Creates TIMER_MAX + 1 = 10 directions, indexed 0 to 9 by timer value.
            for (int i = 0; i <= TIMER_MAX; ++i)
            {
                timerLineDirections.Add(FruitLineDirection.getId());
            }

            timerFruitType = FruitType.getId();

            Fruit.registerColorFruitType(TimerFruitFeature.timerFruitType);

            timerFruitExtensionId = AlgorithmExtension.assignExtensionID();

            levelInfoExtensionId = LevelInfo.getExtensionID();

            // The three states are created under a single tag in the same zone. Their ids are kept
            // in statics for other code to use.
            StateId stateId = StateId.create();
            TimerFruitFeature.stateId = stateId;
            StateZone = stateId.zone;
            int tag = stateId.createTag();
            StateTag = tag;
            StateChangeQuantity = stateId.createState(tag);
            StateDetonate = stateId.createState(tag);
            StateDetonateAndEraseMoves = stateId.createState(tag);
        }

        // Uses the direction at index TIMER_MAX, so each new timer fruit starts at value 9 with
        // the subclass's colour.
        ch_config.fruitTemplate = new Fruit(0, ch_config.fruitColor, TimerFruitFeature.timerFruitType, timerLineDirections[TIMER_MAX]);

        base.init();
    }
    
    public override Dictionary<string, int> getFruitTypeMap()
    {
        Dictionary<string, int> map = new Dictionary<string, int>();
        map.Add("Timer", TimerFruitFeature.timerFruitType);
        return map;
    }

    public override Dictionary<string, int> getFruitLineDirectionMap()
    {
        Dictionary<string, int> map = new Dictionary<string, int>();
        // Maps the names Timer1 to Timer9 to directions 1 to 9. Index 0 gets no name.
        for (int i = 1; i <= 9; ++i)
        {
            map["Timer" + i] = TimerFruitFeature.timerLineDirections[i];
        }
        return map;
    }    
    
    public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level)
    {
        // Levels without this feature's info get null rather than an empty list.
        if (level.hasExtensionInfo(config.levelInfoId))
        {
            List<AlgorithmExtension> extensions = new List<AlgorithmExtension>();
            
            extensions.Add(new AutoCreateFruits_AlgorithmExtension(ch_config));

            TimerExtensionRegistration reg = level.getExtensionInfo<TimerExtensionRegistration>(levelInfoExtensionId);
            // The flag is set on the object that getExtensionInfo returns. A later timer feature
            // that receives the flag already set for this level adds no second
            // TimerFruit_AlgorithmExtension.
            if (!reg.registered)
            {
                reg.registered = true;
                extensions.Add(new TimerFruit_AlgorithmExtension());
            }

            return extensions;
        }
        return null;
    }


    #endregion
    
    /// <summary>
    /// Per-level flag recording that TimerFruit_AlgorithmExtension has already been added for that
    /// level.
    /// </summary>
    public class TimerExtensionRegistration
    {
        public bool registered;
    }
}
