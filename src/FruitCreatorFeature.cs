/*
 * Layer feature whose config makes FruitCreator_AlgorithmExtension the algorithm extension and
 * holds the fruit template and counts. On init it creates a fly tag and fly state in the same way
 * as the flying layer.
 */
using UnityEngine;

public class FruitCreatorFeature : StandartLayers
{
	protected FruitCreatorFeature(CreatorConfig config) : base(config) {}

	public class CreatorConfig : StandartLayers.Config
	{
		public Fruit fruitTemplate;
		public int StateFlyTag;
		public int StateFlyPerformFly;
		
		static StandartLayers.AlgorithmExtensionCreator agl;
		public  CreatorConfig() {
			algorithmCreator = CustomCreate;
		}
		
		/// <summary>
		/// stepsBeforeCreation is the layer count at which the next hit creates fruits, and
		/// createFruits caps how many are made each time.
		/// </summary>
		public int stepsBeforeCreation = 3;
		public int createFruits = 4;
	}
	
	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		return new FruitCreator_AlgorithmExtension(config);
	}
	
	public override void init() {
		base.init();
		var config = this.config as CreatorConfig;
		
		config.StateFlyTag = config.stateId.createTag();
		config.StateFlyPerformFly = config.stateId.createState(config.StateFlyTag);
	}
}
