/*
 * Animates one layer feature on the board: it builds layer sprites for cells, and it reacts to the
 * feature's add, remove and multilayer-remove states. init must run first, because it fetches the
 * prefab and builds the template that every later layer texture is cloned from. Each board cell
 * keeps its layer count and sprite in a LayerTexture. Each state change adjusts that count, builds
 * a new sprite for the new count, and cross-fades it with the old one. A DragonBones clip or a
 * flash particle marks the change. Only one of the single-cell and multilayer texture creators is
 * offered, chosen by isMultiLayer.
 */
using DragonBones.Unity;
using System.Collections.Generic;
using UnityEngine;


//common state manager for all layers
public class Layers_BasicAnimationExtension : BasicAnimationExtension
{
    //common layers config
    public StandartLayers.Config config;
    /// <summary>
    /// Copied from the layer info in the constructor. It decides whether getLayerTexturesCreators
    /// or getMultiLayerTexturesCreators returns the creator, and the other returns null.
    /// </summary>
    public bool isMultiLayer;
	/// <summary>
	/// Set in init by looking up the extension prefab under the feature name. Sprites, sounds and
	/// detonation clips all come from it, so no method that reads it may run before init.
	/// </summary>
	protected Layers_Prefab prefab;
    //current layer id
    private readonly int layer_id;
    //default layer template
    protected LayerTexture template;

    /// <summary>
    /// Only stores config values. Lookups that need the parent are left to init.
    /// </summary>
    public Layers_BasicAnimationExtension(StandartLayers.Config config)
    {
        this.config = config;
        this.layer_id = config.layerInfo.layerId;
        this.isMultiLayer = config.layerInfo.isMultiLayer;
    }

	public override void init()
    {
		// The prefab's getSprite method becomes the sprite function of the template, so each layer
		// count is turned into a sprite by the prefab.
		prefab = parent.getExtensionPrefab<Layers_Prefab>(config.featureName);
        //creating template for customer layers
        template = LayerTexture.createTemplate(prefab.getSprite, config.drawZone, config.drawOrder);
    }

    /// <summary>
    /// Creates default layer texture
    /// </summary>
    protected virtual LayerTexture createLayer()
    {
        //clone default layer
        var layerTexture = this.template.cloneTemplate();
        //return this managed layers
        return layerTexture;
    }
    /// <summary>
    /// Place texture on Logic table
    /// </summary>
	protected virtual void placeTexture(TableSprite sp, Vector2 point, float layer_scale)
	{
		// Rotates the sprite by the negative of the table's rotation angle. This keeps the layer
		// art turned opposite to the table.
		if (config.rotateWithTable) {
			sp.node.setRotation(-parent.table_info.direction_rotationAngle);
		}

		// The sprite is placed at the cell point, shifted by moveLayerRelative when moveLayer is
		// set. For example, point (3,4) with offset (0,0.5) is placed at (3,4.5).
		Vector2 movedPoint = point;

	    if (config.moveLayer)
	    {
	        movedPoint += config.moveLayerRelative;
	    }

	    // The width is the parent's real width times the layer scale, cut to an int. For example,
	    // 80 × 1.2 gives 96.
	    parent.placeTextureOnTableExtended (sp, (int)(parent.real_width * layer_scale), movedPoint);
	}

    /// <summary>
    /// Creates layer texture for current layers
    /// </summary>
    public virtual LayerTexture createLayerTextureForPlacing(Vector2 point, int layers, DrawZone zone, int zorder, bool preferStatic = false)
    {
        var lt = this.createLayer();
        // Asks the cloned template's sprite function for the sprite that matches this layer count.
        FeatureSprite fs = lt.spriteFunction(layers);
		// When preferStatic is set and the sprite is a DragonBones animation with a fallback
		// sprite, that fallback is used alone, so the layer shows as a still image.
		if (preferStatic && fs.sprite != null && fs.type == FeatureSprite.Type.DragonBonesAnimation) {
			fs = new FeatureSprite (fs.sprite);
		}
	    
        // The point argument is not used here. Callers place the returned texture themselves with
        // placeTexture.
        TableSprite sp = parent.createSpriteOptimised(fs, zone, zorder);
	    
        lt.layers = layers;
	    
        lt.texture = sp;
	    
        return lt;
    }

	protected virtual float getLayerScale(int layers)
	{
		// A per-count scale list takes priority. For example, with layerScaleByLayer [1, 0.8,
		// 1.2], 2 layers give 1.2, and 3 layers are past the list and fall back to layerScale.
		if (config.layerScaleByLayer != null && layers < config.layerScaleByLayer.Count) {
			return config.layerScaleByLayer [layers];
		}
		return config.layerScale;
	}

    /// <summary>
    /// Retrieves texture for layer.
    /// </summary>
    /// <param name="layers">Number of layers</param>
    protected virtual LayerTexture createLayerTexture(Point point, int newLayerId, int layers, bool preferStatic)
    {
        // Each registered creator is called for every layer id. It returns null for any id that is
        // not this extension's, so another extension can answer.
        if (newLayerId == this.layer_id)
        {
            var layer = this.createLayerTextureForPlacing(point, layers, this.template.zone, this.template.order, preferStatic);
            
            // The texture uses the template's draw zone and order, and the scale for this exact
            // layer count.
            this.placeTexture(layer.texture, point, getLayerScale(layers));
            
            return layer;
        }
        return null;
    }

    /// <summary>
    /// Averages the points to find the middle of a multilayer. For example, (0,0), (2,0), (0,2) and
    /// (2,2) give (1,1). The list must not be empty, because the first element is read directly.
    /// </summary>
    private Vector2 getCenter(List<Point> points)
    {
        Vector2 center = points[0];

        for (int i = 1; i < points.Count; i++)
        {
            Point point = points[i];
            center.x += point.x;
            center.y += point.y;
        }

        center.x /= points.Count;
        center.y /= points.Count;

        return center;
    }

    /// <summary>
    /// Retrieves texture for multilayer.
    /// </summary>
    /// <param name="layer">Multilayer to place</param>
    protected virtual LayerTexture createMultiLayerTexture(Point point, int newLayerId, MultiLayer layer)
    {
        if (newLayerId == this.layer_id)
        {
            // A multilayer covers several cells, but only its first point builds the texture. This
            // gives one sprite per multilayer, and the other cells get null.
            if (!point.Equals(layer.points[0]))
            {
                return null;
            }

            // The sprite is drawn at the average of all covered cells, not at the first cell.
            var center = getCenter(layer.points);

            var layerTexture = this.createLayerTextureForPlacing(center, layer.layers, this.template.zone, this.template.order);

            this.placeTexture(layerTexture.texture, center, getLayerScale(layer.layers));

            return layerTexture;
        }

        return null;
    }

    /// <summary>
    /// Process adding or removing of layer
    /// </summary>
	private void processLayers(StateChange state, AudioClip sound, LayerProcessingType mode)
    {
        Point point = state.point;
        FruitCell cell = parent.getFruitCell(point);

		Layers_DetonationInfo e_info = state.argument as Layers_DetonationInfo;
		int i_layerId = e_info.layerId;
		// A cell with no entry for this layer id gets a fresh template clone. An add state can
		// therefore reach a cell that had no layers before.
		if (!cell.layerTextures.ContainsKey (i_layerId)) {
			cell.layerTextures [i_layerId] = createLayer ();
		}
		LayerTexture lt = cell.layerTextures[i_layerId];

		int layerDiff = e_info.layerDiff;
		// The count changes by the signed layerDiff. A new sprite is built for the new count, and
		// the old sprite is kept so it can animate out.
		if (lt != null) {
        	TableSprite old_texture = lt.texture;
			lt.layers += layerDiff;

            var new_texture = parent.createSpriteByTemplate(lt, lt.layers);
            lt.texture = new_texture;

			//playing sound
			if (sound != null) {
				SoundManager.playEffectOnce(sound, 50);
			}

    		// Turns the board cell point into a display position for the effect particles.
    		Vector2 cellPosition = parent.pointToPoint((Vector2)point);

            float duration = state.durationTime;
            // The same state duration drives both the fade of the new sprite and the shrink of the
            // old sprite.
            this.swapRemovableTextures(duration, old_texture, new_texture, point, e_info.showNewImmediate, getLayerScale(lt.layers));

            if (mode == LayerProcessingType.RemoveLayer)
            {
                // Subtracting the diff again gives the count before the change. For example, 3
                // layers with diff -1 give lt.layers 2 and newLayers 3, so the detonation clip is
                // picked for the layer that was destroyed.
                var newLayers = lt.layers - layerDiff;

                // The flash particle is shown only when no valid DragonBones clip could be played
                // and the state asks for a detonation effect.
                if (!this.playDragonBonesParticle(prefab.getLayerDetonationAnimation(newLayers), cellPosition) && e_info.showDetonationEffect)
                {
                    this.showRemovableDetonationEffects(duration, cellPosition, null);
                }
            }
            else if (mode == LayerProcessingType.AddLayer)
            {
                // Adding a layer works the same way, but it always uses the single
                // addLayerAnimation clip.
                if (!this.playDragonBonesParticle(prefab.addLayerAnimation, cellPosition) && e_info.showDetonationEffect)
                {
                    this.showRemovableDetonationEffects(duration, cellPosition, null);
                }
            } 
		}
    }

    /// <summary>
    /// Spawns new DragonBones clip for destroyed layers
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="cellPosition"></param>
    private bool playDragonBonesParticle(DragonBonesClip clip, Vector2 cellPosition)
    {
        // A false result tells the caller to fall back to the flash particle.
        if (!DragonBonesClip.isValid(clip))
        {
            return false;
        }

        var featureSprite = new FeatureSprite(clip);
        // The clip sprite is drawn in the score zone at order 550, which is the order this method
        // uses to put clips over the board sprites.
        var barrier = this.parent.createForTable(featureSprite, 550, DrawZone.ScoreZone);

        this.parent.placeParticle(cellPosition, barrier);

        var animation = barrier.getDragonBonesRenderer();
        // If the created sprite has no DragonBones renderer, this also returns false, so the
        // caller shows the fallback effect.
        if (animation == null)
        {
            return false;
        }

        // The clip plays with count 1, and the callback removes the sprite from its parent when
        // the clip finishes.
        animation.playClip(clip, 1,
            new CallbackVoid(() => {
                this.tween.runAction(barrier.node, UTweenAction.RemoveFromParent());
            }));
        return true;
    }

    /// <summary>
    /// Process removing of multilayers
    /// </summary>
    private void processMultiLayers(StateChange state, AudioClip sound)
    {
        Layers_DetonationInfo e_info = state.argument as Layers_DetonationInfo;
        MultiLayer ml = e_info.multiLayer;

        // The multilayer's texture is stored in the cell of its first point, which matches where
        // createMultiLayerTexture builds it.
        Point point = ml.points[0];
        FruitCell cell = parent.getFruitCell(point);

        int i_layerId = e_info.layerId;
        if (!cell.layerTextures.ContainsKey(i_layerId))
        {
            // Unlike processLayers, this method creates no entry. The multilayer texture must
            // already exist in the first point's cell.
            throw new System.NotImplementedException();
        }
        LayerTexture lt = cell.layerTextures[i_layerId];

        int layerDiff = e_info.layerDiff;
        if (lt != null)
        {
            TableSprite old_texture = lt.texture;
            lt.layers += layerDiff;

            var new_texture = parent.createSpriteByTemplate(lt, lt.layers);
            lt.texture = new_texture;

            //playing sound
            if (sound != null)
            {
                SoundManager.playEffectOnce(sound, 50);
            }

            // The sprite and the effect are centred on the average of all covered points.
            var center = this.getCenter(ml.points);

            var cellPosition = parent.pointToPoint(center);

            float duration = state.durationTime;
            this.swapRemovableTextures(duration, old_texture, new_texture, center, e_info.showNewImmediate, getLayerScale(lt.layers));

            // Multilayer removal has no DragonBones clip, so the flash is shown only when the
            // state asks for it.
            if (e_info.showDetonationEffect)
            {
                this.showRemovableDetonationEffects(duration, cellPosition, null);
            }
        }
    }

	private TableSprite getDetonateFruitFlashParticle(float Particle_Duration, float textures_scale, Color color, float scale = 0.7f) {
		FeatureSprite particleSprite = new FeatureSprite (prefab.detonateParticles);

        var sp = parent.createSpriteOptimised (particleSprite, config.drawZone, 250);

		// textures_scale cancels out when it is non-zero, leaving 0.45 × scale. With the default
		// of 0.7, the start scale is 0.315.
		float flash_scale = ((textures_scale * 0.3f) / textures_scale) * scale * 1.5f;
		sp.node.setScale(new Vector2(flash_scale, flash_scale));
		// The pixel size is cell_size × textures_scale × scale × 1.5. For example, 60 × 2 × 0.7 ×
		// 1.5 gives 126.
		sp.width = Mathf.RoundToInt(parent.cell_size * textures_scale * scale * 1.5f);
		sp.height = Mathf.RoundToInt(parent.cell_size * textures_scale *scale * 1.5f);

		UI2DSprite ren2 = sp.getSpriteRenderer ();
		ren2.color = color;
		// Over half the particle duration, the flash grows to full scale while it fades to zero
		// alpha, and then it is removed.
		tween.runAction(sp.node, UTweenAction.ScaleTo (Particle_Duration * 0.5f, 1), 0);
		tween.runAction(sp.node, UTweenAction.FadeToWidget(Particle_Duration * 0.5f, 0f).then(UTweenAction.RemoveFromParent()), 0 );

		return sp;
	}


    /// <summary>
    /// Shows detonation effects for removable textures 
    /// </summary>
    void showRemovableDetonationEffects(float duration, Vector2 cell_position, ScoreColor color) {
		// The flash lasts 1.5 times the state duration, and its size uses twice the parent's
		// texture scale.
		parent.placeParticle(cell_position, getDetonateFruitFlashParticle(duration * 1.5f, parent.textures_scale * 2, prefab.detonateParticlesColor));
    }

    /// <summary>
    /// Swaps texture for removable textures
    /// </summary>
    void swapRemovableTextures(float duration, TableSprite old_texture, TableSprite new_texture, Vector2 point, bool new_immediate, float layer_scale) {
		float animateTime = duration;
		// A null new sprite is allowed, for example when a count has no sprite. Only the old
		// sprite is then animated.
		if (new_texture != null) {
			placeTexture (new_texture, point, layer_scale);
			// If the new sprite is not shown at once, it starts transparent and fades in over the
			// whole duration.
			if (!new_immediate) {
				new_texture.node.setAlphaWidget (0);
				tween.runAction (new_texture.node, UTweenAction.FadeToWidget (animateTime, 1), 0);
			}
		}

		if (old_texture != null) {
			// The old sprite shrinks to zero in half the duration and is then removed from its
			// parent.
			tween.runAction (old_texture.node, UTweenAction.ScaleTo (animateTime * 0.5f, 0).then(UTweenAction.RemoveFromParent()), 0);
		}
    }

    //callbacks ---------
    void addLayer(StateChange change)
    {
        this.processLayers(change, this.prefab.soundAddLayer, LayerProcessingType.AddLayer);
    }

    /// <summary>
    /// Remove layer
    /// </summary>
    void removeLayer(StateChange change)
    {
		this.processLayers(change, this.prefab.soundRemoveLayer, LayerProcessingType.RemoveLayer);
    }

    void removeMultiLayer(StateChange change)
    {
        // A multilayer removal with no argument is ignored.
        if(change.argument != null)
		    this.processMultiLayers(change, this.prefab.soundRemoveLayer);
    }

    /// <summary>
    /// defines action change_state call the method for that
    /// </summary>
    void onDetonate(StateChange change)
    {
        // The three state ids are the ones StandartLayers.init assigned to this feature's config.
        int newState = change.newState;
        if (newState == config.StateAddLayer)
        {
            addLayer(change);
        }
        else if (newState == config.StateRemoveLayer)
        {
            removeLayer(change);
        }
        else if (newState == config.StateRemoveMultiLayer)
        {
            this.removeMultiLayer(change);
        }
    }
    //callback ---------

    /// <summary>
    /// Registering all state change lister linked to this feature
    /// </summary>
    public override void registerStateListeners(StateRouter router)
    {
        // Listens only on the zone and tag from the config, so onDetonate receives just this
        // feature's states.
        router.registerNewStateListener(config.StateZone, config.StateTag, new StateListener(this.onDetonate));
    }

    /// <summary>
    /// Returns layer function creators
    /// </summary>
    public override List<LayerTextureCreator> getLayerTexturesCreators()
    {
        // A multilayer feature offers no single-cell creator.
        if(this.isMultiLayer)
        {
            return null;
        }

        var outer = new List<LayerTextureCreator>();

        outer.Add(new LayerTextureCreator(this.createLayerTexture));

        return outer;
    }

    public override List<MultiLayerTextureCreator> getMultiLayerTexturesCreators()
    {
        // A single-cell feature offers no multilayer creator.
        if( ! this.isMultiLayer)
        {
            return null;
        }

        var outer = new List<MultiLayerTextureCreator>();

        outer.Add(new MultiLayerTextureCreator(this.createMultiLayerTexture));

        return outer;
    }

    /// <summary>
    /// Selects which clip processLayers plays: the detonation clip for the removed count, or the
    /// add-layer clip.
    /// </summary>
    private enum LayerProcessingType { AddLayer, RemoveLayer }
}
