/*
 * Lets a level spawn extra fruits from a template, in the starting fill when on_start is set and
 * always among the fruits that fall in. The feature assigns its level-info and extension ids in
 * init. It reads the configured JSON field into an AutoCreateFruits_LevelInfo and creates the
 * algorithm extension only for levels that have that info. The extension's init turns the level
 * probability and the core's colour count into a spawn chance and registers createFruit with the
 * core's fruit spawner.
 */
using System.Collections.Generic;
//позволяет появляться в таблице фруктам
public class AutoCreateFruits_LevelInfo
{
	public float probability;
	public bool on_start;
	public bool hasFeature = true;
}

public class AutoCreateFruits_AlgorithmExtension: AlgorithmExtension
{
	private readonly AutoCreateFruitsFeature.Config config;

	public AutoCreateFruits_AlgorithmExtension(AutoCreateFruitsFeature.Config config)
	{
		this.config = config;
	}

	private AutoCreateFruits_LevelInfo info;
	private ShuffleMatch3Core core;
	private float _appear_probability;

	private Fruit createFruit(Point p)
	{
		// Once the main level has finished, this creator produces no fruit.
		if (core.gameRunner.mainLevelFinished) return null;

		float rand = UnityEngine.Random.value;
		// A null result means this creator adds nothing for the cell.
		if (rand <= _appear_probability)
		{
			Fruit template = config.fruitTemplate;
			// When the template list is set, a random pick from it replaces the single template.
			if (config.fruitTemplateMultiple != null) {
				template = URandom.getArrayRandomElement(config.fruitTemplateMultiple);
			}
			// The new fruit copies the template's colour, type and line direction but takes a
			// fresh id.
			return new Fruit(algorithm.NextID, template.color, template.type, template.lineDirection);
		}
		return null;
	}

	public override void init()
	{
		// ShuffleMatch3Core must be registered before this extension. Otherwise getExtension
		// returns null and the next lines fail.
		info = algorithm.level_info.getExtensionInfo<AutoCreateFruits_LevelInfo>(config.levelInfoId);
		float probability = info.probability;
		core = algorithm.getExtension<ShuffleMatch3Core>(ShuffleMatch3Core.ID);
		int co = core.fruitSpawn.getColorsCount();
		// The level probability is scaled by 1/(colours+1). With 5 colours and a probability of
		// 0.6, the chance is 0.6/6 = 0.1 per spawn.
		_appear_probability = (1.0f / (co + 1)) * probability;
		
		if(info.on_start) {
			core.fruitSpawn.addStartFruitCreator(new RandomFruitCreator(createFruit));
		}
		core.fruitSpawn.addFallingFruitCreator(new RandomFruitCreator(createFruit));
	}
}

public class AutoCreateFruitsFeature: Feature
{
	public class Config {
		public Fruit fruitTemplate;
		public List<Fruit> fruitTemplateMultiple;

		public string levelInfoField;
		public string featureName;

		public int levelInfoId;
		public int extensionId;
	}
	//позволяет появляться в таблице фруктам


	protected Config config;

	protected AutoCreateFruitsFeature() { }

	protected virtual void setConfig(Config newConfig) {
		config = newConfig;
	}

	public override void init()
	{
		// Must run before readLevelInfo and getAlgorithmExtensions, because both use levelInfoId.
		config.levelInfoId = LevelInfo.getExtensionID();
		config.extensionId = AlgorithmExtension.assignExtensionID();
	}

	private void readLevelInfo(LevelInfo self, JSONObject level_info)
	{
		// Levels without the configured field are left unchanged here.
		if (level_info.hasKey(config.levelInfoField))
		{
			JSONObject field = level_info.getObject(config.levelInfoField);
			float prob = field.getFloat("probability");
			bool onStart = field.getBool("on_start");
			var ext = self.getExtensionInfo<AutoCreateFruits_LevelInfo>(config.levelInfoId);
			ext.hasFeature = true;
			ext.probability = prob;
			ext.on_start = onStart;
		}
	}

	public override void enableFeature(LevelInfo self)
	{
		AutoCreateFruits_LevelInfo ext = self.getExtensionInfo<AutoCreateFruits_LevelInfo>(config.levelInfoId);
		ext.hasFeature = true;
	}

	public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level)
	{
		// Only levels holding info under levelInfoId get the extension. Others get null, meaning
		// no extension.
		if (level.hasExtensionInfo(config.levelInfoId))
		{
			List<AlgorithmExtension> exts = new List<AlgorithmExtension>();
			exts.Add(new AutoCreateFruits_AlgorithmExtension(config));
			return exts;
		}
        return null;
	}

	public override List<LevelReader> getLevelReaders()
	{
		List<LevelReader> list = new List<LevelReader>();
		list.Add(readLevelInfo);
		return list;
	}

	public override string getId()
	{
		return config.featureName;
	}
}
