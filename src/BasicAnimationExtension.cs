/*
 * Base for extensions tied to a BasicAnimation. setAnimation stores that animation and its tween
 * manager. The virtual creator and colour lists return null unless a subclass overrides them.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicAnimationExtension : AnimationExtension {
	public BasicAnimation parent;
	public UTweenManager tween;

	public override void setAnimation(AnimationInterface animation) {
		// The argument must be a BasicAnimation, because the next line reads its tween.
		parent = animation as BasicAnimation;
		tween = parent.tween;
	}

	public virtual List<FruitSpriteCreator> getFruitCreators() {
		return null;
	}

	public virtual List<GetFruitColor> getFruitColors() {
		return null;
	}

	public virtual List<LayerTextureCreator> getLayerTexturesCreators() {
		return null;
	}

	public virtual List<MultiLayerTextureCreator> getMultiLayerTexturesCreators() {
		return null;
	}
}
