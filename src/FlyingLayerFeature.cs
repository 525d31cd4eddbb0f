/*
 * A layer feature whose init, after the base setup, creates a state tag and a fly state under it
 * in the config's state id. The algorithm and animation extensions use these to send and listen
 * for flights.
 */
using UnityEngine;

public class FlyingLayerFeature : StandartLayers
{
	protected FlyingLayerFeature(FlyConfig config) : base(config) {}

	public class FlyConfig : StandartLayers.Config
	{
		public int StateFlyTag;
		public int StateFlyPerformFly;
	}
	
	public override void init() {
		base.init();
		var config = this.config as FlyConfig;
		
		config.StateFlyTag = config.stateId.createTag();
		config.StateFlyPerformFly = config.stateId.createState(config.StateFlyTag);
	}
}
