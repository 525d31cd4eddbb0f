/*
 * Drives one order marker in the orders pop-up. init records the marker's id, its parent and its
 * resting local position. refreshPointer takes the order, the hero and the base state, and
 * setIsActive switches between the plain and highlighted variants of that state. A click raises
 * signalPoinerClick with the order id, and animateAppear drops the marker in from above using the
 * parent's tween manager. init must run before animateAppear. refreshPointer must run before
 * clicks, setIsActive and getHeroId, since they read the parameters.
 */
using Sources.Builder.Orders;
using Sources.DeveloperTools.StateLayout;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Sources.PopUps.OrdersPopUp
{
	public class OrdersOnePointer : MonoBehaviour
	{
		/// <summary>
		/// Hero values index allHeroesList, so the sprite list must follow this enum's order.
		/// </summary>
		public enum OrderHeroType
		{
			Neighbour,
            UncleRobert,
			Grace,
			PostBoy,
			Mom,
			Reporter,
			Policmen,
			Doctor,
			Teacher,
			Scientist
		}

		[StateLayoutEnum]
		public enum OrderPointerState
		{
			Ready,
			ReadyActive,
			UnReady,
			UnReadyActive,
			WithTimer,
			WithTimerActive,
			None
		}

		public class Params
		{
			public OrderHeroType hero = OrderHeroType.Neighbour;
			public OneOrder orderInfo=null;
			public OrderPointerState type = OrderPointerState.None;
		}

		public StateLayout pointerStateLayout;
		public UI2DSprite heroSprite;
		public GGButton button;

		public List<Sprite> allHeroesList = new List<Sprite>();

		/// <summary>
		/// Carries the orderId of the marker's order.
		/// </summary>
		public readonly SignalInt signalPoinerClick = new SignalInt();
        
		[System.NonSerialized] 
		public int id = -1;
		public bool isVisible { get; private set; }

		private Params myParms;
		private Vector2 myLocalPosition;
		private UTweenable node;
		private OrdersPopUp parent;
		private bool isActive = false;

		public void init(OrdersPopUp newParent, int newId)
		{
			id = newId;
			isVisible = true;
			parent = newParent;
			// This position is the target of every appear animation.
			myLocalPosition = transform.localPosition;
			node = gameObject.AddMissingComponent<UTweenable>();
		}

		public void setVisible(bool newVisible)
		{
			isVisible = newVisible;
			gameObject.SetActive(isVisible);
		}

		public bool isReadyForShipping()
		{
			// A hidden marker, or one with no order, reports false.
			if (isVisible && myParms!=null && myParms.orderInfo != null)
			{
				return (myParms.orderInfo.state == OrderState.ReadyForShipping);
			}
			return false;
		}

		private void Start()
		{
			button.signalOnClick.AddListener(onPointerClick);
		}

		public void refreshPointer(Params newParams)
		{
			myParms = newParams;
			changePointerState();
			heroSprite.sprite2D = allHeroesList[(int)myParms.hero];
		}

		public void setIsActive(bool newIsActive)
		{
			// The state is re-applied only when the flag actually changes.
			if (newIsActive != isActive)
			{
				isActive = newIsActive;
				changePointerState();
			}
		}

		public OneOrder getOrderInfo()
		{
			// Returns null for a hidden marker, even when its parameters still hold an order.
			return (isVisible ? myParms.orderInfo : null);
		}

		public int getHeroId()
		{
			return (int) myParms.hero;
		}

		/// <summary>
		/// Ready, UnReady and WithTimer each map to their own plain or active pair. Any other base
		/// state, such as None or an active value, falls back to the UnReady pair, so None shows
		/// UnReady.
		/// </summary>
		private void changePointerState()
		{
			OrderPointerState state = OrderPointerState.None;
			if (myParms.type == OrderPointerState.Ready)
			{
				state = (isActive ? OrderPointerState.ReadyActive : OrderPointerState.Ready);
			}
			else if (myParms.type == OrderPointerState.UnReady)
			{
				state = (isActive ? OrderPointerState.UnReadyActive : OrderPointerState.UnReady);
			}
			else if (myParms.type == OrderPointerState.WithTimer)
			{
				state = (isActive ? OrderPointerState.WithTimerActive : OrderPointerState.WithTimer);
			}
			else
			{
				state = (isActive ? OrderPointerState.UnReadyActive : OrderPointerState.UnReady);
			}
			pointerStateLayout.setState(state);
		}

		public void onPointerClick()
		{
			signalPoinerClick.Invoke(myParms.orderInfo.orderId);
		}

		/// <summary>
		/// Any running actions are stopped first, so a repeat call restarts cleanly. The marker
		/// starts 100 units above its rest position at scale 0. The scale finishes at 30% of the
		/// duration, while the eased move takes the full duration. For example, a duration of 1
		/// gives a 0.3 s scale and a 1 s move.
		/// </summary>
		public void animateAppear(float duration)
		{
			UTweenManager tman = parent.tween;
			tman.stopAllActions(node);

			node.setScale(Vector2.zero);
			node.setPosition(myLocalPosition+100f*Vector2.up);

			tman.runAction(node, UTweenAction.ScaleTo(duration*0.3f, 1f));
			tman.runAction(node, UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.MoveTo(duration,myLocalPosition)));
		}
	}
}
