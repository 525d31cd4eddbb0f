/*
 * Builds the placed sprite for a chocolate maker: a ring sprite that spins without end plus the
 * main sprite, both joined into a new LayerTexture.
 */
using System;
using UnityEngine;

public class ChocolateMaker_BasicAnimationExtension : Layers_BasicAnimationExtension
{
	public ChocolateMaker_BasicAnimationExtension(StandartLayers.Config config) : base(config)
	{
	}

	public override LayerTexture createLayerTextureForPlacing(UnityEngine.Vector2 point, int layers, DrawZone zone, int zorder, bool preferStatic = false)
	{
		LayerTexture layer = createLayer();
		FeatureSprite outlineSprite = layer.spriteFunction(2);
		TableSprite progressBg = parent.createSpriteOptimised(outlineSprite, zone, zorder);
		
		FeatureSprite sprite = layer.spriteFunction(1);
		TableSprite texture = parent.createSpriteOptimised(sprite, zone, zorder);

		// Random start angle, then an endless RotateBy of 810 degrees over 5.
		progressBg.node.setRotation(UnityEngine.Random.value * 360f);
		tween.runAction(progressBg.node, UTweenAction.RepeatForever(UTweenAction.RotateBy(5f, 810f)), 0);
		
		// Only the ring is positioned here, scaled by the layer count; the main sprite is stored
		// as layer.texture.
		placeTexture(progressBg, point, getLayerScale(layers));

		layer.layers = layers;
		layer.texture = texture;
		
		return layer;
	}
}
