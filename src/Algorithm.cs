/*
 * Gathers the algorithm extensions that FeatureManager supplies for a level and flattens their
 * hooks into one list per hook kind, which other parts of the game read. The constructor registers
 * each extension in turn. An extension gets a back-reference, is initialised, and then each of its
 * getters is polled, with null results skipped. Extensions with a nonzero id are also indexed for
 * lookup by id. Input, animation-start and calculation-end events are then passed to the
 * registered extensions or hooks in registration order.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class Algorithm
{
	private List<AlgorithmExtension> extensions = new List<AlgorithmExtension>();
	private Dictionary<int, AlgorithmExtension> extensionsMap = new Dictionary<int, AlgorithmExtension>();

	/// <summary>
	/// Fruit ids start at 10000 and rise by one for each read of NextID.
	/// </summary>
	private int _NextID = 10000;

	/// <summary>
	/// Every read returns the current value and then increments it, so two reads give 10000 and
	/// then 10001. Any read, even one from a log line, uses up an id.
	/// </summary>
	public int NextID {
		get { return this._NextID++; }
	}

	public LevelInfo level_info;
	public Table table;

	public AnimationInterface animation;

	public readonly List<SwipeComboProcessor> swipeComboProcessors = new List<SwipeComboProcessor>();
	public readonly List<LayerDetonationCalculator> calculatorBottomLayers = new List<LayerDetonationCalculator>();
	public readonly List<LayerDetonationCalculator> calculatorTopLayers = new List<LayerDetonationCalculator>();
	public readonly List<FruitDetonationCalculator> calculatorFruit = new List<FruitDetonationCalculator>();
	public readonly List<FruitDetonationCalculator> calculatorConditionalFruit = new List<FruitDetonationCalculator>();
	public readonly List<DetonationStartCallback> callbacksDetonationStart = new List<DetonationStartCallback>();
	public readonly List<DetonationFinishedCallback> callbacksDetonationFinish = new List<DetonationFinishedCallback>();
	public readonly List<DetonationStepCallback> callbacksDetonationStep = new List<DetonationStepCallback>();
	public readonly List<CallbackVoid> hooksPredefinedFruitsAdded = new List<CallbackVoid>();
	public readonly List<PlaceSpecialFruitsInFigure> specialFruitsCreators = new List<PlaceSpecialFruitsInFigure>();
	public readonly List<AnimationExtension> animationExtensions = new List<AnimationExtension>();
	public readonly List<TimedCallback> hooksBeforeAnimationStart = new List<TimedCallback>();
	public readonly List<BoosterCallback> getBoosterCallback = new List<BoosterCallback>();
	public readonly TaskPlanner taskPlanner = new TaskPlanner();
	public readonly Dictionary<Point, RandomFruitCreator> fallDownCustomFruitSpawns = new Dictionary<Point, RandomFruitCreator>();

	public Algorithm(Table table_, LevelInfo level_info_)
	{
		level_info = level_info_;
		table = table_;
		// The planner gets its back-reference before any extension is registered or initialised.
		taskPlanner.algorithm = this;
		List<AlgorithmExtension> exts = FeatureManager.Instance.getAlgorithmExtensions(level_info);
		foreach (AlgorithmExtension ext in exts) {
			registerAlgorithmExtention(ext);
		}
		UnityEngine.Debug.Log("AlgorithmExtensions Registered = " + exts.Count);
	}

	public delegate List<T> DelegateList<T>();

	/// <summary>
	/// Appends the result of fn only when it is non-null, so an extension getter can return null to
	/// mean it has nothing to add.
	/// </summary>
	public static void appendList<T>(List<T> destination, Algorithm.DelegateList<T> fn)
	{
		List<T> fruits = fn();
		if (fruits != null) {
			destination.AddRange(fruits);
		}
	}

	private void registerAlgorithmExtention(AlgorithmExtension extension)
	{
		// setAlgorithm must come before init, because init overrides read algorithm.level_info,
		// algorithm.table and other extensions through it.
		extension.setAlgorithm(this);
		extension.init();

		// The getters are polled after init, so they can return objects built during init. Each
		// list keeps the order in which the extensions were registered.
		appendList(swipeComboProcessors, extension.getSwipeCombos);

		appendList(calculatorFruit, extension.getCalculatorFruit);
		appendList(calculatorConditionalFruit, extension.getCalculatorConditionFruits);
		appendList(calculatorTopLayers, extension.getTopLayersCalculator);
		appendList(calculatorBottomLayers, extension.getBottomLayersCalculator);

		appendList(animationExtensions, extension.getAnimationExtensions);
		appendList(callbacksDetonationStart, extension.getDetonationStartCallbacks);
		appendList(callbacksDetonationFinish, extension.getDetonationFinishedCallbacks);
		appendList(callbacksDetonationStep, extension.getDetonationStepCallbacks);
		appendList(specialFruitsCreators, extension.getSpecialFruitsPlacer);
		appendList(hooksBeforeAnimationStart, extension.hooksBeforeAnimationStart);
		appendList(getBoosterCallback, extension.getApplyBooster);
		appendList(hooksPredefinedFruitsAdded, extension.hooksPredefinedFruitsAdded);

		int id = extension.getId();
		// Id 0 is the base-class default and leaves the extension out of the map. A second
		// extension with the same id overwrites the first. The map entry is added after init, so
		// an extension's init can only find, through getExtension, extensions that were registered
		// before it.
		if(id != 0) {
			extensionsMap[id] = extension;
		}

		extensions.Add(extension);
	}

	/// <summary>
	/// Returns null both when the id is not registered and when the stored extension is not a T,
	/// because of the as-cast.
	/// </summary>
	public T getExtension<T>(int id) where T : class
	{
		if (extensionsMap.ContainsKey(id)) {
			return extensionsMap[id] as T;
		}
		return null;
	}

	public void setUserInput(UserInput input)
	{
		foreach (AlgorithmExtension extension in extensions) {
			extension.setUserInput(input);
		}
	}

	public void startAnimation()
	{
		// Each hook receives the end time of the last planned task before the planner starts
		// playing.
		int timeCutHint = taskPlanner.getLastTaskEndTime();
		foreach (TimedCallback callback in hooksBeforeAnimationStart) {
			callback(timeCutHint);
		}

		taskPlanner.startAnimation();
	}

	public void setAnimation(AnimationInterface newAnimation)
	{
		animation = newAnimation;
		// Hands the animation extensions gathered from all extensions at construction to the new
		// animation.
		newAnimation.registerExtensions(animationExtensions);
	}

	public void onAnimationCalculationEnded()
	{
		foreach (AlgorithmExtension extension in extensions) {
			extension.onAnimationCalculationEnded();
		}
	}

	public void destroy()
	{
		// Only these three references are cleared. The registered extensions and the hook lists
		// are kept.
		level_info = null;
		table = null;
		animation = null;
	}
}
