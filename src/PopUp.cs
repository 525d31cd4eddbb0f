/*
 * Base class for popups that each live in their own scene, loaded additively over a GameScene.
 * openPopUp stores the wanted type, parent and callback in static fields and loads the scene. The
 * new popup's Awake consumes that state, registers with the parent, takes the next panel depth,
 * runs the callback and then initContent. hide unregisters the popup, hides its parts and destroys
 * it once the holder has finished hiding.
 */
#pragma warning disable 0108

using UnityEngine;
using System;
using UnityEngine.SceneManagement;


public class PopUp : ISceneLayer {

	private GameScene _parent_scene;
	private bool _hide_started;

	[HeaderAttribute("Common config")]
	public  PopUpBackground popUpBackground;
	public  BlackOverlay blackOverlay;
	public  PopUpHolder popUpHolder;

	public bool hideOnBlackOverlayClick = true;

    [System.NonSerialized]
    public SignalVoid signalOnClose = new SignalVoid(); 

	private static System.Type _next_scene_type = null;
	public delegate void Callback<T>(T scene) where T : PopUp;
	
	public GameScene parentScene {
		get { return _parent_scene; }
	}

	public bool hideStarted {
		get { return _hide_started; }
	}

	/// <summary>
	/// Raises signalOnClose before hiding, and only on the first close; code that calls hide
	/// directly skips the signal.
	/// </summary>
	protected void hideInitiated() {
		if (!_hide_started)
        {
            signalOnClose.Invoke();
            hide();
        }
	}

	public void hide() {
		if (_hide_started) {
			return;
		}
		
		_hide_started = true;

		if (_parent_scene != null) {
			_parent_scene.unregisterPopUp(this);
		}

		if (blackOverlay != null) {
			blackOverlay.hide();
		}
		
		if (popUpBackground != null) {
			popUpBackground.hide();
		}

		if (popUpHolder != null) {
			// The object is destroyed only after the holder's hide finishes; with no holder it is
			// destroyed at once.
			popUpHolder.hide(onHideFinished);
		} else {
			onHideFinished();
		}
	}

	private void onHideFinished() {
		Destroy(gameObject);
	}

	public void initContent()
    {
		
		if (blackOverlay != null && hideOnBlackOverlayClick)
        {
            // The flag is read again at click time, so clearing it later disables closing; setting
            // it after initContent adds no listener.
            blackOverlay.signalOnClick.AddListener(delegate
            {
                if (hideOnBlackOverlayClick)
                {
                    hideInitiated();
                }
            });
		}
		
		if (popUpBackground != null)
        {
			popUpBackground.signalOnClose.AddListener(hideInitiated);
			
			popUpBackground.show();
		}
		
		if (popUpHolder != null)
        {
			popUpHolder.signalOnMoveInFinished.AddListener(onPopUpFullyVisible);
		}
	}

	protected virtual void onPopUpFullyVisible() {
	}

	protected virtual bool notifySceneWhenOpened() {
        return true;
	}

	public virtual void Awake() {
		// Set by planPopUpOpen. The type test is exact, so a subclass of the requested type is
		// rejected and the cast in the stored callback cannot fail.
		if (_is_scene_pending) {
			if (this.GetType() != _next_scene_type) {
				Debug.LogError("PopUp of wrong type created", this);
				
				// Pending state is cleared so that later openPopUp calls are not blocked; the
				// caller's callback never runs.
				_is_scene_pending = false;
				_next_scene_type = null;
				_next_parent = null;
				_next_callback = null;
				
				Destroy(gameObject);
				return;
			}
			
			_is_scene_pending = false;
			_next_scene_type = null;
			
			var panel = GetComponent<UIPanel>();
			panel.depth = GameScene.NextDepth;
			myDepth = panel.depth;
			
			_next_parent.registerPopUp(this);
			_parent_scene = _next_parent;
			_next_parent = null;

			// The callback runs before initContent, so setup done inside it is finished before the
			// shared parts are wired.
			_next_callback(this);
			_next_callback = null;

			if (_parent_scene != null && notifySceneWhenOpened()) {
				_parent_scene.signalOnPopUpOpened.Invoke();
			}
			
			initContent();
		} else {
			// With no open pending, the popup is kept only when no GameScene is active; it then
			// has no parent and initContent is not run.
			if (GameScene.activeScene != null) {
				Debug.LogError("PopUp without parent", this);
				
				Destroy(gameObject);
				return;
			}
		}
	}

	public virtual void OnDestroy() {
		_parent_scene = null;
	}

	public string title { 
		set { 
			if (popUpBackground != null) {
				popUpBackground.title = value;
			}
		}
	}

	private static bool planPopUpOpen<T>(GameScene parent, Callback<T> callback) where T : PopUp {
		// A second request made while a popup scene is still pending is dropped, and its callback
		// never runs.
		if (_is_scene_pending) {
			return false;
		}
		
		_is_scene_pending = true;
		_next_callback = delegate(PopUp scene) {
			if (callback != null) {
				callback((T)scene);
			}
		};
		
		_next_scene_type = typeof(T);
		_next_parent = parent;
		
		return true;
	}
	
	public static void openPopUp<T>(GameScene parent, string name, Callback<T> callback) where T : PopUp{
		if (planPopUpOpen<T>(parent, callback)) {
			SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
		}
	}

	private static bool _is_scene_pending;
	private static Callback<PopUp> _next_callback;
	private static GameScene _next_parent;
}
