/*
 * Loads sprites from URLs through one shared, reference-counted Pointer per URL, so views showing
 * the same URL share a single download and sprite. spriteUrl retains the pointer and releases it
 * once its callback has run. A pointer left with zero references drops its sprite five seconds
 * later unless it is retained again or marked for caching. preloadImage fills the cache without
 * any view.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class WebSprite : MonoBehaviour
// load an image asynchronously and replace that texture with the loaded ones.  
{
    /// <summary>
    /// Entries are added and never removed here; cleanup only drops a pointer's sprite and waiters.
    /// </summary>
    readonly static private Dictionary<string,Pointer> _cache = new Dictionary<string, Pointer>(); 
    /// <summary>
    /// Per-URL state: a count of holders, the loaded sprite, and the callbacks waiting on a
    /// download in progress.
    /// </summary>
    class Pointer
    {
        private int _refs = 0;
        private readonly string _url;
        private bool _is_loading = false;
        private bool _cancel_download = false;
        private Sprite _texture = null;

        private bool _allowNoRefs = false;
        
        private readonly List<CallbackVoid> _waiting_list = new List<CallbackVoid> ();
        public
        Pointer(string url){
            _url = url;
        }

        public
        Sprite
        texture{
            get
            {
                return _texture;
            }
        }

        void
        cleanUp(){
            _waiting_list.Clear ();
            _texture = null;
            if (_is_loading) {
                _cancel_download=true;
            }
        }

        /// <summary>
        /// Waiters run on a successful, uncancelled load or on a failed one, and the list is cleared
        /// in every case. Waiters of a failed load are called with no sprite, and a later retain
        /// starts a fresh download.
        /// </summary>
        private
        IEnumerator
        downloadTexture(){
            _is_loading = true;
            var pic = new WWW (_url);

            yield return pic;
            _is_loading = false;

            if (pic.error == null) {
                var texture = pic.texture;
                if (texture != null && !_cancel_download) {

                    Sprite new_sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                    if (new_sprite != null)
                    {
                        _texture = new_sprite;

                        // Оповещаем всех, кто ожидает прогрузки
                        for (int i = 0; i < _waiting_list.Count; ++i)
                        {
                            _waiting_list [i] ();
                        }
                    }
                }
            } else {
                Debug.LogWarning ("Download failed " + pic.error);
                for (int i = 0; i < _waiting_list.Count; ++i)
                {
                    _waiting_list [i] ();
                }
            }
            _waiting_list.Clear ();
            pic.Dispose ();
        }

        /// <summary>
        /// When refs reach zero and the pointer is not marked for caching, a coroutine checks again
        /// after 5 s and cleans up only if no retain came in between.
        /// </summary>
        public
        void
        release(){
            if (_refs > 0) {
                --_refs;
            }

            if (!_allowNoRefs && _refs == 0) {
                EachSecond.startCoroutine (waitUntilDestroy ());
            }
        }

        private
        IEnumerator
        waitUntilDestroy()
        {
            yield return new WaitForSeconds ( 5f );

            if ( _refs == 0 ) 
            {
                cleanUp();
            }
        }

        public
        void
        putToCache(){
            _allowNoRefs = true;
        }

        public
        void
        retain(CallbackVoid callback){
            // Two views retaining before the load finishes give refs 2, two queued callbacks and
            // one download; each callback then releases, bringing refs back to 0.
            ++_refs;
            // Did we download it? Notify directly!
            if (_texture != null) {
                callback();
                return;
            }

            // Clears a cancel left by a cleanup during a download, so this request can still
            // receive the result.
            _cancel_download = false;
            _waiting_list.Add (callback);
            if (!_is_loading) {
                _is_loading = true;
                EachSecond.startCoroutine (downloadTexture ());
            }
        }
    }

    private static Pointer getUrlPointer ( string url )
    {
        if (!_cache.ContainsKey (url)) {
            _cache [url] = new Pointer (url);
        }
        return _cache [url];
    }

    private string _url;

    public UI2DSprite showSpriteAt;
    /// <summary>
    /// When set, pointers for URLs given to spriteUrl are never scheduled for cleanup.
    /// </summary>
    public bool  putInCache;

    public UIButton button;

    public string defaultUrl;

    void Start (){
        if (defaultUrl != null && defaultUrl.Length > 0) {
            spriteUrl = defaultUrl;
        }
    }

    public
    int
    spriteDepth{
        set{
            showSpriteAt.depth = value;
        }
    }

    public void
    setSprite( Sprite sprite ){
        // Every button state gets the same sprite, so the image does not switch on hover, press or
        // disable.
        showSpriteAt.sprite2D = sprite;

        if (button != null) 
        {
            button.normalSprite2D = sprite;
            button.disabledSprite2D = sprite;
            button.hoverSprite2D = sprite;
            button.pressedSprite2D = sprite;
        }
    }

    public
    string
    spriteUrl{
        get{
            return _url;
        }
        set{
            // Repeated, null or empty URLs are ignored, so assigning the current URL again does no
            // work.
            if (_url != value && value != null &&  value != "") {
                _url = value;
                var pointer = getUrlPointer (_url);
                if (putInCache) {
                    pointer.putToCache ();
                }
                pointer.retain (() => {
                    if (pointer.texture != null && showSpriteAt != null && _url == value) {
                        setSprite ( pointer.texture );
                    }
                    pointer.release ();
                });
            }
        }
    }

    // Никуда не присоединяем. Только для кэша
    public static void
    preloadImage ( string url ){
        var pointer = getUrlPointer (url);
        pointer.putToCache();
        pointer.retain(() => {
            pointer.release();
        });
    }
}
