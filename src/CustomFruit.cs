/*
 * Defines one configurable fruit kind for both the algorithm and the animation layer, driven by a
 * single CustomFruit_Config. The algorithm side adds fruits through DefaultSwipeCombos. When
 * allowDetonation is set, it also supplies a detonation calculator that reports aim progress,
 * removes the fruit and returns a result. The animation side looks up a prefab by featureName and
 * supplies sprites, sounds and detonation animations. It acts only on fruits whose type equals
 * config.fruitType and returns null for the rest.
 */
using System.Collections.Generic;


public class CustomFruit_Config
{
	public bool removeBottomLayers = true;
	public int fruitType;
	public int zindex = 300;
	public string featureName;
    public bool allowDetonation;
    public bool detonateAsNeigboor;
    public bool taskTag_color;
    public bool taskTag_lineDirection;
    public bool allowAutoReplacement;
	public AimInfo aim;
	public int extensionId;
}

/// <summary>
/// init looks up core and standartCombinations from the algorithm; addFruit and the detonation
/// calculator depend on both.
/// </summary>
public class CustomFruit_AlgorithmExtension : AlgorithmExtension
{
	protected CustomFruit_Config config;
	public ShuffleMatch3Core core;
	public DefaultSwipeCombos standartCombinations;

	public CustomFruit_AlgorithmExtension(CustomFruit_Config config)
	{
		this.config = config;
	}

	public override void init()
	{
		core = algorithm.getExtension<ShuffleMatch3Core>(ShuffleMatch3Core.ID);
        standartCombinations = algorithm.getExtension<DefaultSwipeCombos>(DefaultSwipeCombos.ID);
	}

    /// <summary>
    /// Returning false keeps the fruit in its cell; aim collection and the detonation result still
    /// happen.
    /// </summary>
    protected virtual bool onFruitDetonated(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
    {
        return true;
    }

	protected virtual Fruit createFruit()
    {
        // Gets a fresh id from algorithm.NextID and the configured type; the other constructor
        // arguments are left at 0.
        return new Fruit(algorithm.NextID, 0, config.fruitType, 0);
    }

	public void addFruit(int delay, FigureDetonation info, Point point, Cell cell)
	{
		Fruit fruit = createFruit();
		standartCombinations.addCustomFruit(fruit, delay, info, point, cell);
	}

	private FruitDetonationResult detonateFruit(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
	{
        // Returns null for neighbour detonations unless detonateAsNeigboor is set, for cells
        // without a fruit and for fruits of other types.
        if (is_neighboor && !config.detonateAsNeigboor)
        {
            return null;
        }
		if (Cell.hasFruit(cell))
		{
            Fruit fruit	= cell.fruit; 
            if (fruit.type == config.fruitType)
            {
                if (config.aim != null)
                {
                    // The tag is 0 unless a flag is set, and color wins when both are set: with
                    // taskTag_color and taskTag_lineDirection both true, tag = fruit.color.
                    int tag = 0;
                    if (config.taskTag_color)
                    {
                        tag = fruit.color;
                    }
                    else if (config.taskTag_lineDirection)
                    {
                        tag = fruit.lineDirection;
                    }
                    core.aims.onAimIsCollected(delay, info, point, config.aim.taskType, tag);
                }

            	if(onFruitDetonated(delay, info, point, cell, is_neighboor))
            	{
                	standartCombinations.removePointFruitExtended(delay, info, point, config.allowAutoReplacement);
            	}

                // Built from the fruit read before removePointFruitExtended ran, not from
                // cell.fruit.
                FruitDetonationResult r = standartCombinations.createFruitNormalResult(fruit, delay);
                r.removeBottomLayer = config.removeBottomLayers;
                return r;
            }
		}
		return null;
	}


	public override List<FruitDetonationCalculator> getCalculatorFruit()
	{
	    // Gives null instead of a calculator list when allowDetonation is false.
	    if (config.allowDetonation) {
            List<FruitDetonationCalculator>	r = new List<FruitDetonationCalculator>();
            r.Add(new FruitDetonationCalculator(detonateFruit));
            return r;
        }
        return null;
	}

    public override List<AnimationExtension> getAnimationExtensions() {
        List<AnimationExtension>    r   = new List<AnimationExtension>();
        r.Add(new CustomFruit_BasicAnimation(config));
        return r;
    }

	public override int getId()
	{
		// The id comes from the config, unlike ShuffleMatch3Core's statically assigned ID.
		return config.extensionId;
	}
}


public class CustomFruit_BasicAnimation : BasicAnimationExtension
{
	protected CustomFruit_Prefab prefab;
	protected CustomFruit_Config config;
	protected int fruitType;

	public CustomFruit_BasicAnimation(CustomFruit_Config config)
	{
		this.config = config;
		fruitType = config.fruitType;
	}

	/// <summary>
	/// The prefab is set only here, so every getter below needs init to have run.
	/// </summary>
	public override void init()
	{
		this.prefab = this.parent.getExtensionPrefab<CustomFruit_Prefab>(config.featureName);
	}

	/// <summary>
	/// Used as a sprite creator; it gives null for other fruit types and takes its z-order from
	/// config.zindex.
	/// </summary>
	protected TableSprite createFruit(Fruit fruit, Point p, DrawZone zone)
	{
		if (fruit.type == fruitType)
		{
			int zindex = config.zindex;

			var sprite = this.prefab.getFruitSprite(fruit);
			return this.parent.createFruitTexture(new FeatureSprite(sprite), p, fruit, zindex, zone);
		}
		return null;
	}

	private UnityEngine.AudioClip getDetonateFruitSound(Fruit fruit)
	{
		if (fruit.type == fruitType)
		{
			return this.prefab.getDetonateSound(fruit);
		}
		return null;
	}

	private UnityEngine.AudioClip getCreateFruitSound(Fruit fruit)
	{
		if (fruit.type == fruitType)
		{
			return this.prefab.getCreateSound(fruit);
		}
		return null;
	}

	private DragonBonesClipWrap getDetonateFruitAnimation(Fruit fruit)
	{
		if (fruit.type == fruitType)
		{
			return this.prefab.getDetonationAnimation(fruit);
		}
		return null;
	}

	public override List<FruitSound> getDetonateFruitSounds()
	{
		// The sound and animation getters return a list only when the prefab has matching entries,
		// otherwise null; getFruitCreators always returns one creator.
		if (this.prefab.detonateSounds != null && this.prefab.detonateSounds.Count > 0)
		{
			List<FruitSound> list = new List<FruitSound>();
			list.Add(new FruitSound(this.getDetonateFruitSound));
			return list;
		}
		return null;
	}

	public override List<FruitSound> getCreateFruitSounds()
	{
		if (this.prefab.createSounds != null && this.prefab.createSounds.Count > 0)
		{
			List<FruitSound> list = new List<FruitSound>();
			list.Add(new FruitSound(this.getCreateFruitSound));
			return list;
		}
		return null;
	}

	public override List<FruitAnimation> getDetonateFruitAnimations()
	{
		if (this.prefab.detonationAnimations != null && this.prefab.detonationAnimations.Count > 0)
		{
			List<FruitAnimation> list = new List<FruitAnimation>();
			list.Add(new FruitAnimation(this.getDetonateFruitAnimation));
			return list;
		}
		return null;
	}

	public override List<FruitSpriteCreator> getFruitCreators()
	{
		List<FruitSpriteCreator> list = new List<FruitSpriteCreator>();
		list.Add(new FruitSpriteCreator(this.createFruit));
		return list;
	}
}
