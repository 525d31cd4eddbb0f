/*
 * Links maker cells into chocolate spreading: on init it hands the chocolate extension the maker's
 * layer id, and it draws makers with their own animation extension.
 */
using System.Collections.Generic;

public class ChocolateMaker_AlgorithmExtension : Layers_AlgorithmExtension
{
	public ChocolateMaker_AlgorithmExtension(StandartLayers.Config config) : base(config)
	{
	}

	public override void init()
	{
		base.init();
		
		Chocolate_AlgorithmExtension extension = algorithm.getExtension<Chocolate_AlgorithmExtension>(ChocolateFeature.AlgorithmExtensionId);
		
		extension.enableChocolateMaker(config.layerInfo.layerId);
	}

	public override List<AnimationExtension> getAnimationExtensions()
	{
		List<AnimationExtension> list = new List<AnimationExtension>();
		list.Add(new ChocolateMaker_BasicAnimationExtension(config));
		return list;
	}
}
