/*
 * Plays the reveal of a bonus gift. init picks the layout from giftId and hides the
 * boosters-and-lives block. Once the pop-up is fully visible, a Big gift flies its coins into the
 * counter and then fades the counter out. Every gift size then fades in the boosters-and-lives
 * holder and scales each booster in, one after another. Closing through the button or the overlay
 * runs the caller's callback once and starts the hide. The animationStarted and isHideStarted
 * flags stop the animation and the close from running twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Boosters;
using Sources.Economics.Coins.UI;
using Sources.Economics.Sales.UI;
using Sources.Economics.Transactions;


namespace Sources.PopUps.OpenGiftPopUp
{
	public class OpenGiftPopUp : PopUp
	{
		/// <summary>
		/// giftId is cast directly to this enum, so giftId 3 selects Big. Big is the only state
		/// that shows coins and the lives time.
		/// </summary>
		[StateLayoutEnum]
		public enum GiftTypeStates
		{
			Small=1,
			Medium=2,
			Big=3
		}
		
		public class Params
		{
			public int giftId;
			public BonusGift bonusGift;
			public CallbackVoid callback;
		}
		
		public StateLayout giftTypeStateLayout;
		private Params _args;
		private UTweenManager _tween;
		/// <summary>
		/// Durations are in seconds, because they feed WaitForSeconds and the tween actions.
		/// </summary>
		private const float PAUSE_BETWEEN_BOOSTERS_ANIMATION = .15f;
		private const float BOOSTER_SCALE_DURATION = .2f;
		private const float COINS_FADE_DURATION = .2f;
		private const float BOOSTERS_LIVES_SHOW_DURATION = .2f;
		private bool isHideStarted = false;
				
		public Transform boostersLivesHolderTransform;
		public UTweenable boostersLivesHolderNode;
		public UIWidget boostersLivesHolderWidget;

		public CoinsFlyAnimation coinsFlyAnimation;
		public GameObject guiCoins;
		public UI2DSprite guiCoinsSprite;
		public CoinsQuantityAutoupdate coinsQuantity;

		public GGButton getButton;
		public List<Transform> boosters;
		public UTweenable coinsNode;
		public UIPanel animationZone;
		public CandyLabel livesLabel;
		
		private GiftTypeStates giftState;
		private int scoreToAddDuringAnimation;
		private bool animationStarted = false;

		private Dictionary<Booster, int> giftBoosters;
		
		/// <summary>
		/// The first use adds a UTweenManager to this GameObject, and all of the pop-up's tweens
		/// run on it.
		/// </summary>
		private UTweenManager tween{
			get
			{
				if(!_tween)
				{
					_tween = gameObject.AddMissingComponent<UTweenManager>();
				}
				return _tween;
			}
		}
		
		private void init(Params args)
		{
			animationZone.depth = myDepth + 1;
			guiCoins.SetActive(false);
			_args = args;
			// Without a BonusGift, the rest of the set-up is skipped, including the layout state
			// and the close listeners.
			if(_args.bonusGift==null)
			{
				Debug.LogError("BonusGift is missing");
				return;
			}
			giftState = (GiftTypeStates)_args.giftId;
			giftTypeStateLayout.setState(giftState);

			getButton.signalOnClick.AddListener(onClose);
			blackOverlay.signalOnClick.AddListener(onClose);

			boostersLivesHolderWidget.alpha = 0;
			boostersLivesHolderTransform.gameObject.SetActive(false);
		}
		
		protected override void onPopUpFullyVisible()
		{
			launchAnimations();
		}
		
		private void launchAnimations()
		{
			// A second call closes the pop-up instead of replaying the animation.
			if(!animationStarted)
			{
				animationStarted = true;
				if(giftState==GiftTypeStates.Big)
				{
					guiCoins.SetActive(true);
					livesLabel.text = TimeFormatMS.formatTimeSingleComponent(_args.bonusGift.unlimitedLivesTime);
					launchCoinsFlyAnimation();
				}
				else
				{
					showBoostersAndLives();
				}
			}
			else
			{
				onClose();
			}
		}

		private void launchCoinsFlyAnimation()
		{
			guiCoins.SetActive(true);
			scoreToAddDuringAnimation = _args.bonusGift.coins;
			coinsQuantity.enableAnimationMode();
			// The reward is subtracted first so the counter shows the old total and counts back up
			// as the coins land.
			coinsQuantity.substractCount(scoreToAddDuringAnimation);
			coinsFlyAnimation.init(new CoinsFlyAnimation.Params
			{
				depth = 100,
				startSize = 114,
				endSize = guiCoinsSprite.height,
				maxPos = new Vector2(-450, 100)
			});
			
			coinsFlyAnimation.signalOnPartOfCoinsFinishedFlying.AddListener(onPartOfCoinsFinishedFlying);
			coinsFlyAnimation.fly();
		}

		private void onPartOfCoinsFinishedFlying(int progressPercents)
		{
			StartCoroutine(addCoins(progressPercents));
		}
        
		/// <summary>
		/// Each progress callback adds two increments. With 1000 coins, the first adds 100 (900
		/// left) and the second adds 90 (810 left). When progress is 100, the second increment adds
		/// everything that remains, so the total added equals bonusGift.coins.
		/// </summary>
		private IEnumerator addCoins(int progressPercents)
		{
			yield return new WaitForSeconds(.01f);
			addCoinsOneTime(false);

			yield return new WaitForSeconds(.01f);
			bool isLastCoin = progressPercents==100;
			addCoinsOneTime(isLastCoin);
		}

		private void addCoinsOneTime(bool isLastCoin)
		{
			int scoreToAdd;
            
			// Integer division means a remainder under 10 adds 0 on every step except the last
			// one.
			if(isLastCoin)
				scoreToAdd = scoreToAddDuringAnimation;
			else
				scoreToAdd = scoreToAddDuringAnimation/10;

			scoreToAddDuringAnimation -= scoreToAdd;
			coinsQuantity.addCount(scoreToAdd);
            
			if(isLastCoin)
				StartCoroutine(onLastCoinAdded());
		}
        
		private IEnumerator onLastCoinAdded()
		{
			// Waits half a second before leaving animation mode. The coin fade then chains into
			// showBoostersAndLives.
			yield return new WaitForSeconds(.5f);
			coinsQuantity.disableAnimationMode();

			tween.runAction(coinsNode, UTweenAction.FadeToWidget(COINS_FADE_DURATION,0)
				.then(UTweenAction.CallFunc(showBoostersAndLives)));
		}
		
		private void onClose()
		{
			if(!isHideStarted)
			{
				isHideStarted = true;
				
				if(_args.callback!=null)
				{
					_args.callback();
				}
            
				hideInitiated();
			}
		}
		
		private void showBoostersAndLives()
		{
			initBoosters();
            
			boostersLivesHolderTransform.gameObject.SetActive(true);
			tween.runAction(boostersLivesHolderNode, UTweenAction.FadeToWidget(BOOSTERS_LIVES_SHOW_DURATION, 1)
				.then(UTweenAction.CallFunc(launchBoostersAnimationCoroutine)));
		}

		private void launchBoostersAnimationCoroutine()
		{
			StartCoroutine(launchBoostersAnimation());
		}
		
		/// <summary>
		/// The key and value lists come from the same dictionary, so index i pairs each booster
		/// with its own quantity. Slot i shows the i-th entry. Each slot is switched off and scaled
		/// to 0 so that launchBoostersAnimation can pop it in.
		/// </summary>
		private void initBoosters()
		{
			giftBoosters = _args.bonusGift.boosters;
            
			if(giftBoosters==null || giftBoosters.Count==0)
				return;
            
			List<Booster> boostersList = new List<Booster>(giftBoosters.Keys);
			List<int> boostersQuantity = new List<int>(giftBoosters.Values);
            
			for(int i = 0; i < giftBoosters.Count; i++)
			{
				boosters[i].gameObject.SetActive(false); // Need to disable animation

				UTweenable boosterNode = boosters[i].gameObject.GetComponent<UTweenable>();
				tween.runAction(boosterNode, UTweenAction.ScaleTo(0, 0.1f));

				PopUpPurchaseItem item = boosters[i].GetComponent<PopUpPurchaseItem>();
				item.init(new SaleItemsView.Item
				{
					state = PopUpPurchaseItem.PurchaseModeState.Booster, 
					quantity = boostersQuantity[i],
					boosterId = boostersList[i]
				});
			}
		}

		/// <summary>
		/// Each slot is activated and scaled to full size 0.15 s after the previous one. With three
		/// boosters, the last one starts 0.3 s after the first.
		/// </summary>
		private IEnumerator launchBoostersAnimation()
		{
			if(giftBoosters==null)
				yield break;
			for(int i = 0; i < giftBoosters.Count; i++)
			{
				boosters[i].gameObject.SetActive(true);
                
				UTweenable boosterNode = boosters[i].GetComponent<UTweenable>();
				tween.runAction(boosterNode, UTweenAction.ScaleTo(BOOSTER_SCALE_DURATION, 1));

				yield return new WaitForSeconds(PAUSE_BETWEEN_BOOSTERS_ANIMATION);
			}
		}

		public static void createPopUp(GameScene parent, Params args, Callback<OpenGiftPopUp> callback)
		{
			OpenGiftPopUp.openPopUp(parent, "OpenGiftPopUp",delegate(OpenGiftPopUp popup)
			{
				// init runs before the caller's callback receives the pop-up.
				popup.init(args);
				callback(popup);
			});
		}
	}
}
