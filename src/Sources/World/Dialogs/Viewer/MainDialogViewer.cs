/*
 * Plays a SerDialog on screen phrase by phrase with two speaker portraits and, when a
 * WorldRenderer is set, turns the matching heroes on the map. startDialog stores the dialog and
 * callback, and showDialog turns heroes and animates the frame in. showPhrase shows an optional
 * task icon, picks speakers through getScreenInfo, starts hero actions and hands the text to the
 * typer, whose completion calls showNextPhrase again. When phrases run out, hideDialog animates
 * everything out, heroes return to recorded angles and the callback fires. A non-null activeDialog
 * marks a dialog in progress.
 */
using System;
using System.Collections.Generic;
using Sources.World.Dialogs.DeveloperTools;
using Sources.World.Dialogs.Entities;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.Viewer;
using Sources.World.Tasks.Entities;
using Sources.World.Tasks.Viewer;
using UnityEngine;

namespace Sources.World.Dialogs.Viewer
{
    public class MainDialogViewer : MonoBehaviour
    {
        /// <summary>
        /// Portrait slot for one screen side. isVisible is runtime state telling whether the
        /// portrait is currently shown, and it is not saved with the object.
        /// </summary>
        [Serializable]
        public class Hero
        {
            public UTweenable spriteNode;
            public UTweenable nameNode;
            public CandyLabel nameLabel;
            public UI2DSprite sprite;
            public UI2DSprite bubble;
            [NonSerialized]
            public bool isVisible;
        }

        /// <summary>
        /// Who is pictured for one phrase: the speaking phrase on the active side and, for the
        /// opposite side, a phrase whose speaker is shown dimmed.
        /// </summary>
        private class NextScreenInfo
        {
            public SerDialogPhrase mainPhrase;
            public SerDialogPhrase secondaryPhrase;
            public MDialogPhrase.HeroPosition activeHeroPosition;

            /// <summary>
            /// Returns the main phrase for the active side and the secondary phrase for any other
            /// position, so a later screen can reuse whoever stood on that side.
            /// </summary>
            public SerDialogPhrase getPhraseInPosition(MDialogPhrase.HeroPosition position)
            {
                if (position == activeHeroPosition)
                {
                    return mainPhrase;
                }

                return secondaryPhrase;
            }
        }

        public UTweenManager tween;
        public UTweenable topBorder;
        public UTweenable bottomBorder;

        [Header("Dialog section")]
        public UIWidget dialogBackground;
        public UTweenable dialogBackgroundNode;

        public UIWidget heroBackgroundHolder;
        public UI2DSprite heroBackgroundSpite;
        public UTweenable heroBackgroundNode;

        [Header("Heroes")]
        public Hero leftHero;
        public Hero rightHero;

        [Header("Text")]
        public DialogPhraseTyper textViewer;

        [Header("Buttons")]
        public GGButton buttonDialogBackground;
        public GGButton buttonClickEater;
        public GGButton buttonSkip;
        public UIWidget clickEater;
        public ChildPrefab taskIconPlace;

        public AudioClip soundPhraseChange;
        public AudioClip soundNewTask;

        private MapNewTask currentTaskIcon;

        private SerDialog activeDialog;
        /// <summary>
        /// Index of the next phrase to show; showNextPhrase increments it after each displayed
        /// phrase.
        /// </summary>
        private int activePhrase;
        private CallbackSuccess dialogCallback;

        private Vector2 dialogShownPosition;
        private Vector2 dialogHiddenPosition;

        /// <summary>
        /// Portrait that spoke last; the phrase-change sound plays only when the speaking side
        /// changes. startDialog resets it, so the first phrase always plays it.
        /// </summary>
        private Hero lastHero;
        private NextScreenInfo lastScreenInfo;

        /// <summary>
        /// Horizontal offsets for the hero background: fully hidden, centered for a right-side
        /// speaker, and 32% of the hidden offset for a secondary one. All three are computed in
        /// Awake.
        /// </summary>
        private float heroBackHideDist;
        private float heroMainBackDist;
        private float heroSecondaryBackDist;

        /// <summary>
        /// Each map hero's rotation before the dialog first turned it, keyed by hero id, restored
        /// when the dialog ends.
        /// </summary>
        private readonly Dictionary<string,float> initialRotations = new Dictionary<string, float>();

        private int currentActionNumber;
        private SerDialogPhrase currentPhrase;
        /// <summary>
        /// Heroes named in the current phrase's actions; a skip resets their actions.
        /// </summary>
        private readonly HashSet<string> currentPhraseHeroes = new HashSet<string>();
        /// <summary>
        /// Heroes claimed by scripted actions during this dialog. They are excluded from automatic
        /// facing until a skip or a DialogAutoAnimations action releases them.
        /// </summary>
        private readonly HashSet<string> allPreviousHeroes = new HashSet<string>();
        private List<SerTaskAction> currentHeroActions = new List<SerTaskAction>();
        /// <summary>
        /// False while a phrase's action chain is still running; a skip cancels actions only in
        /// that state.
        /// </summary>
        private bool areActionsFinished = true;

        [NonSerialized]
        public WorldRenderer worldRenderer;
        [NonSerialized]
        public readonly SignalVoid signalOnDialogStarted = new SignalVoid();
        [NonSerialized]
        public readonly SignalVoid signalOnDialogFinished = new SignalVoid();

        /// <summary>
        /// Returns null with id 0 when no dialog is active or every phrase has been shown.
        /// </summary>
        private SerDialogPhrase getActivePhrase(out int activePhraseId)
        {
            activePhraseId = 0;
            if (activeDialog != null)
            {
                if (activePhrase < activeDialog.phrases.Count)
                {
                    activePhraseId = activePhrase;
                    return activeDialog.phrases[activePhrase];
                }
            }

            return null;
        }

        /// <summary>
        /// Records the on-screen dialog position and places the hidden one below it by the
        /// background height plus 280 units. trueHeight scales the click eater height by the safe
        /// area's width-to-height ratio, and the hide distance subtracts the holder's left anchor
        /// offset, or 581 with no anchor. The main distance centers the sprite in what remains: a
        /// hide distance of 1000 and a sprite width of 600 give 200, with the secondary offset at
        /// 320.
        /// </summary>
        void Awake()
        {
            gameObject.SetActive(false);
            heroBackgroundHolder.gameObject.SetActive(false);
            dialogShownPosition = dialogBackgroundNode.getPosition();
            dialogHiddenPosition = dialogShownPosition;
            dialogHiddenPosition.y -= dialogBackground.height + 280;
            dialogBackgroundNode.setPosition(dialogHiddenPosition);

            float trueHeight = clickEater.height / SafeAreaScreen.height * SafeAreaScreen.width;

            heroBackHideDist = trueHeight - (heroBackgroundHolder.leftAnchor == null ? 581 : heroBackgroundHolder.leftAnchor.absolute);
            heroSecondaryBackDist = 0.32f * heroBackHideDist;
            heroMainBackDist = 0;
            if (heroBackHideDist > heroBackgroundSpite.width)
            {
                heroMainBackDist = (heroBackHideDist - heroBackgroundSpite.width) / 2.0f;
            }

            initHero(leftHero);
            initHero(rightHero);
            clickEater.gameObject.SetActive(false);
        }

        /// <summary>
        /// All three buttons share one handler, so tapping the text box, the screen or skip behaves
        /// alike. The background is moved to the hidden offset in zero time before its holder is
        /// enabled.
        /// </summary>
        void Start()
        {
            rightHero.sprite.flip = UIBasicSprite.Flip.Horizontally;
            leftHero.sprite.flip = UIBasicSprite.Flip.Nothing;

            buttonDialogBackground.signalOnClick.AddListener(onSkipClick);
            buttonClickEater.signalOnClick.AddListener(onSkipClick);
            buttonSkip.signalOnClick.AddListener(onSkipClick);
            heroBackgroundSpite.sprite2D = null;

            moveHeroBackground(0, heroBackHideDist, heroBackgroundOnStart);
        }

        private void heroBackgroundOnStart()
        {
            heroBackgroundHolder.gameObject.SetActive(true);
        }

        private void skipPhrase()
        {
            textViewer.skip();
        }

        /// <summary>
        /// Resets each hero of the current phrase and lifts their rotation block, so later phrases
        /// may turn them again.
        /// </summary>
        private void cancelHeroActions()
        {
            if (!areActionsFinished)
            {
                areActionsFinished = true;
                foreach (var heroId in currentPhraseHeroes)
                {
                    var hero = getHero(heroId);
                    if (hero != null)
                    {
                        hero.resetActions();
                    }
                    allPreviousHeroes.Remove(heroId);
                }
            }
        }

        private void onSkipClick()
        {
            // Actions are cancelled before the typer is skipped.
            cancelHeroActions();
            skipPhrase();
        }

        private void initHero(Hero hero)
        {
            hero.isVisible = false;
            hero.nameNode.setScale(Vector2.zero);
            hero.spriteNode.setScale(Vector2.zero);
            hero.bubble.gameObject.SetActive(false);
        }

        /// <summary>
        /// The borders start as horizontal lines (scale 1,0) and grow: the top over 0.4 s, the
        /// bottom over 0.6 s after a 0.4 s delay. The dialog box slides in after 1 s, and the
        /// callback runs after 2 s, when all of this has finished.
        /// </summary>
        private void showBorder(CallbackVoid callback)
        {
            gameObject.SetActive(true);

            tween.stopAllActionsByField(topBorder, UTweenAction.Field.Scale);
            tween.stopAllActionsByField(bottomBorder, UTweenAction.Field.Scale);

            topBorder.setScale(Vector2.right);
            bottomBorder.setScale(Vector2.right);
            tween.runAction(topBorder, UTweenAction.ScaleTo(0.4f, Vector2.one));
            tween.runAction(bottomBorder, UTweenAction.DelayTime(0.4f).then(
                UTweenAction.ScaleTo(0.6f, Vector2.one)
            ));

            tween.stopAllActionsByField(dialogBackgroundNode, UTweenAction.Field.Position);
            tween.runAction(dialogBackgroundNode, UTweenAction.DelayTime(1).then(
                UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.MoveTo(0.6f, dialogShownPosition))
            ));

            tween.delayTime(2f, callback);
        }

        /// <summary>
        /// The index advances only after showPhrase. A null phrase ends the dialog and restores
        /// hero angles.
        /// </summary>
        private void showNextPhrase()
        {
            int phraseId = 0;
            var phrase = getActivePhrase(out phraseId);
            if (phrase == null)
            {
                hideDialog();
                rotateHeroesToInitialPositions();
            }
            else
            {
                showPhrase(phrase, phraseId);
                activePhrase++;
            }
        }

        private void stopHero(Hero hero)
        {
            tween.stopAllActions(hero.nameNode);
            tween.stopAllActions(hero.spriteNode);
        }

        private void hideHero(Hero hero)
        {
            // Does nothing for a portrait already hidden, so hideDialog can hide both sides
            // without checking.
            if (hero.isVisible)
            {
                stopHero(hero);
                tween.runAction(hero.spriteNode, UTweenAction.ScaleTo(0.1f, 0));
                tween.runAction(hero.nameNode, UTweenAction.DelayTime(0.05f).then(
                    UTweenAction.Ease(Easing.EaseInBack, UTweenAction.ScaleTo(0.1f, 0))
                ));
                hero.isVisible = false;
                hero.bubble.gameObject.SetActive(false);
            }
        }

        private MDialogHero getHeroForPhrase(SerDialogPhrase phrase)
        {
            if (phrase.hero != null)
            {
                var dialogHeroHoder = MDialogHerosHolder.Instance;
                return dialogHeroHoder.getHero(phrase.hero);
            }

            return null;
        }
        
        private void updateHero(Hero hero, SerDialogPhrase phrase)
        {
            var mHero = getHeroForPhrase(phrase);
            if (mHero != null)
            {
                hero.nameLabel.text = Translation._(mHero.heroName);
                hero.sprite.sprite2D = mHero.getSpriteForPhrase(phrase);
            }
        }

        private void updateBackground(SerDialogPhrase phrase, bool isSecondary)
        {
            var mHero = getHeroForPhrase(phrase);
            if (mHero != null)
            {
                heroBackgroundSpite.sprite2D = mHero.getBackgroundSpriteForPhrase(phrase);
                if (isSecondary)
                {
                    moveHeroBackground(0.3f, heroSecondaryBackDist);
                }
                else
                {
                    moveHeroBackground(0.3f, heroMainBackDist);
                }
            }
        }

        /// <summary>
        /// Changes this side only when the phrase resolves to an MDialogHero. Running tweens on the
        /// portrait are stopped before the scale and fade to full.
        /// </summary>
        private void showHero(Hero hero, SerDialogPhrase phrase)
        {
            var mHero = getHeroForPhrase(phrase);
            if (mHero != null)
            {
                if (!ReferenceEquals(lastHero, hero))
                {
                    lastHero = hero;
                    SoundManager.playEffectOnce(soundPhraseChange, 250);
                }

                updateHero(hero, phrase);
                hero.bubble.gameObject.SetActive(true);

                stopHero(hero);
                tween.runAction(hero.spriteNode, UTweenAction.ScaleTo(0.15f, 1));
                tween.runAction(hero.nameNode, UTweenAction.DelayTime(0.1f).then(
                    UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.3f, 1))
                ));

                tween.runAction(hero.spriteNode, UTweenAction.FadeToWidget(0.3f, 1));

                hero.isVisible = true;
            }
        }

        /// <summary>
        /// Shows the waiting speaker at 0.8 scale and 0.8 opacity without a bubble. Unlike
        /// showHero, it does not check that the phrase resolves to a hero.
        /// </summary>
        private void showSecondaryHero(Hero hero, SerDialogPhrase phrase)
        {
            hero.bubble.gameObject.SetActive(false);

            updateHero(hero, phrase);

            stopHero(hero);
            tween.runAction(hero.spriteNode, UTweenAction.ScaleTo(0.15f, 0.8f));
            tween.runAction(hero.nameNode, UTweenAction.DelayTime(0.1f).then(
                UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.3f, 1))
            ));

            tween.runAction(hero.spriteNode, UTweenAction.FadeToWidget(0.3f, 0.8f));

            hero.isVisible = true;
        }

        private void hideCurrentTaskIcon()
        {
            if (currentTaskIcon != null)
            {
                currentTaskIcon.hide();
                currentTaskIcon = null;
            }
        }

        private void showPhrase(SerDialogPhrase phrase, int phraseId)
        {
            currentPhrase = phrase;

            // Any previous task icon is removed first. A new one appears only when taskId is
            // non-zero and the task is found.
            hideCurrentTaskIcon();

            if (phrase.taskId != 0)
            {
                var current_task = WorldHolder.Instance.tasks.getTaskById(phrase.taskId);

                if (current_task != null)
                {
                    currentTaskIcon = taskIconPlace.create<MapNewTask>();
                    currentTaskIcon.tween = tween;
                    currentTaskIcon.setTaskInfo(current_task);
                    currentTaskIcon.show();
                    SoundManager.playEffect(soundNewTask);
                }
            }

            var screenInfo = getScreenInfo(phrase, phraseId);
            // A null screen info skips to the next phrase after 0.1 s.
            if (screenInfo == null)
            {
                tween.delayTime(0.1f, showNextPhrase);

                return;
            }

            lastScreenInfo = screenInfo;

            // The background follows the secondary speaker when the active one is on the left, and
            // the main speaker when it is on the right. A left speaker with no secondary leaves
            // the background where it was.
            if (screenInfo.activeHeroPosition == MDialogPhrase.HeroPosition.Left)
            {
                showHero(leftHero, screenInfo.mainPhrase);
                if (screenInfo.secondaryPhrase != null)
                {
                    showSecondaryHero(rightHero, screenInfo.secondaryPhrase);
                    updateBackground(screenInfo.secondaryPhrase, true);
                }
            }
            else
            {
                showHero(rightHero, screenInfo.mainPhrase);
                updateBackground(screenInfo.mainPhrase, false);
                if (screenInfo.secondaryPhrase != null)
                {
                    showSecondaryHero(leftHero, screenInfo.secondaryPhrase);
                }
            }

            showHeroActions(phrase);
            rotateHeroes(screenInfo.mainPhrase, screenInfo.secondaryPhrase);

            // The text is cleared at once and typing starts 0.1 s later. Its completion callback
            // drives the next phrase, so the dialog advances only when typing ends.
            textViewer.clean();
            tween.delayTime(0.1f, () => {
                textViewer.typePhrase(phrase, () => {
                    showNextPhrase();
                });
            });
        }

        /// <summary>
        /// Runs the phrase's actions one after another, each started from the previous one's
        /// callback. With no actions, areActionsFinished is left unchanged.
        /// </summary>
        private void showHeroActions(SerDialogPhrase phrase)
        {
            currentPhraseHeroes.Clear();
            currentHeroActions = new List<SerTaskAction>();
            if (phrase != null && phrase.actions != null && phrase.actions.Count > 0)
            {
                currentHeroActions.AddRange(phrase.actions);
                currentActionNumber = 0;
                areActionsFinished = false;
                setAllPreviousCurrentPhraseHeroes(phrase);
                showNextHeroAction(phrase);
            }
        }

        private void showNextHeroAction(SerDialogPhrase phrase)
        {
            // Stops when the list is done, when no world renderer is set, or when a newer phrase
            // has replaced the one this chain belongs to, so a chain from an earlier phrase cannot
            // run into the next one.
            if (currentActionNumber >= currentHeroActions.Count || worldRenderer == null || !ReferenceEquals(currentPhrase, phrase))
            {
                return;
            }

            var action = currentHeroActions[currentActionNumber];
            currentActionNumber += 1;
            // The last action's callback marks the chain finished instead of asking for another
            // action.
            if (currentActionNumber == currentHeroActions.Count)
            {
                showOneAction(action, () => 
                {
                    finishActions(phrase);
                });
            }
            else
            {
                showOneAction(action, () => 
                {
                    showNextHeroAction(phrase);
                });
            }
        }

        private void finishActions(SerDialogPhrase phrase)
        {
            if (!ReferenceEquals(currentPhrase, phrase))
            {
                return;
            }
            areActionsFinished = true;
        }

        private void showOneAction(SerTaskAction action, CallbackVoid actionCallback)
        {
            // Action types other than the three handled never call actionCallback, so later
            // actions in the list are not run and areActionsFinished stays false.
            var type = (TaskActionType) action.type;
            switch (type)
            {
                case TaskActionType.RotateTo:
                {
                    TasksActionViewer.rotateTo(worldRenderer, action, actionCallback);
                    break;
                }
                case TaskActionType.HeroAction:
                {
                    TasksActionViewer.heroAction(worldRenderer, action, actionCallback);
                    break;
                }
                case TaskActionType.DialogAutoAnimations:
                {
                    skipHeroActions(actionCallback);
                    break;
                }
                default:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Releases all rotation blocks so the dialog may turn every hero again, then continues the
        /// chain at once.
        /// </summary>
        private void skipHeroActions(CallbackVoid actionCallback)
        {
            allPreviousHeroes.Clear();
            actionCallback();
        }

        /// <summary>
        /// The secondary speaker comes from the next later phrase on the opposite side, or failing
        /// that, from whoever the previous screen showed there. Example: with phrases A (left), B
        /// (left), C (right), showing A pairs it with C. Showing C finds no later left phrase, so
        /// it reuses lastScreenInfo from B, which yields B.
        /// </summary>
        private NextScreenInfo getScreenInfo(SerDialogPhrase mainPhrase, int mainPhraseId)
        {
            if (mainPhrase == null)
            {
                return null;
            }

            var screenInfo = new NextScreenInfo { mainPhrase = mainPhrase, activeHeroPosition = (MDialogPhrase.HeroPosition) mainPhrase.heroPosition};

            var secondaryPosition = MDialogPhrase.HeroPosition.Left;
            if (screenInfo.activeHeroPosition == MDialogPhrase.HeroPosition.Left)
            {
                secondaryPosition = MDialogPhrase.HeroPosition.Right;
            }

            for (int i = mainPhraseId + 1; i < activeDialog.phrases.Count; i++)
            {

                var nextPhrase = activeDialog.phrases[i];
                if (nextPhrase.heroPosition == secondaryPosition)
                {
                    screenInfo.secondaryPhrase = nextPhrase;
                    break;
                }
            }

            if (screenInfo.secondaryPhrase == null && lastScreenInfo != null)
            {
                screenInfo.secondaryPhrase = lastScreenInfo.getPhraseInPosition(secondaryPosition);
            }

            return screenInfo;
        }

        private void showDialog()
        {
            // Heroes are turned before the frame animates in. The click eater blocks the rest of
            // the screen until the dialog closes.
            signalOnDialogStarted.Invoke();
            rotateHeroesOnDialogStarted();

            clickEater.gameObject.SetActive(true);
            heroBackgroundHolder.gameObject.SetActive(true);

            showBorder(() =>
            {
                showNextPhrase();
            });
        }

        private void hideDialog()
        {
            // The box slides out over 0.3 s and the borders collapse back to lines after a 0.3 s
            // delay. After 0.6 s the finished signal fires, the click eater goes away and the
            // caller's callback runs.
            hideHero(leftHero);
            hideHero(rightHero);
            hideCurrentTaskIcon();

            textViewer.clean();

            tween.stopAllActions(dialogBackgroundNode);
            tween.runAction(dialogBackgroundNode, UTweenAction.Ease(Easing.EaseInBack, UTweenAction.MoveTo(0.3f, dialogHiddenPosition)));

            tween.stopAllActions(topBorder);
            tween.stopAllActions(bottomBorder);
            tween.runAction(topBorder, UTweenAction.DelayTime(0.3f).then(
                UTweenAction.ScaleTo(0.3f, Vector2.right)), 0
            );
            tween.runAction(bottomBorder, UTweenAction.DelayTime(0.3f).then(
                UTweenAction.ScaleTo(0.3f, Vector2.right)), 0
            );
            tween.delayTime(0.6f, () =>
            {
                signalOnDialogFinished.Invoke();
                clickEater.gameObject.SetActive(false);
                callCallback();
            });

            moveHeroBackground(0.3f, heroBackHideDist, heroBackgroundOnHide);
        }

        private void heroBackgroundOnHide()
        {
            heroBackgroundHolder.gameObject.SetActive(false);
            heroBackgroundSpite.sprite2D = null;
        }

        /// <summary>
        /// Moves only along x, to the given distance with y 0, and calls callback once the move
        /// completes.
        /// </summary>
        public void moveHeroBackground(float time, float distance, CallbackVoid callback = null)
        {
            var toPosition = new Vector2(distance, 0);
            tween.runAction(heroBackgroundNode, UTweenAction.MoveTo(time, toPosition).then(UTweenAction.CallFunc(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            })));
        }

        /// <summary>
        /// Resolves the map hero through the dialog hero's mapHeroID. Returns null if any link is
        /// missing or no world renderer is set.
        /// </summary>
        private Hero3D get3DHeroForPhrase(SerDialogPhrase phrase)
        {
            if (phrase == null)
            {
                return null;
            }

            var mHero = getHeroForPhrase(phrase);
            if (mHero != null && !string.IsNullOrEmpty(mHero.mapHeroID) && worldRenderer != null)
            {
                return getHero(mHero.mapHeroID);
            }

            return null;
        }

        private void rotateHeroes(SerDialogPhrase mainPhrase, SerDialogPhrase secondaryPhrase)
        {
            var hero1 = get3DHeroForPhrase(mainPhrase);
            var hero2 = get3DHeroForPhrase(secondaryPhrase);

            performHeroesRotation(hero1, hero2);
        }

        /// <summary>
        /// Initial angles are saved before any turn. Two different heroes face each other, each one
        /// only if not blocked, and the same hero in both roles is not turned. If only one hero is
        /// present, it turns to the camera unless blocked.
        /// </summary>
        private void performHeroesRotation(Hero3D hero1, Hero3D hero2)
        {
            if (worldRenderer == null)
            {
                return;
            }

            saveInitialHeroAngle(hero1);
            saveInitialHeroAngle(hero2);

            if (hero1 != null && hero2 != null)
            {
                if (hero1.id != hero2.id)
                {
                    if (!isHeroRotationBlocked(hero1.id))
                    {
                        hero1.walkContorller.rotateTo(hero2.walkContorller.isoTr);  
                    }

                    if (!isHeroRotationBlocked(hero2.id))
                    {
                        hero2.walkContorller.rotateTo(hero1.walkContorller.isoTr);
                    }
                }
            }
            else
            {
                if (hero1 != null && !isHeroRotationBlocked(hero1.id))
                {
                    hero1.walkContorller.rotateToFaceCamera();
                }
                else if (hero2 != null && !isHeroRotationBlocked(hero2.id))
                {
                    hero2.walkContorller.rotateToFaceCamera();
                }
            }
        }

        private bool isHeroRotationBlocked(string heroId)
        {
            return allPreviousHeroes.Contains(heroId);
        }

        private void saveInitialHeroAngle(Hero3D hero)
        {
            // Keeps only the first angle per id, so turns during the dialog do not overwrite the
            // pre-dialog target rotation.
            if (hero != null && hero.id != null && hero.walkContorller != null && hero.walkContorller.isoTr != null)
            {
                var curId = hero.id;
                if (!initialRotations.ContainsKey(curId))
                {
                    initialRotations[curId] = hero.walkContorller.getTargetRotation();
                }
            }
        }

        private void rotateHeroesToInitialPositions()
        {
            // Only heroes that the heroes controller still reports as visible are turned back.
            if (worldRenderer == null)
            {
                return;
            }

            foreach (var pair in initialRotations)
            {
                var heroId = pair.Key;
                var angle = pair.Value;
                var hero = getHero(heroId);
                if (hero != null)
                {
                    hero.walkContorller.rotateToAngle(angle);
                }
            }
        }

        private Hero3D getHero(string heroId)
        {
            if (worldRenderer != null && worldRenderer.heroesController != null)
            {
                var hero = worldRenderer.heroesController.getVisibleHero(heroId);
                return hero;
            }
            return null;
        }

        /// <summary>
        /// Sets currentPhrase to the first phrase and blocks its action heroes before turning, so
        /// heroes scripted by that phrase are left to their actions.
        /// </summary>
        private void rotateHeroesOnDialogStarted()
        {
            int phraseId;
            currentPhrase = getActivePhrase(out phraseId);
            if (currentPhrase != null)
            {
                var screenInfo = getScreenInfo(currentPhrase, phraseId);
                if (screenInfo != null)
                {
                    setAllPreviousCurrentPhraseHeroes(currentPhrase);
                    rotateHeroes(screenInfo.mainPhrase, screenInfo.secondaryPhrase);
                }
            }
        }

        private void setAllPreviousCurrentPhraseHeroes(SerDialogPhrase phrase)
        {
            if (phrase.actions != null && phrase.actions.Count > 0)
            {
                foreach (var action in phrase.actions)
                {
                    var heroId = action.heroId;
                    if (!string.IsNullOrEmpty(heroId))
                    {
                        allPreviousHeroes.Add(heroId);
                        currentPhraseHeroes.Add(heroId);
                    }
                }
            }
        }

        private void callCallback()
        {
            // activeDialog and the callback are cleared before the call, so the callback itself
            // may start a new dialog. With no stored callback, activeDialog is left as it was.
            if (dialogCallback != null)
            {
                activeDialog = null;
                var callback = dialogCallback;
                dialogCallback = null;
                callback(true);
            }
        }

        public void startDialog(SerDialog dialog, CallbackSuccess callback)
        {
            // The object is enabled even when the request is rejected. A dialog already in
            // progress makes the call report false without touching the running one; otherwise all
            // per-dialog state is reset before showDialog.
            gameObject.SetActive(true);

            if (activeDialog != null)
            {
                Debug.LogWarning("The dialog is running");
                callback(false);
                return;
            }

            activePhrase = 0;
            activeDialog = dialog;
            dialogCallback = callback;
            lastHero = null;
            lastScreenInfo = null;
            initialRotations.Clear();

            currentActionNumber = 0;
            areActionsFinished = true;
            currentPhraseHeroes.Clear();
            allPreviousHeroes.Clear();

            showDialog();
        }

        /// <summary>
        /// Write-only; it looks up the UIPanel on each assignment.
        /// </summary>
        public int depth
        {
            set
            {
                GetComponent<UIPanel>().depth = value;
            }
        }
    }
}
