/*
 * One prize on the bonus-collection scene. Clicking its icon raises signalOnClick with the prize's
 * configured id. showPrizeOpenAnimation hides the icon, plays a DragonBones opening animation in
 * its place, then deactivates the whole prize and calls back. disableClick turns off the icon's
 * button.
 */
using UnityEngine;
using Sources.common.animation;

namespace Sources.GameEvents.BonusCollection.UI
{
    public class BonusEventPrize: MonoBehaviour
    {
        [SerializeField]
        private int id;
        /// <summary>
        /// Guards the open animation so it plays at most once per prize.
        /// </summary>
        private bool isClicked = false;
        private readonly Vector2 animtionPos = new Vector2(0,0);
        public Transform infoPosition;
        [SerializeField]
        private DragonBones.Unity.DragonBonesClip openAnimation;
        [SerializeField]
        private GameObject prefabTableSprite;
        [SerializeField]
        private int animationWidth;
        [SerializeField]
        private int animationHeight;
        
        [SerializeField]
        private UI2DSprite icon;
        [SerializeField]
        private GameObject animationPlace;

        [System.NonSerialized]
        public readonly SignalInt signalOnClick = new SignalInt();

        public void Start()
        {
            // The button is looked up on the icon's game object, and the listener is added once in
            // Start.
            GGButton btn = icon.gameObject.GetComponent<GGButton>();
            btn.signalOnClick.AddListener(onPrizeClick);
        }

        public void showPrizeOpenAnimation(CallbackVoid callback)
    {
        // When the clip is invalid or the prize was already opened, nothing plays and the callback
        // is never called.
        if (DragonBones.Unity.DragonBonesClip.isValid(openAnimation) && !isClicked)
        {
            isClicked = true;
            icon.gameObject.SetActive(false);
            // The animation object is placed in animationPlace, one depth above the icon, and
            // played at the configured width and height.
            TableObject tableObject = AnimationUtils.createAnimationObjectOptimized(openAnimation, animationPlace, prefabTableSprite, icon.depth+1);
            AnimationUtils.playAnimation(tableObject.sprite, animtionPos, animationWidth, animationHeight, false, openAnimation, ( () => {onAnimationFinished(callback);} ));
        }
    }
        
        /// <summary>
        /// Отключает взаимодействие с призом
        /// </summary>
        public void disableClick()
        {
            GGButton btn = icon.GetComponent<GGButton>();

            if (btn != null)
                btn.isEnabled = false;
        }

        private void onAnimationFinished(CallbackVoid callback)
        {
            // The prize object itself is deactivated once the animation ends, before the callback
            // runs.
            this.gameObject.SetActive(false);
            if (callback != null)
            {
                callback();
            }

        }

        private void onPrizeClick()
        {
            signalOnClick.Invoke(id);
        }
    }
}
