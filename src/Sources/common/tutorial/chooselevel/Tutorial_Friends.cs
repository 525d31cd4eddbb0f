/*
 * Runs a one-step tutorial on the level-choice scene that points the player at the friends button
 * and succeeds once a friend is picked. The static startTutorial needs an online session and a
 * friend from FriendsManager; it then plays a task animation and, on the next frame, blocks all
 * input except that button and shows an arrow. Static hooks on the friends pop-up track its
 * creation, opening and friend clicks and move the arrow into the pop-up; closing the pop-up, skip
 * or continue cancel. finishTutorial runs the callback at most once, after onEnd has removed every
 * overlay, listener and hook.
 */
using Sources.Platform.Social;
using UnityEngine;
using Sources.Platform;
using Sources;
using Sources.Economics.DailyBonus;
using Sources.common;
using Sources.Economics.Boosters.UI;
using Sources.PopUps.TaskPopUp;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.FarmFriendsPopUp;
using Sources.common.tutorial;
using Sources.common.tutorial.chooselevel;
using Sources.Builder.Tutorials;
using Sources.World.Map.MainCharacters;

namespace Sources.common.tutorial.chooselevel
{
		public class Tutorial_Friends
		{
			private const string TASK_ID = "special-visitfriends-tutorial";
			private BlockGUI blockGUI;
			private CallbackSuccess finalCallback;
			private ChooseLevelScene scene;
            private Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp friendsPopup;
            private Tutorial tutorial;
            private GGButton button;
            /// <summary>
            /// Local position for the arrow once the friends pop-up is open; it replaces the
            /// position next to the scene button.
            /// </summary>
            private readonly Vector2 ARROW_POSITION_IN_FRIENDS_POP_UP = new Vector2(-510, -226);

            private void onEnd()
			{
                if (friendsPopup != null)
                {
                    // The close listener goes before hide, so if hiding fires signalOnClose it no
                    // longer reaches onCancel.
                    friendsPopup.signalOnClose.RemoveListener(onCancel);
                    friendsPopup.hide();
                }

                if (this.tutorial != null)
                {
                    this.tutorial.hide();
                    this.tutorial = null;
                }
                if (blockGUI != null)
                {
                    blockGUI.unblockGUI();
                    blockGUI = null;
                }

                button = null;
                scene = null;

                // The hooks are static, so they are cleared here; otherwise later friends pop-ups
                // would still call into this finished tutorial.
                Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp.hookOnPopUpOpened = null;
                Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp.hookOnOneFriendClicked = null;
                Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp.hookOnPopUpCreated = null;
            }

			private void finishTutorial(bool success)
			{
                if (finalCallback != null)
			    {
					// The callback is cleared before onEnd runs, so a signal fired during teardown
					// or a second cancel finds it null and does nothing.
					CallbackSuccess saved_callback = finalCallback;
					finalCallback = null;
					onEnd();

					saved_callback(success);
				}
			}

			private void onSuccess()
			{
				finishTutorial(true);
			}

			private void onCancel()
			{
				finishTutorial(false);
			}

			private void start()
			{
				// start animation
				Sources.World.Tasks.TaskManager.Instance.startCustomTaskAnimation(
					TASK_ID,
					delegate(bool success)
					{
						// start tutorial internally
						EachSecond.onNextFrame(startTutorial);
					}
				);
			}

			private void startTutorial()
			{
                button = scene.farmFriendsButton;
                // The arrow is placed 200 units above and 8 right of this centre.
                var anchorPosition = LevelTutorial.getCenterPosition(scene, button.gameObject);
                blockGUI = new BlockGUI(scene.gameObject);
                blockGUI.ignoreLayer(button.gameObject);
                var config = new TutorialConfig
                {
                    hintPosition = TutorialHintPosition.Center,
                    textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight,
                    additionalDepth = 50,
                    tutorialArrow = new TutorialArrowConfig
                    {
                        arrowAngle = 90f,
                        arrowSize = 225,
                        arrowPosition = anchorPosition + new Vector2(8, 200),
                    },
                };

                tutorial = Tutorial.createWithConfig(scene, scene.worldRenderer.prefabBuilderTutorial, config);
                tutorial.content.girl.label.text = Translation._("Tap this icon to check your friends.");
                // Skip and continue both count as cancelling, so the callback gets false.
                tutorial.signalSkipTutorialClick.AddListener(onCancel);
                tutorial.signalContinueTutorialClick.AddListener(onCancel);

                Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp.hookOnPopUpCreated = onPopUpCreated;
                Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp.hookOnPopUpOpened = onFarmFriendsPopUpOpened;
                // Only clicking a friend inside the pop-up counts as success.
                Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp.hookOnOneFriendClicked = onSuccess;
			}

			private void onFarmFriendsPopUpOpened()
			{
                if (this.tutorial != null)
                {
                    this.setTutorialArrowPosition(this.ARROW_POSITION_IN_FRIENDS_POP_UP);
                    this.tutorial.content.setTutorialArrowAngle(-90f);
                    this.tutorial.content.tutorialArrow.gameObject.SetActive(true);
                }
            }

            private void onPopUpCreated(Sources.PopUps.FarmFriendsPopUp.FarmFriendsPopUp popup)
			{
                if (popup != null)
                {
                    friendsPopup = popup;
                    friendsPopup.signalOnClose.AddListener(onCancel);
                }
                if (this.tutorial != null)
                {
                    // Arrow and character are hidden while the pop-up builds;
                    // onFarmFriendsPopUpOpened shows the arrow again at its pop-up position.
                    this.tutorial.content.tutorialArrow.gameObject.SetActive(false);
                    this.tutorial.content.girl.gameObject.SetActive(false);
                }
            }

            private void setTutorialArrowPosition(Vector2 pos)
            {
                var tutorial_arrow_tr = this.tutorial.content.tutorialArrow.transform;
                tutorial_arrow_tr.localPosition = pos;
                tutorial_arrow_tr.gameObject.SetActive(true);
            }

            public static void startTutorial(CallbackSuccess callback)
			{
                // Requires being online, friends loaded and a random friend available; otherwise
                // the callback gets false at once and nothing is shown.
                if (!canStartTutorial())
                {
                    callback(false);
                    return;
                }

                Tutorial_Friends new_tutorial = new Tutorial_Friends();

                new_tutorial.scene = GameScene.activeScene as ChooseLevelScene;
                new_tutorial.finalCallback = callback;

                new_tutorial.start();
			}

        private static bool canStartTutorial()
        {
            var hasFriend = FriendsManager.Instance.getRandomFriend() != null;
            return ApiOnline.isOnline && FriendsManager.Instance.areFriendsLoaded && hasFriend;
        }
    }
}
