/*
 * Base for game features. Every hook returns null or does nothing, so a feature overrides only the
 * maps, level readers and algorithm extensions it provides. A null from getAlgorithmExtensions
 * means the level gets none.
 */
using System.Collections.Generic;

public class Feature
{
	public Feature()
	{}

	public virtual void init()
	{}

	public virtual Dictionary<string, int> getColorsMap()
	{
		return null;
	}

	public virtual Dictionary<string, int> getFruitTypeMap()
	{
		return null;
	}

	public virtual Dictionary<string, int> getFruitLineDirectionMap()
	{
		return null;
	}

	public virtual Dictionary<string, int> getAimTaskTagsMap()
	{
		return null;
	}

	public virtual List<LevelReader> getLevelReaders()
	{
		return null;
	}

	public virtual List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level)
	{
		return null;
	}

	public virtual string getId()
	{
		return null;
	}

	public virtual void enableFeature(LevelInfo self)
	{ }
}
