/*
 * Shows one board item as either a static 2D sprite widget or a DragonBones animation widget on
 * the same GameObject, chosen by the FeatureSprite assigned to spriteName. Setting spriteName,
 * depth, width or height stores the value and acts only when it changes. A new spriteName swaps in
 * the needed widget type, and every setter then pushes the cached depth and size onto whichever
 * widget is active. makeWidgetActive destroys the current widget and adds the other type, so at
 * most one of sprite and dragonBonesRenderer refers to a live component.
 */
using System;
using DragonBones.Unity;
using UnityEngine;

public class TableSprite : MonoBehaviour {
    public UTweenable node;

    [SerializeField]
  	private UI2DSprite sprite;

  	[SerializeField]
    private UIDragonBones dragonBonesRenderer;

    [NonSerialized]
    public Fruit fruit;


	/// <summary>
	/// These cached values are what updateDimensions copies onto the active widget, so they survive
	/// a widget swap.
	/// </summary>
	private int activeDepth;
	private FeatureSprite activeSpriteName;

    private UIWidget activeWidget;

    private int mWidth;

    private int mHeight;

    public UIDragonBones getDragonBonesRenderer()
    {
        return this.dragonBonesRenderer;
    }

    public UI2DSprite getSpriteRenderer()
    {
        return this.sprite;
    }

	public FeatureSprite spriteName {
		get { return activeSpriteName; }
		set {
			// Assigning a value equal to the current one does nothing, so no widget swap or clip
			// restart happens.
			if (activeSpriteName != value) {
				activeSpriteName = value;
				updateSprite();
			}
		}
	}

    public int depth {
        get { return activeDepth; }
        set {
            if (activeDepth != value) {
                activeDepth = value;
                updateDimensions();
            }
        }

    }

    public int width {
        get { return mWidth; }
        set {
            if (mWidth != value) {
                mWidth = value;
                updateDimensions();
            }
        }
    }

    public int height {
        get { return mHeight; }
        set {
            if (mHeight != value) {
                mHeight = value;
                updateDimensions();
            }
        }
    }

    /// <summary>
    /// A null name clears both renderers without swapping widgets; a type that is neither sprite
    /// nor animation only reapplies dimensions.
    /// </summary>
    private void updateSprite() {
        if (activeSpriteName == null) {
            if (sprite != null) {
                sprite.sprite2D = null;
            }

            if (dragonBonesRenderer != null) {
                dragonBonesRenderer.clip = null;
            }
        } else if (activeSpriteName.type == FeatureSprite.Type.DragonBonesAnimation) {
            activateDragonBones();
        } else if (activeSpriteName.type == FeatureSprite.Type.Sprite) {
			activateSprite();
		}
        updateDimensions();
    }

    private void activateDragonBones() {
        DragonBonesClip dragonBonesClip = activeSpriteName.dragonBonesAnimation;

        if (dragonBonesClip != null) {
            // The GameObject is renamed after the clip, while activateSprite renames node instead.
            gameObject.name = dragonBonesClip.clipName;
        }

        dragonBonesRenderer = makeWidgetActive<UIDragonBones>();
        dragonBonesRenderer.clip = dragonBonesClip;

        // NoAnimation only assigns the clip; the other modes start it once or on a loop.
        if (activeSpriteName.mode == FeatureSprite.AnimationMode.NoAnimation) {
            //don't play animations
        } else if (activeSpriteName.mode == FeatureSprite.AnimationMode.PlayClipOnce) {
            dragonBonesRenderer.playCurrentClip();
        } else if (activeSpriteName.mode == FeatureSprite.AnimationMode.PlayInfinite) {
            dragonBonesRenderer.playInfiniteCurrentClip();
        }
    }

    /// <summary>
    /// Looks up the current UIWidget once; if it is already a T it is reused. Otherwise its depth
    /// and size are copied, both typed references are cleared, it is destroyed and a new T is added
    /// with the copied values. The object must already carry a UIWidget, since its depth is read.
    /// </summary>
    private T makeWidgetActive<T>() where T: UIWidget {
        if (activeWidget == null) {
            activeWidget = gameObject.GetComponent<UIWidget>();
        }
        T activeTypedWidget = activeWidget as T;

        if (activeTypedWidget != null) {
            return activeTypedWidget;
        }

        int depth = activeWidget.depth;
        int width = activeWidget.width;
        int height = activeWidget.height;

        sprite = null;
        dragonBonesRenderer = null;

        // Unity's Destroy takes effect at the end of the frame, but activeWidget is switched to
        // the new component at once.
        Destroy(activeWidget);

        activeTypedWidget = gameObject.AddComponent<T>();
        activeTypedWidget.depth = depth;
        activeTypedWidget.width = width;
        activeTypedWidget.height = height;
        activeWidget = activeTypedWidget;

        return activeTypedWidget;
    }

    private void activateSprite() {
        sprite = makeWidgetActive<UI2DSprite>();
        Sprite newSprite = activeSpriteName.sprite;

        sprite.sprite2D = newSprite;

        if (newSprite != null) {
            node.name = newSprite.name;
        }
    }

    /// <summary>
    /// Does nothing while the object has no UIWidget; the cached values are applied on a later
    /// call.
    /// </summary>
    private void updateDimensions() {
        if (activeWidget == null) {
            activeWidget = GetComponent<UIWidget>();
        }

        if (activeWidget != null) {
            activeWidget.depth = activeDepth;
            activeWidget.width = mWidth;
            activeWidget.height = mHeight;
        }
    }

}
