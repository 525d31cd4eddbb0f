using DragonBones.Unity;
using System.Collections.Generic;
using UnityEngine;

public class Layers_Prefab : Sources.common.gameLevel.Animation.FeaturePrefabBase {
	[Header("Layers")]
	public List<Sprite> layers;//list of static sprites
	//list of layers dragonbones animation, individual for each layer
	public List<DragonBonesClip> layersAnimation;
	public FeatureSprite.AnimationMode layerAnimationMode = FeatureSprite.AnimationMode.PlayClipOnce;

	[Header("Sounds")]
	public AudioClip soundRemoveLayer;
	public AudioClip soundAddLayer;

	[Header("Detonations")]
	public Sprite detonateParticles;
	//individual particles for each layer destruction
	public List<DragonBonesClip> detonateLayersAnimation = new List<DragonBonesClip>();
	public DragonBonesClip detonateAnimation;//default detonation
	public DragonBonesClip addLayerAnimation;
	public Color detonateParticlesColor = Color.white;

    /// <summary>
    /// returns sprite for the layer or null if there is not sprite (layer < 1)
    /// </summary>
    private Sprite getLayerStaticSprite(int layer_number)
    {
        Sprite layer_sprite = null;
        if (layer_number >= layers.Count)
        {
            layer_number = layers.Count - 1;
        }
        if (layer_number > 0)
        {
            layer_sprite = layers[layer_number];
        }
        return layer_sprite;
    }

    /// <summary>
    /// gets layer sprite function, layer_number is number of layers
    /// </summary>
    public virtual FeatureSprite getSprite(int layer_number)
    {
        Sprite layer_sprite = getLayerStaticSprite(layer_number);
        if (layer_number > 0 && layer_number < layersAnimation.Count)
        {
            var clip = layersAnimation[layer_number];
            if (DragonBonesClip.isValid(clip))
            {
                return new FeatureSprite(clip, layer_sprite) { mode = this.layerAnimationMode };
            }
        }
        return new FeatureSprite(layer_sprite);
    }

    /// <summary>
    /// Takes layerNumber - number of layer which is destoyed!
    /// </summary>
    public DragonBonesClip getLayerDetonationAnimation(int layerNumber)
    {
        if (layerNumber >= 0 && layerNumber < detonateLayersAnimation.Count)
        {
            DragonBonesClip atlasClip = detonateLayersAnimation[layerNumber];
            if (DragonBonesClip.isValid(atlasClip))
            {
                return atlasClip;
            }
        }
        return detonateAnimation;
    }

	public override System.Collections.Generic.List<DragonBonesClip> getDragonBonesClips() {
        var e = new List<DragonBonesClip>();
        e.Add(detonateAnimation);
        e.Add(addLayerAnimation);

        var r = e;

        r.AddRange(detonateLayersAnimation);
        r.AddRange(layersAnimation);

        return r;
    }

}
