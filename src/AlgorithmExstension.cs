/*
 * Base for algorithm extensions. Every hook getter returns null and every callback does nothing,
 * so a subclass overrides only the hooks it needs, and Algorithm skips the null lists. Extension
 * ids come from one static counter that all extensions share.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwipeInfo
{
	public Point swipe;
	public Point to;
	public Cell swipeCell;
	public Cell toCell;
}

public class AlgorithmExtension
{
	public Algorithm algorithm;

	private static int NextExtensionId = 1;

	/// <summary>
	/// Returns 1 on the first call, 2 on the next, and so on. The counter is static, so ids do not
	/// repeat within a run and start above 0, the value that Algorithm treats as having no id.
	/// </summary>
	public static int assignExtensionID() {
		int preExtensionId = NextExtensionId;
		NextExtensionId++;
		return preExtensionId;
	}

	/// <summary>
	/// Returning 0 keeps the extension out of Algorithm's id lookup. An override returning an id
	/// from assignExtensionID makes it findable through getExtension.
	/// </summary>
	public virtual int getId() {
		return 0;
	}

	public void setAlgorithm(Algorithm newAlgorithm)
	{
		algorithm = newAlgorithm;
	}

	public virtual void onAnimationCalculationEnded()
	{}

	public virtual void init()
	{
	}

	public virtual List<SwipeComboProcessor> getSwipeCombos()
	{
		return null;
	}

	public virtual List<PlaceSpecialFruitsInFigure> getSpecialFruitsPlacer()
	{
		return null;
	}

	public virtual List<DetonationStartCallback> getDetonationStartCallbacks()
	{
		return null;
	}

	public virtual List<DetonationFinishedCallback> getDetonationFinishedCallbacks()
	{
		return null;
	}

	public virtual List<DetonationStepCallback> getDetonationStepCallbacks()
	{
		return null;
	}

	public virtual List<FruitDetonationCalculator> getCalculatorFruit()
	{
		return null;
	}

	public virtual List<FruitDetonationCalculator> getCalculatorConditionFruits()
	{
		return null;
	}

	public virtual List<LayerDetonationCalculator> getBottomLayersCalculator()
	{
		return null;
	}

	public virtual List<LayerDetonationCalculator> getTopLayersCalculator()
	{
		return null;
	}

	public virtual void destroy()
	{
	}

	public virtual List<AnimationExtension> getAnimationExtensions()
	{
		return null;
	}

	public virtual List<TimedCallback> hooksBeforeAnimationStart()
	{
		return null;
	}

	public virtual List<CallbackVoid> hooksPredefinedFruitsAdded()
	{
		return null;
	}

	public virtual void setUserInput(UserInput input)
	{}

	public virtual List<BoosterCallback> getApplyBooster()
	{
		return null;
	}

	/// <summary>
	/// By default this reports that the conditional fruit was not detonated.
	/// </summary>
	public virtual bool detonateConditionalFruit(int delay, Point point, Cell cell)
	{
		return false;
	}
}
