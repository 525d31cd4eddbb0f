/*
 * Shows the lose-level screen and reports whether the player buys extra moves, takes free tutorial
 * moves or closes. createPopUp puts the level's decorator into Params before init, because init
 * calls it last and onCloseClick asks it before closing. init runs a countdown title, shows the
 * unmet aims and picks one main layout state. It then wires the matching button, fills offer fruit
 * icons and may start the free +5 moves tutorial. signal_emited lets only one use-moves signal or
 * close through until restart clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics;
using Sources.Economics.Boosters;
using Sources.Economics.Coins;
using Sources.Economics.Transactions;
using Sources.GameEvents.BonusCollection;
using UnityEngine;

namespace Sources.PopUps.LoseLevelPopUp
{
	public class LoseLevelPopUp : PopUp
	{
		/// <summary>
		/// game_status supplies the aims, moves_product the coin price on the play-on button,
		/// discount the offer states and fruitsOffer the bonus fruit icons. noAdditionalMoves
		/// selects Close and wires only the close button.
		/// </summary>
		public class Params
		{
			public ILevelInfoExtra level;

			public ILoseLevelPopUpDecorator loseLevelPopUpDecorator;

			public GameStatus game_status;

			public InnerProduct moves_product;

			public Discount discount;

			public FruitsOffer fruitsOffer;

			public bool noAdditionalMoves;

			public bool watchVideo;
		}

		[StateLayoutEnum]
		public enum AimMode
		{
			AimsOne = 0,
			AimsTwo = 1,
			AimsThree = 2
		}

		[StateLayoutEnum]
		public enum LivesBonusCollectionMode
		{
			Active = 0,
			Deactive = 1
		}

		/// <summary>
		/// init chooses among Tutorial, UnlimitedLives, CoinsDiscount, Standart and Close; the two
		/// BonusCollection states are set only through showBonusCollection and
		/// showBonusCollectionRemainingLives.
		/// </summary>
		[StateLayoutEnum]
		public enum Mode
		{
			Standart = 0,
			UnlimitedLives = 1,
			CoinsDiscount = 2,
			Close = 3,
			Tutorial = 4,
			BonusCollection = 5,
			BonusCollectionRemainingLives = 6
		}

		[StateLayoutEnum]
		public enum SpecFruitsForAdditionaMoves
		{
			AdditionalFruitZero = 0,
			AdditionalFruitOne = 1,
			AdditionalFruitTwo = 2
		}

		[HeaderAttribute("LoseLevelPopUp config")]
		public GGButton closePopUpButton;

		public StateLayout stateLayout;

		public StateLayout aimsStateLayout;

		public StateLayout specFruitsForAddMovesLayout;

		public CandyButton buttonPlayOnFree;

		public CandyButton buttonPlayOn;

		public CandyButton buttonClose;

		public CandyLabel uLivesLabel;

		public Transform specialOffer;

		public CandyLabel mainTitle;

		public UI2DSprite aimIconSprite1;

		public UI2DSprite aimIconSprite2;

		public UI2DSprite aimIconSprite3;

		[HeaderAttribute("Fruits for +5 moves")]
		public List<UI2DSprite> bonusSpecialFruits;

		public Sprite offerIconSuperFruit;

		public Sprite offerIconBomb;

		public Sprite offerIconLine;

		private Tutorial tutorial;

		private LevelScene levelScene;

		/// <summary>
		/// Set when a use-moves signal fires or a close starts; blocks further clicks until
		/// restart.
		/// </summary>
		private bool signal_emited;

		private Params _params;

		public readonly Signal<Params> signalOnUseMoves = new Signal<Params>();

		public readonly Signal<Params> signalOnUseFreeTutorialMoves = new Signal<Params>();

		private bool isTutorialPlus5Show;

		private FruitsOffer activeFruitsOffer;

		[HeaderAttribute("Bonus Collection")]
		public List<StateLayout> plates = new List<StateLayout>();

		/// <summary>
		/// Counts the title down from 15 to 0, one value per second over 16 steps, then shows "So
		/// close!"; init starts it whatever state is chosen.
		/// </summary>
		private IEnumerator changeTime()
		{
			for (int i = 0; i <= 15; i++)
			{
				mainTitle.text = (15 - i).ToString();
				yield return new WaitForSeconds(1f);
			}
			mainTitle.text = Translation._("So close!");
		}

		private void init(Params args)
		{
			_params = args;
			activeFruitsOffer = _params.fruitsOffer;
			bool noAdditionalMoves = args.noAdditionalMoves;
			StartCoroutine(changeTime());
			// specialOffer follows whether any discount exists, even when noAdditionalMoves hides
			// the purchase; the CoinsDiscount branch turns it on again.
			if (_params.discount != null)
			{
				specialOffer.gameObject.SetActive(true);
			}
			else
			{
				specialOffer.gameObject.SetActive(false);
			}
			if ((bool)closePopUpButton)
			{
				closePopUpButton.signalOnClick.AddListener(onCloseClick);
			}
			setLevelNotPassedAims();
			levelScene = GameScene.activeScene as LevelScene;
			// The tutorial branch is checked first, so with an active LevelScene and
			// PaymentsManager's permission it wins over any discount and over noAdditionalMoves.
			// savePlayerPlus5MovesTutorial is called as soon as it is chosen.
			bool canShowTutorial = PaymentsManager.Instance.canShowPlus5MovesTutorial();
			if ((bool)levelScene && canShowTutorial)
			{
				PaymentsManager.Instance.savePlayerPlus5MovesTutorial();
				isTutorialPlus5Show = true;
				Statistics2.logFlowPoint("LoseLevelPopUp-Tutorial", "Start");
				stateLayout.setState(Mode.Tutorial);
			}
			else if (_params.discount != null && !noAdditionalMoves)
			{
				if (_params.discount.type == AdditionalMovesDiscount.LastLifeDiscount)
				{
					buttonPlayOn.setCoinsQuantity(_params.moves_product.coinsPrice);
					// 3,600,000 ms is one hour, shown as a single time component on the
					// unlimited-lives label.
					string unlimitedLivesTime = TimeFormatMS.formatTimeSingleComponent(3600000L);
					uLivesLabel.text = unlimitedLivesTime;
					stateLayout.setState(Mode.UnlimitedLives);
				}
				else
				{
					specialOffer.gameObject.SetActive(true);
					buttonPlayOn.setCoinsQuantity(_params.moves_product.coinsPrice);
					stateLayout.setState(Mode.CoinsDiscount);
				}
			}
			else if (!noAdditionalMoves)
			{
				buttonPlayOn.setCoinsQuantity(_params.moves_product.coinsPrice);
				stateLayout.setState(Mode.Standart);
			}
			else
			{
				stateLayout.setState(Mode.Close);
			}
			// With extra moves allowed, onPlayOnClick goes on the paid button, or on the free
			// button in the tutorial; otherwise only the close button is wired.
			if (!noAdditionalMoves)
			{
				if (!isTutorialPlus5Show)
				{
					buttonPlayOn.signalOnClick.AddListener(onPlayOnClick);
				}
				else
				{
					buttonPlayOnFree.signalOnClick.AddListener(onPlayOnClick);
				}
			}
			else
			{
				buttonClose.signalOnClick.AddListener(onCloseClick);
			}
			if (activeFruitsOffer != null)
			{
				// The icon count is capped by the sprite slots. Three offer types with two slots
				// fill two icons and set AdditionalFruitTwo. Zero types, or no offer at all, set
				// AdditionalFruitZero.
				int offerFruitsCount = activeFruitsOffer.offerFruitTypes.Count;
				if (offerFruitsCount > bonusSpecialFruits.Count)
				{
					offerFruitsCount = bonusSpecialFruits.Count;
				}
				if (offerFruitsCount == 0)
				{
					specFruitsForAddMovesLayout.setState(SpecFruitsForAdditionaMoves.AdditionalFruitZero);
				}
				else if (offerFruitsCount == 1)
				{
					specFruitsForAddMovesLayout.setState(SpecFruitsForAdditionaMoves.AdditionalFruitOne);
				}
				else if (offerFruitsCount >= 2)
				{
					specFruitsForAddMovesLayout.setState(SpecFruitsForAdditionaMoves.AdditionalFruitTwo);
				}
				for (int i = 0; i < offerFruitsCount; i++)
				{
					showOfferIcon(activeFruitsOffer.offerFruitTypes[i], bonusSpecialFruits[i]);
				}
				if (activeFruitsOffer.hookOnOfferPresented != null)
				{
					activeFruitsOffer.hookOnOfferPresented();
				}
			}
			else
			{
				specFruitsForAddMovesLayout.setState(SpecFruitsForAdditionaMoves.AdditionalFruitZero);
			}
			// The tutorial is built after the layout state is set and uses levelScene, which is
			// non-null whenever isTutorialPlus5Show is true.
			if (isTutorialPlus5Show)
			{
				showFreeAddMovesTutorial();
			}
			// The decorator runs after all built-in setup and must be set, which createPopUp does.
			_params.loseLevelPopUpDecorator.initLoseLevelPopUp(this);
		}

		/// <summary>
		/// Offer types other than Super, Bomb and Line clear the sprite.
		/// </summary>
		private void showOfferIcon(OfferFruitType offerType, UI2DSprite target)
		{
			if (offerType == OfferFruitType.Super)
			{
				target.sprite2D = offerIconSuperFruit;
			}
			else if (offerType == OfferFruitType.Bomb)
			{
				target.sprite2D = offerIconBomb;
			}
			else if (offerType == OfferFruitType.Line)
			{
				target.sprite2D = offerIconLine;
			}
			else
			{
				target.sprite2D = null;
			}
		}

		/// <summary>
		/// Replaces x and y of the tutorial girl's parent and keeps z. The scale is multiplied by
		/// 0.8, so each call shrinks it further, from 1 to 0.8 to 0.64.
		/// </summary>
		private void setGirlPosition(Vector2 newPosition)
		{
			Transform transform = tutorial.content.girlPrefab.parent.transform;
			Vector3 localPosition = transform.localPosition;
			localPosition.x = newPosition.x;
			localPosition.y = newPosition.y;
			transform.localPosition = localPosition;
			Vector3 localScale = transform.localScale;
			localScale.Scale(new Vector3(0.8f, 0.8f, 0.8f));
			transform.localScale = localScale;
		}
		/// <summary>
		/// Overlay clicks go through onCloseClick instead of the default hide, so the decorator and
		/// the one-shot guard still apply.
		/// </summary>
		public void showBonusCollection()
		{
			stateLayout.setState(Mode.BonusCollection);
			blackOverlay.signalOnClick.AddListener(onCloseClick);
			hideOnBlackOverlayClick = false;
		}

		public void showBonusCollectionRemainingLives()
		{
			stateLayout.setState(Mode.BonusCollectionRemainingLives);
			// Example: 2 remaining lives and 3 plates give index 1, so plates 0 and 1 are Active
			// and plate 2 Deactive; 0 lives give -1 and every plate is Deactive.
			int lastActivePlateIndex = BonusCollectionManager.Instance.getRemainingLives() - 1;
			for (int i = 0; i < plates.Count; i++)
			{
				if (lastActivePlateIndex >= i)
				{
					plates[i].setState(LivesBonusCollectionMode.Active);
				}
				else
				{
					plates[i].setState(LivesBonusCollectionMode.Deactive);
				}
			}
		}

		private void setTutorialArrowPosition(Vector2 pos)
		{
			Transform transform = tutorial.content.tutorialArrow.transform;
			transform.localPosition = pos;
			transform.gameObject.SetActive(true);
		}

		/// <summary>
		/// Both setters read tutorial.content, so they run only after the tutorial is created.
		/// </summary>
		private void showFreeAddMovesTutorial()
		{
			Vector2 newPosition = new Vector2(420f, 270f);
			Vector2 pos = new Vector2(0f, -350f);
			TutorialConfig config = new TutorialConfig
			{
				hintPosition = TutorialHintPosition.Center,
				textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight,
				additionalDepth = 50,
				tutorialArrow = new TutorialArrowConfig
				{
					arrowAngle = -90f,
					arrowPosition = Vector2.zero,
					arrowSize = 200f
				},
				showSkip = false
			};
			tutorial = Tutorial.createWithConfig(levelScene, levelScene.prefabBuilderTutorial, config);
			setGirlPosition(newPosition);
			setTutorialArrowPosition(pos);
			tutorial.content.girl.label.text = Translation._("Click the button to get +5 Free moves");
		}

		/// <summary>
		/// Hides the tutorial once and clears the reference, so later calls do nothing.
		/// </summary>
		private void onTutorialFinish()
		{
			if ((bool)tutorial)
			{
				tutorial.hide();
				tutorial = null;
			}
		}

		/// <summary>
		/// Shows up to three icons, one per distinct taskType among non-null active aims, in list
		/// order; a fourth distinct type stops the loop. Example: types A, A, B give two icons and
		/// AimsTwo. No aims leave the icons unset and still select AimsOne.
		/// </summary>
		private void setLevelNotPassedAims()
		{
			int shownAimsCount = 0;
			List<AimPart> activeAims = _params.game_status.tasks.activeAims;
			List<int> shownTaskTypes = new List<int>();
			for (int i = 0; i < activeAims.Count; i++)
			{
				if (activeAims[i] == null)
				{
					continue;
				}
				AimPart aimPart = activeAims[i];
				if (!shownTaskTypes.Contains(aimPart.taskType))
				{
					shownTaskTypes.Add(aimPart.taskType);
					Sprite icon = GlobalIconStorage.Instance.aimIcons.getIcon(aimPart.getIconName());
					if (shownAimsCount == 0)
					{
						aimIconSprite1.sprite2D = icon;
					}
					else if (shownAimsCount == 1)
					{
						aimIconSprite2.sprite2D = icon;
					}
					else if (shownAimsCount == 2)
					{
						aimIconSprite3.sprite2D = icon;
					}
					else
					{
						break;
					}
					shownAimsCount++;
				}
			}
			if (shownAimsCount == 1)
			{
				aimsStateLayout.setState(AimMode.AimsOne);
			}
			else if (shownAimsCount == 2)
			{
				aimsStateLayout.setState(AimMode.AimsTwo);
			}
			else if (shownAimsCount == 3)
			{
				aimsStateLayout.setState(AimMode.AimsThree);
			}
			else
			{
				aimsStateLayout.setState(AimMode.AimsOne);
			}
		}

		private void onCloseClick()
		{
			// The decorator's onCloseClick runs first and can veto the close; it is called on
			// every click, even after signal_emited is set.
			if (_params.loseLevelPopUpDecorator.onCloseClick(this) && !signal_emited && !hideStarted)
			{
				signal_emited = true;
				hideInitiated();
			}
		}

		private void onPlayOnClick()
		{
			if (signal_emited)
			{
				return;
			}
			// Outside the tutorial the paid-moves signal fires; in the tutorial the tutorial is
			// hidden and the free-moves signal fires instead.
			if (!isTutorialPlus5MovesShow())
			{
				signal_emited = true;
				signalOnUseMoves.Invoke(_params);
				return;
			}
			onTutorialFinish();
			Statistics2.logFlowPoint("LoseLevelPopUp-Tutorial", "Use Free");
			signal_emited = true;
			signalOnUseFreeTutorialMoves.Invoke(_params);
		}

		/// <summary>
		/// Only clears the guard; listeners added by init stay, so the same buttons can emit again.
		/// </summary>
		public void restart()
		{
			signal_emited = false;
		}

		public bool isTutorialPlus5MovesShow()
		{
			return isTutorialPlus5Show;
		}

		public static void createPopUp(GameScene parent, Params args, Callback<LoseLevelPopUp> callback)
		{
			openPopUp<LoseLevelPopUp>(parent, "LoseLevelPopUp", delegate(LoseLevelPopUp popup)
			{
				// callback is called without a null check, so callers must pass one.
				args.loseLevelPopUpDecorator = args.level.getLoseLevelPopUpDecorator();
				popup.init(args);
				callback(popup);
			});
		}
	}
}
