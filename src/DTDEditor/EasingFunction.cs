using System;
using System.Collections.Generic;


public delegate bool BooleanResultDelegate();
public delegate bool BoosterCallback( Point point, Sources.Economics.Boosters.Booster booster_id );
public delegate void CallbackPercents( int percents );
public delegate void CallbackSocialAuthData( SocialAuthData data );
public delegate void CallbackSolver( SolverLevelResult result );
public delegate void CallbackSolverList( List<SolverLevelResult> result );
public delegate void CallbackSuccess( bool success );
public delegate void CallbackVoid();
public delegate void DetonationCallback( Point point, FigureDetonation info, int delay );
public delegate bool DetonationFinishedCallback( bool has_something_detonated );
public delegate void DetonationStartCallback( bool user_initated );
public delegate bool DetonationStepCallback( int iteration );
public delegate DragonBonesClipWrap FruitAnimation( Fruit fruit );
public delegate FruitDetonationResult FruitDetonationCalculator( int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor );
public delegate UnityEngine.AudioClip FruitSound( Fruit fruit );
public delegate TableSprite FruitSpriteCreator( Fruit fruit, Point p, DrawZone zone );
public delegate ScoreColor GetFruitColor( Fruit fruit );
public delegate LayerDetonationResult LayerDetonationCalculator( int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor );
public delegate LayerTexture LayerTextureCreator( Point point, int layer_id, int layers, bool preferStatic );
public delegate void LevelReader( LevelInfo result, JSONObject level_info );
public delegate void MiniRoute( GameScene scene, MiniRouteParams args, CallbackVoid callback );
public delegate float MoveScoreCalculator( SolverMoveStatistics stats );
public delegate LayerTexture MultiLayerTextureCreator( Point point, int layer_id, MultiLayer layer );
public delegate void PlaceSpecialFruitsInFigure( FigureDetonation info );
public delegate Fruit RandomFruitCreator( Point p );
public delegate void Route( GameScene scene, CallbackVoid callback );
public delegate void StateListener( StateChange change );
public delegate bool SwipeComboProcessor( SwipeInfo swipe, bool detonate );
public delegate void TaskDelegate( CallbackPercents percents, CallbackVoid callback );
public delegate void TaskSimpleDelegate( CallbackVoid callback );
public delegate void TimedCallback( int delay );
public enum ChestCoins_Icon
{
	Default,
	Chest,
	Shipment,
	BicycleCup,
	SellTractor,
	NeighbourPresent,
	NeighbourReward,
}
public enum ChestCoins_Text
{
	Default,
	Chest,
	Shipment,
	BicycleCup,
	SellTractor,
	NeighbourPresent,
	NeighbourReward,
}
public enum DrawZone
{
	Default,
	FruitZone,
	ScoreZone,
	UnderZone,
}
public enum EasingFunction
{
	EaseOut,
	EaseOutBack,
	EaseIn,
	EaseInBack,
	EaseInOut,
}
public enum EasingFunctionGenerated
{
	EaseElasticOut,
	EaseElasticIn,
	EaseIn2,
	EaseOut2,
}
public enum FirstSessionFinishReason
{
	Completed,
	Skipped,
}
public enum GameStore
{
	Unknown,
	AppStore,
	GooglePlay,
	Amazon,
}
public enum IronSourceBannerPosition
{
	TOP = 1,
	BOTTOM = 2
}
public enum IronSourceBannerSize
{
	BANNER = 1,
	LARGE_BANNER = 2,
	RECTANGLE_BANNER = 3,
	[Obsolete]
	TABLET_BANNER = 4,
	SMART_BANNER = 5,
}
public enum LevelEndType
{
	WinLevel,
	Quit,
	LoseLevel,
}
public enum PanelButton
{
	Promo = 1,
	Settings = 2,
}
public enum PanelStatus
{
	Closed = 0,
	OpenPromo = 2,
	OpenSettings = 3,
}
public enum Replacement
{
	Gum,
	Chocolate,
	Beton,
	Spiral,
	StripedFruit,
	Grate,
	SuperFruit,
	Bomb,
}
/// <summary>
/// The mode in which the right panelis set to show. Can be promo or settings panel.
/// Written as an extra enum because it will be used with scripting
/// </summary>
[Sources.DeveloperTools.StateLayout.StateLayoutEnum]
public enum RightPanelMode
{
	ModePromo = 1,
	ModeSettings = 2,
	ModeClose = 3,
}
public enum SwipeType
{
	Forward = 1,
	Backward = 2,
}
public enum TableDirection
{
	TopToBottom,
	BottomToTop,
	LeftToRight,
	RightToLeft,
}
public enum TutorialHintPosition
{
	Top,
	Center,
	Bottom,
	UpperEdge,
	Default = 1000 ///always keep dafault at the bottom
}
public enum TutorialState
{
	Passed,
	Skipped,
}
public enum TutorialTextBlockDesign
{
	WithContinueButton,
	NoContinueButton,
	WithContinueButtonRight,
	NoContinueButtonRight,
}

namespace DTDEditor
{
	[Serializable]
	public enum DTDEditorWindow
	{
		Choise,
		Analytics,
		Notifications,
	}
	[Serializable]
	public enum DTDPlatform
	{
		Android,
		iOS,
		MacOS,
		Windows,
		WebGL,
		WinStore
	}
}
namespace DragonBones
{
	public enum ActionType
	{
		Play = 0,
		Frame = 10,
		Sound = 11,
	}
	public enum AnimationFadeOutMode
	{
		None = 0,
		SameLayer = 1,
		SameGroup = 2,
		SameLayerAndGroup = 3,
		All = 4,
		Single = 5
	}
	public enum ArmatureType
	{
		None = -1,
		Armature = 0,
		MovieClip = 1,
		Stage = 2,
	}
	public enum BoundingBoxType
	{
		None = -1,
		Rectangle = 0,
		Ellipse = 1,
		Polygon = 2,
	}
	public enum DisplayType
	{
		None = -1,
		Image = 0,
		Armature = 1,
		Mesh = 2,
		BoundingBox = 3,
	}

	public enum OffsetMode
	{
		None,
		Additive,
		Override
	}
	[Flags]
	internal enum OutCode
	{
		InSide = 0,
		Left = 1,
		Right = 2,
		Top = 4,
		Bottom = 8
	};
}



namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}

public interface ILevelInfoExtra
{
	LevelInfo levelInfo { get; }
	
	bool canBeHard();
	
	string getLevelPopUpTitle();
	
	bool isMainLevel();
	
	int getDisplayedLevelId();
	
	UnityEngine.Sprite getLevelBackground();
	
	UnityEngine.Sprite getCollectionIcon();
	
	ResourceHolder getResourcesHolder();
	
	void openNextSceneOnWin(LevelScene scene, int score);
	
	void openNextSceneOnQuit(LevelScene scene);
	
	void openNextSceneOnLose(LevelScene scene);
	
	IWinLevelAnimations getWinLevelAnimation();
	
	ILoseLevelPopUpDecorator getLoseLevelPopUpDecorator();
	
	ILevelPopUpDecorator getLevelPopUpDecorator();
}

public interface ILevelPopUpDecorator
{
	void initPopUp(Sources.PopUps.LevelPopUp.LevelPopUp popUp);
}

public interface ILoseLevelPopUpDecorator
{
	void initLoseLevelPopUp(Sources.PopUps.LoseLevelPopUp.LoseLevelPopUp popUp);
	
	bool onCloseClick(Sources.PopUps.LoseLevelPopUp.LoseLevelPopUp popUp);
}

public interface INativeProduct
{
	/// <summary>
	/// Represents a unique transaction identifier.
	/// </summary>
	/// <value>The transaction I.</value> 
	string transactionID { get; }
	
	/// <summary>
	/// Retrieve the underlying 'native' store specific representation of
	/// the Product.
	/// 
	/// The underlying product allows access to the store specific product
	/// instance. This enable access to platform specific extensions and capabilities.
	/// 
	/// There is no common definition or accessor for the underlying product. Each store
	/// fundamentally expose's different properties, however this may also return an
	/// intermediary object which exposes access to a subset of selected fundamental propreties
	/// which are shared across existing platforms.
	/// 
	/// Casting the returned type or object will result in a compilation error given an incorrect
	/// type or inability to resolve the symbols, ie; if your application does not target UWP.
	/// </summary>
	/// <value><c>UnityEngine.Purchsing.ProductDefinition</c> or a store specific product type (ie, Product, AppStore.Product).</value>
	object getUnderlyingProduct();
}

public interface IWinLevelAnimations
{
	void startLevelWinAnimation(LevelScene scene);
}
public interface LoadingTask
{
	void prepare();
	
	void start(CallbackPercents newPercents, CallbackVoid newCallback);
}
namespace DragonBones
{
	public interface IAnimatable
	{
	    void AdvanceTime(float passedTime);
	
	    WorldClock clock
	    {
	        get;
	        set;
	    }
	}
	public delegate void ListenerDelegate<T>(string type, T eventObject);
}
