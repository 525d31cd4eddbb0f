/*
 * A LayerTexture holds either a created table sprite with its layer count, or a template. A
 * template has no texture but stores the zone, draw order and sprite function needed to create
 * that sprite later.
 */
using UnityEngine;

public class LayerTexture
{
	public TableSprite texture;
	public int layers;
	public int order;
	public DrawZone zone;
	public BasicAnimation.GetSprite spriteFunction;

	public LayerTexture()
	{
	}

	public LayerTexture(TableSprite texture, int layers)
	{
		this.texture = texture;
		this.layers = layers;
	}

	public static LayerTexture createTemplate(BasicAnimation.GetSprite spriteFunction, DrawZone zone, int order)
	{
		return new LayerTexture(null, 0)
		{
			spriteFunction = spriteFunction,
			zone = zone,
			order = order,
		};
	}

	/// <summary>
	/// The copy keeps zone, order and sprite function, but starts with no texture and zero layers.
	/// </summary>
	public LayerTexture cloneTemplate()
	{
		return new LayerTexture()
		{
			texture = null,
			layers = 0,
			order = order,
			zone = zone,
			spriteFunction = spriteFunction,
		};
	}
}
