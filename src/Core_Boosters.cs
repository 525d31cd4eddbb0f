/*
 * Holds the booster the player has armed and applies it to a tapped cell. useBooster arms it and
 * turns swiping off. applyBoosterToPointIfCan then checks the cell, disarms, runs the detonation
 * chain (registered booster callbacks, fall-down, combination detonation), decrements the booster
 * stock and raises signalOnBoosterApplied. The shuffle and fruits-offer entry points use the same
 * detonation preparation without a target cell.
 */
using Sources.Economics.Boosters;
using Sources.Economics.Coins;
using System.Collections.Generic;
using UnityEngine;

public class Core_Boosters
{
	ShuffleMatch3Core core;

	/// <summary>
	/// True from useBooster until the booster is applied or an animation calculation ends.
	/// </summary>
	public bool hasNextBooster;
	
	public bool isNextBoosterMultipoint;
	public Booster nextBoosterId;

	public SignalBooster signalOnBoosterApplied = new SignalBooster();

	public CallbackVoid hookAddStartingBoosters;

	public List<Booster> starting_boosters;

	public Core_Boosters()
	{
	}

	public void init(ShuffleMatch3Core newCore)
	{
		core = newCore;
	}

	// to detonate point with particular booster
	// mechanics only needed for changing booster action, when additional point must be processed

	public bool shouldApplySinglePointBooster
	{
		// useBooster always clears the multipoint flag, so any armed booster counts as
		// single-point here.
		get { return hasNextBooster && !isNextBoosterMultipoint; }
	}

	// if booster disablers clicks on NONE booster

	public bool doesActiveBoosterAllowNotMatchingMoves
	{
		get { return false; }
	}

	public bool doesActiveBoosterHasNoMoveSubtracting
	{
		get { return false; }
	}

	public void setStartingBooster(List<Booster>
		list)
	{
		starting_boosters = list;
		// A null list becomes empty so later code can iterate it.
		if (starting_boosters == null)
			starting_boosters = new List<Booster>();
	}

	public void markActiveBoosterAsUsed()
	{
		hasNextBooster = false;
		isNextBoosterMultipoint = false;
	}

	// check if we can use the active booster with that point
    
	public bool canApplyBooster(Cell cell)
	{
		// Null cells are refused, and otherwise only cells marked showable accept a booster.
		if(cell == null)
			return false;

		// cell is visible

		if(cell.showable == true)
			return true;

		return false;
	}

	// here we can add money to player's account or whatever

	public void addStartingBoosters()
	{
		if (hookAddStartingBoosters != null)
			hookAddStartingBoosters();
	}

	public void applyBoosterToPointIfCan(PointPtr point)
	{
		if(point != null)
		{
			Cell cell = core.algorithm.table.getCell(point);

			if(canApplyBooster(cell))
			{
				// animate detonation with needed booster

				Booster action = nextBoosterId;

				// The armed flag is cleared before applyBooster runs, so it is already off while
				// the detonation is computed.
				hasNextBooster = false;
				applyBooster(point, action);
				signalOnBoosterApplied.Invoke(action);
			}
		}
	}

	public List<Point> getPointsEligibleForBooster()
	{
		List<Point> res = new List<Point>();
		core.algorithm.table.forEach((Cell cell, Point point) =>
			{
				if(canApplyBooster(cell))
					res.Add(point);
			});
		return res;
	}

	void findBoosterAndApply(Point point, Booster booster)
	{
		// try calc in each registered booster callback
		foreach (BoosterCallback callback in core.algorithm.getBoosterCallback)
		{
			// Callbacks are tried in registration order and the first to return true ends the
			// search; if none succeeds, fall-down, detonation and the stock decrement still run.
			bool success = callback(point, booster);
			if (success == true)
				break;
		}
	}

	void applyBooster(Point point, Booster booster)
	{
		// Clears any pending click, opens an animation calculation and prepares detonation before
		// the callbacks add their detonations.
		core.input.setClickPoint(null);
		core.gameRunner.startAnimationCalculation();
		core.detonation.prepareForDetonation(1);

		findBoosterAndApply(point, booster);

		// it's animation like, so can start points movement-down first
		core.fallDown.fallDown();

		finishBoosterUsage();

		// update gui status
		BoosterManager.Instance.decrementBooster(booster);
	}

	void finishBoosterUsage()
    {
		// try detonate combinations
		core.detonation.startDetonation(false, false, false, null, null, true, true, 2);
	}

	public void useBooster(Booster booster_id)
	{
		core.input.setClickPoint(null);
		// Swiping stays off while the booster waits for a cell.
		core.input.disableSwipe();

		hasNextBooster = true;
		nextBoosterId = booster_id;
		isNextBoosterMultipoint = false;
	}

	public void useShuffleBooster()
	{
		core.detonation.prepareForDetonation(1);

		core.shuffle.shuffle(true, true);
	}

	public void applyFruitsOffer(FruitsOffer offer)
	{
		// An empty offer does nothing, and offer types other than Bomb, Line and Super add no
		// fruit.
		if(offer.offerFruitTypes.Count > 0)
		{
			core.detonation.prepareForDetonation(1);

			List<NewFruitTypeInfo> infos = new List<NewFruitTypeInfo>();
			foreach(OfferFruitType type in offer.offerFruitTypes)
			{
				if (type == OfferFruitType.Bomb)
					infos.Add(StandartCombinations.createBombNewFruitInfo());
				else if (type == OfferFruitType.Line)
					infos.Add(StandartCombinations.createLineNewFruitInfo());
				else if (type == OfferFruitType.Super)
					infos.Add(StandartCombinations.createSuperFruitNewFruitInfo());
			}

            // The new special fruits go into the last timeframe, then startDetonation runs on the
            // changed table.
            core.fruitPlacement.placeSpecialFruitsOnTableAsLastTimeFrame(infos, offer.placeNearby);

			core.detonation.startDetonation(false, false, false, null, null, false, false, 2);
		}
	}

	public void onAnimationCalculationEnded()
	{
		// Disarms the booster at the end of every animation calculation, whether it was applied or
		// not.
		markActiveBoosterAsUsed();
	}
}
