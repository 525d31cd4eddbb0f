/*
 * Animates a popup in and out and lays out its background from a size preset. On Start, BlackPopUp
 * or forceFadeIn fades in; every other size slides in, and signalOnMoveInFinished fires when that
 * ends. hide runs once per instance: BlackPopUp fades out, other sizes slide out, then the
 * caller's callback runs. The tween components and child references are found lazily and added
 * when absent.
 */
using System;
using UnityEngine;

public class PopUpHolder : MonoBehaviour 
{
	private UTweenManager _tween;
	private UTweenable _node;
	
	private UIWidget widget;

	/// <summary>
	/// Latches the first hide so later calls do nothing; their callbacks never run.
	/// </summary>
	private bool _hide_started = false;

	private PopUpBackground _background;
	private UI2DSprite _background_sprite;

	public Boolean forceFadeIn 		= false;
	public Boolean moveBottomToTop 	= false;

	/// <summary>
	/// Custom has no branch in updateSize, so its layout stays as set in the scene.
	/// </summary>
	public Size popUpSize = Size.Small;
	public enum Size 
	{
		Small		= 0,
		Big			= 1,
		BlackPopUp	= 2,
		Custom		= 3,
		BigSquare	= 4,
		SmallRectangle = 5,
		MiddleRectangle = 6
	}

	public SignalVoid signalOnMoveInFinished = new SignalVoid();
	
	/// <summary>
	/// Background size and centre offset in UI units.
	/// </summary>
	public class PopUpStyleSheet
	{
		public Vector2 backgroundSize;
		public Vector2 backgroundPosition = Vector2.zero;
	}
	
	static readonly PopUpStyleSheet StyleSmall = new PopUpStyleSheet()
	{
		backgroundSize = new Vector2(858,1010),
		backgroundPosition = Vector2.zero,
	};

	static readonly PopUpStyleSheet StyleBig = new PopUpStyleSheet()
	{
		backgroundSize = new Vector2(1434,894),
		backgroundPosition = new Vector2(0,34),
	};

	static readonly PopUpStyleSheet StyleBigSquare = new PopUpStyleSheet()
	{
		backgroundSize = new Vector2(1146,1010),
		backgroundPosition = new Vector2(0,0),
	};

	static readonly PopUpStyleSheet StyleSmallRectangle = new PopUpStyleSheet()
	{
		backgroundSize = new Vector2(717,447),
		backgroundPosition = new Vector2(0,0),
	};

	static readonly PopUpStyleSheet StyleMiddleRectangle = new PopUpStyleSheet()
	{
		backgroundSize = new Vector2(1004,626),
		backgroundPosition = new Vector2(0,0),
	};

    /// <summary>
    /// Lazily finds or adds the UTweenable that every animation in this class drives.
    /// </summary>
    private UTweenable node 	
	{
		get 
		{
			if (_node == null) 
			{
				//See if there is already a UTweenable on there
				_node = gameObject.GetComponent<UTweenable>();
				
				if (!_node)
					_node = gameObject.AddComponent<UTweenable>();
			}
			
			return _node;
		}
	}        

    private UTweenManager tween	
	{
		get 
		{
			if (_tween == null) 
			{
				//See if there is already a UTweenManager on there
				_tween = gameObject.GetComponent<UTweenManager>();
				
				if (!_tween)
					_tween = gameObject.AddComponent<UTweenManager>();
			}
			
			return _tween;
		}
	}
	
	/// <summary>
	/// Caches references only while they are null; the sprite lookup needs the background first.
	/// </summary>
	private void updateReferences()
	{
		if (widget == null)
		{
			widget = gameObject.GetComponent<UIWidget>();
		}

		if (_background == null)
		{
			_background = gameObject.GetComponentInChildren<PopUpBackground>();
		}

		if (_background_sprite == null && _background != null)
		{
			_background_sprite = _background.GetComponent<UI2DSprite>();
		}
	}

	private void setPopUpStyle(PopUpStyleSheet style)
	{
		Vector2 size = style.backgroundSize;
		Vector2 position = style.backgroundPosition;
		
		// Anchors are relative 0.5, the parent centre, with offsets of half the size plus the
		// position. For StyleBig: top 447+34=481, bottom -413, left -717, right 717.
		widget.topAnchor.Set(0.5f,size.y * 0.5f + position.y);
		widget.bottomAnchor.Set(0.5f,-size.y * 0.5f + position.y);
		widget.leftAnchor.Set(0.5f,-size.x * 0.5f + position.x);
		widget.rightAnchor.Set(0.5f,size.x * 0.5f + position.x);
		widget.UpdateAnchors();

		if (_background != null)
		{
			UI2DSprite sprite = _background.GetComponent<UI2DSprite>();
			// Recentres the background and sizes it to the style before refreshing anchors.
			sprite.transform.localPosition = Vector3.zero;
			sprite.width	= Mathf.RoundToInt (size.x);
			sprite.height 	= Mathf.RoundToInt (size.y);
			sprite.UpdateAnchors();

			// The close button's anchors are refreshed after the background is resized so it
			// follows the new edges.
			if(_background.closeButton != null)
			{
				UIWidget ClosButtonWidget = _background.closeButton.GetComponent<UIWidget>();
				ClosButtonWidget.UpdateAnchors();
			}
		}
	}

	private void updateSize()
	{
		updateReferences();

		if (popUpSize == Size.Small)
		{
			setPopUpStyle(StyleSmall);
			if (_background_sprite != null)
			{
				_background_sprite.sprite2D = _background.popupBackgroundSmall;
			}
		}
		else if (popUpSize == Size.Big) 
		{
			setPopUpStyle(StyleBig);
			if (_background_sprite != null)
			{
				_background_sprite.sprite2D = _background.popupBackgroundBig;
			}
		}
		else if (popUpSize == Size.BigSquare)
		{
			setPopUpStyle(StyleBigSquare);
			if (_background_sprite != null)
			{
				_background_sprite.sprite2D = _background.popupBackgroundBigSquare;
			}
		}
        else if (popUpSize == Size.BlackPopUp)
        {
            // Relative 0 and 1 with zero offsets stretch the widget over its whole parent; no
            // background sprite is set.
            widget.topAnchor.Set(1, 0);
            widget.bottomAnchor.Set(0, 0);
            widget.leftAnchor.Set(0, 0);
            widget.rightAnchor.Set(1, 0);
		}
		else if (popUpSize == Size.SmallRectangle)
		{
			setPopUpStyle(StyleSmallRectangle);
			if (_background_sprite != null)
			{
				_background_sprite.sprite2D = _background.popupBackgroundSmallRectangle;
			}
		}

		else if (popUpSize == Size.MiddleRectangle)
		{
			setPopUpStyle(StyleMiddleRectangle);
			
			if (_background_sprite != null)
			{
				// MiddleRectangle uses its own layout but the SmallRectangle sprite.
				_background_sprite.sprite2D = _background.popupBackgroundSmallRectangle;
			}
		}
	}

	public void setBackground(Sprite sp)
	{
        updateReferences();

        if (_background_sprite != null)
        {
            _background_sprite.sprite2D = sp;
        }
    }

	/// <summary>
	/// Caching the widget in Awake ensures moveIn in Start has it.
	/// </summary>
	void Awake ()
	{
		if (widget == null)
		{
			widget = gameObject.GetComponent<UIWidget>();
		}
	}

	void Start ()
	{
		show();
    }

	void moveIn()
	{
		// The scene position is the target; it is read before the node is moved off-screen.
		Vector2 destinationPosition = widget.transform.localPosition;

		if (moveBottomToTop)
		{
			// Starts two heights below the local origin, keeping x; the other branch starts two
			// widths to the left, keeping y.
			float offset = widget.height * 2;
			node.setPosition(new Vector2(destinationPosition.x, -offset));
		}
		else
		{
			float offset =  widget.width * 2;
			node.setPosition(new Vector2(-offset, destinationPosition.y));
		}



		// EaseOutBack overshoots slightly before settling during the 0.8 s move.
		tween.runAction(node,
		                UTweenAction.Ease(
			                Easing.EaseOutBack,
			                UTweenAction.MoveTo(0.8f,new Vector2(destinationPosition.x,destinationPosition.y))
		                ).then(UTweenAction.CallFunc( ()=>
		                       {
									signalOnMoveInFinished.Invoke();
		                       })
		                      )
		                );
	}
	
	void fadeIn()
	{
		// Alpha is reset to 0 before fading to 1 over 0.4 s.
		node.setAlphaWidget(0);
		
		tween.runAction(node,
		                UTweenAction.FadeToWidget(0.4f,1).then(
			                UTweenAction.CallFunc(()=>
			                                      {
													   signalOnMoveInFinished.Invoke();
			                                      })
		                ));
	}
	
	
	
	void moveOut(CallbackVoid callback)
	{
		// Stops any running show animation so the exit tween is not fought.
		tween.stopAllActions(node);
		
		Vector2 destinationPosition = widget.transform.localPosition;
		// Exits two widths to the right, keeping y, or two heights up when moving bottom to top,
		// in 0.2 s.
		Vector2 offset = new Vector2(widget.width * 2, destinationPosition.y);

		if (moveBottomToTop)
		{
			offset = new Vector2(destinationPosition.x, widget.height * 2);
		}

		tween.runAction(node,
           UTweenAction.MoveTo(0.2f,offset)
		   .then(UTweenAction.CallFunc(callback)));
	}
	
	void fadeOut(CallbackVoid callback)
	{
		tween.stopAllActions(node);
		
		tween.runAction(node,
		                UTweenAction.FadeToWidget(0.2f,0).then(UTweenAction.CallFunc(callback))
		                );
	}
	
	void show()
	{
		if (popUpSize == Size.BlackPopUp || forceFadeIn)
		{
			fadeIn();
		}
		else
		{
			moveIn();
		}
	}
	
	public void hide(CallbackVoid callback)
	{
		if (!_hide_started)
		{
			_hide_started = true;

			// Only BlackPopUp fades out; forceFadeIn affects showing only, so such popups still
			// slide out.
			if (popUpSize == Size.BlackPopUp)
			{
				fadeOut(callback);
			}
			else
			{
				moveOut(callback);
			}
		}
	}
}
