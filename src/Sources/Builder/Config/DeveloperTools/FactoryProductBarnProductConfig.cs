/*
 * Factory product config; it adds nothing to the base product config.
 */
using DragonBones.Unity;
using UnityEngine;

namespace Sources.Builder.Config.DeveloperTools
{
	public class FactoryProductBarnProductConfig : BaseBarnProductConfig
	{

	}

}
