/*
 * Specialises the auto-create feature for chameleon fruits. init allocates a new fruit type and
 * registers it as a coloured type. It then builds two templates of that type in colours A and B,
 * so the base spawner picks between them at random. Levels with the feature's info get both the
 * auto-create extension and the chameleon extension, and the two share one config object.
 */
using System.Collections.Generic;

public class ChameleonFeature: AutoCreateFruitsFeature
{
	public class ChameleonConfig: AutoCreateFruitsFeature.Config {
		public int fruitColorA;
		public int fruitColorB;
		public int fruitType;
		public Fruit fruitTemplateA;
		public Fruit fruitTemplateB;
		public string fruitTypeName;
		public int chameleonExtensionId;
	}

	ChameleonConfig ch_config;

	protected ChameleonFeature() { }

	/// <summary>
	/// Keeps the typed config here and also hands the same object to the base class.
	/// </summary>
	protected void setConfig(ChameleonConfig newConfig) {
		ch_config = newConfig;
		base.setConfig(newConfig);
	}

	public override void init()
	{
		ch_config.fruitType = FruitType.getId();
		Fruit.registerColorFruitType(ch_config.fruitType);

		ch_config.fruitTemplateA = new Fruit(0, ch_config.fruitColorA, ch_config.fruitType, 0);
		ch_config.fruitTemplateB = new Fruit(0, ch_config.fruitColorB, ch_config.fruitType, 0);
		// With the single template cleared, the spawner relies on the two-entry template list.
		ch_config.fruitTemplate = null;
		ch_config.fruitTemplateMultiple = new List<Fruit>() {
			ch_config.fruitTemplateA,
			ch_config.fruitTemplateB,
		};

		ch_config.chameleonExtensionId = AlgorithmExtension.assignExtensionID();

		// base.init runs after chameleonExtensionId is assigned, so that id comes first and the
		// base extensionId comes after it.
		base.init();
	}

	public override Dictionary<string, int> getFruitTypeMap()
	{
		var list = new Dictionary<string, int>();
		list.Add(ch_config.fruitTypeName, ch_config.fruitType);
		return list;
	}

	public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level)
	{
		if (level.hasExtensionInfo(config.levelInfoId))
		{
			List<AlgorithmExtension> exts = new List<AlgorithmExtension>();
			exts.Add(new AutoCreateFruits_AlgorithmExtension(ch_config));
			exts.Add(new Chameleon_AlgorithmExtension(ch_config));
			return exts;
		}
        return null;
	}
}
