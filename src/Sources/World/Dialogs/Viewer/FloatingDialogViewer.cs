/*
 * Shows a floating speech bubble near a map object and steps through a dialog's phrases on its
 * own. startDialog ends any running dialog with a false result and stores the new dialog, follow
 * target and callback. After a short delay it shows the first phrase and fades the panel in. Each
 * phrase is shown in full, and a delayed step advances to the next unless the dialog or phrase
 * index has changed; the skip button advances at once. When the phrases run out, the panel fades
 * out, the finished signal fires and the callback gets true. Every LateUpdate places the bubble
 * beside the target and clamps it into the allowed zone.
 */
using Sources.World.Dialogs.Entities;
using Sources.World.Map.Isometry;
using UnityEngine;
using System.Collections.Generic;

namespace Sources.World.Dialogs.Viewer
{
    public class FloatingDialogViewer : MonoBehaviour
    {
        [System.NonSerialized]
        public SignalVoid signalOnDialogStarted = new SignalVoid();
        [System.NonSerialized]
        public SignalVoid signalOnDialogFinished = new SignalVoid();

        public IsoInput input;

        public UIWidget dialogBackground;
        public List<UIWidget> bubbles;

        public UILabel dialogTextLabel;
        public UIWidget dialogAllowedZone;
        public UIWidget fullScreen;
        public GGButton skipButton;
        public UTweenManager tween;

        public UTweenable panel;

        private Camera dialogCamera;

        private SerDialog activeDialog;
        /// <summary>
        /// Index of the next phrase to show; it is incremented before its phrase is displayed.
        /// </summary>
        private int activePhrase;

        private CallbackSuccess dialogCallback;
        private bool isShown;

        public int depth
        {
            set { this.GetComponent<UIPanel>().depth = value; }
        }

        private IsoTransform followTransform;

        public void startDialog(SerDialog dialog, IsoTransform follow, CallbackSuccess callback)
        {
            this.gameObject.SetActive(true);
            if (activeDialog != null)
            {
                // The replaced dialog's callback receives false before the new one is stored.
                callCallback(false);
            }
            activePhrase = 0;
            activeDialog = dialog;

            dialogCallback = callback;
            followTransform = follow;
            isShown = true;
            showDialog();
        }

        private void showBorder(CallbackVoid callback)
        {
            // Stops any running fade-out so the fade-in doesn't compete with it.
            tween.stopAllActions(panel);
            tween.runAction(panel, UTweenAction.FadeToWidget(0.2f, 1f).then(UTweenAction.CallFunc(callback)), 0);
        }

        private void showDialog()
        {
            signalOnDialogStarted.Invoke();
            dialogTextLabel.text = string.Empty;
            tween.delayTime(0.1f, startAnimation);
        }

        private void startAnimation()
        {
            showNextPhrase();
            showBorder(() => { });
            updatePosition();
        }

        /// <summary>
        /// Null means there is no dialog or all phrases are used, which showNextPhrase treats as
        /// the end.
        /// </summary>
        SerDialogPhrase getActivePhrase()
        {
            if (activeDialog != null && activePhrase < activeDialog.phrases.Count)
            {
                return activeDialog.phrases[activePhrase];
            }
            return null;
        }

        private void showNextPhrase()
        {
            SerDialogPhrase phrase = getActivePhrase();
            if (phrase == null)
            {
                hideDialog();
            }
            else
            {
                // Incrementing first means the delay set up in showPhrase captures the new index.
                // A skip changes the index again, so the stale delay does nothing.
                activePhrase++;
                showPhrase(phrase);
                updatePosition();
            }
        }

        private void showPhrase(SerDialogPhrase phrase)
        {
            MDialogPhraseParser phrase_parser = new MDialogPhraseParser(phrase, MDialogPhraseParser.Mode.NGUI);
            dialogTextLabel.text = phrase_parser.getFullPhrase();
            Vector2 dialogSize = dialogTextLabel.localSize;
            // Padding around the text, so a 300x40 label gives a 380x100 background.
            dialogSize.x += 80f;
            dialogSize.y += 60f;

            dialogBackground.width = Mathf.RoundToInt(dialogSize.x);
            dialogBackground.height = Mathf.RoundToInt(dialogSize.y);

            var active_phrase = this.activePhrase;
            var active_dialog = this.activeDialog;

            // Each phrase stays 0.1 s per character, so 50 characters last 5 s.
            tween.delayTime(0.1f * phrase_parser.getLength(),
                () =>
                {
                    if (activeDialog == active_dialog && activePhrase == active_phrase)
                    {
                        showNextPhrase();
                    }
                }
            );
        }

        private void hideDialog()
        {
            tween.stopAllActions(panel);
            tween.runAction(panel, UTweenAction.FadeToWidget(0.2f, 0f).then(UTweenAction.CallFunc(() =>
            {
                signalOnDialogFinished.Invoke();
                isShown = false;
                callCallback(true);
            })), 0);
        }

        /// <summary>
        /// The dialog and stored callback are cleared before the call, so a callback that starts a
        /// new dialog is not overwritten and none is called twice.
        /// </summary>
        private void callCallback(bool result)
        {
            activeDialog = null;
            if (dialogCallback != null)
            {
                var callback = dialogCallback;
                dialogCallback = null;
                callback(result);
            }
        }

        private Vector2 getDialogPosition(Vector2 screen_pos, Vector2 dialog_angle)
        {
            // Spacing shrinks as the zoom grows, with a floor of 0.3. For example, zoom 2 gives
            // 0.5: 200 horizontal distance, 50 vertical offset and a 100 upward lift.
            var action_scale = 1f / input.getCameraZoom();
            if (action_scale < 0.3f)
                action_scale = 0.3f;

            var dist = 400f * action_scale;
            var centerOffset = 100f * action_scale;
            screen_pos.y += 200f * action_scale;
            Vector2 dialogPosition = new Vector2(
                screen_pos.x + dialog_angle.x * dist,
                screen_pos.y + dialog_angle.y * centerOffset);

            // Pushes the bubble further by half its own size along the diagonal, so it sits beside
            // the target and not over it.
            var angle = Mathf.Atan2(dialog_angle.y, dialog_angle.x);
            dialogPosition.x += Mathf.Cos(angle) * dialogBackground.width * 0.5f;
            dialogPosition.y += Mathf.Sin(angle) * dialogBackground.height * 0.5f;

            dialogBackground.transform.localPosition = new Vector3(dialogPosition.x, dialogPosition.y, 0f);
            return dialogPosition;
        }

        private void updatePosition()
        {
            if (isShown)
            {
                // Once the target is missing, the fade-out starts once; clearing activeDialog
                // keeps later frames from restarting it.
                if (followTransform == null)
                {
                    if (activeDialog != null)
                    {
                        activeDialog = null;
                        hideDialog();
                    }
                    return;
                }

                this.gameObject.SetActive(true);
                var local_position = dialogAllowedZone.transform.localPosition;
                var allowed_screen_min = new Vector2(local_position.x, local_position.y);
                Vector2 position = input.convertMapToScreenCoordinates(followTransform, dialogCamera,
                    dialogBackground.transform.parent);

                var allowed_screen_max = allowed_screen_min + new Vector2(dialogAllowedZone.width, dialogAllowedZone.height);
                Vector2 dialogSize = new Vector2(dialogBackground.width, dialogBackground.height);
                // The clamp bounds shrink the zone by half the bubble size, treating the position
                // as the bubble's center.
                Vector2 safe_min = allowed_screen_min + dialogSize * 0.5f;
                Vector2 safe_max = allowed_screen_max - dialogSize * 0.5f;
                Vector2 allowed_center = (allowed_screen_min + allowed_screen_max) * 0.5f;

                // Points the bubble from the target toward the zone's center, where there is more
                // room. A target right of center gives x = -1.
                Vector2 direction = new Vector2(1, 1);
                if (position.x > allowed_center.x)
                    direction.x *= -1;

                if (position.y > allowed_center.y)
                    direction.y *= -1;

                Vector2 dialog_angle = direction.normalized;
                Vector2 dialogPosition = getDialogPosition(position, dialog_angle);

                bool corrected = false;
                if (dialogPosition.x < safe_min.x)
                {
                    dialogPosition.x = safe_min.x;
                    corrected = true;
                }
                if (dialogPosition.x > safe_max.x)
                {
                    dialogPosition.x = safe_max.x;
                    corrected = true;
                }

                if (dialogPosition.y < safe_min.y)
                {
                    dialogPosition.y = safe_min.y;
                    corrected = true;
                    
                }
                if (dialogPosition.y > safe_max.y)
                {
                    dialogPosition.y = safe_max.y;
                    corrected = true;
                }

                // getDialogPosition already set the position, so it is rewritten only when
                // clamped.
                if (corrected)
                {
                    dialogBackground.transform.localPosition = new Vector3(dialogPosition.x, dialogPosition.y, 0);
                }
            }
            else
            {
                // Once deactivated, LateUpdate stops running; startDialog reactivates the object.
                this.gameObject.SetActive(false);
            }
        }

        private void onSkip()
        {
            showNextPhrase();
        }

        private void Start()
        {
            // This camera is passed to the map-to-screen conversion in updatePosition.
            dialogCamera = NGUITools.FindCameraForLayer(this.gameObject.layer);
            // The panel starts fully transparent until showBorder fades it in.
            panel.setAlphaWidget(0);
            updatePosition();
            skipButton.signalOnClick.AddListener(onSkip);
            dialogAllowedZone.UpdateAnchors();
        }

        private void LateUpdate()
        {
            updatePosition();
        }

        /// <summary>
        /// With activeDialog cleared, pending phrase delays do nothing, but the stored callback
        /// still gets true when the fade-out ends.
        /// </summary>
        public void stopDialogs()
        {
            activeDialog = null;
            dialogTextLabel.text = string.Empty;
            hideDialog();
        }
    }
}
