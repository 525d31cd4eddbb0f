using DragonBones.Unity;
using Sources.common.gameLevel.Animation;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasicAnimation : AnimationInterface
{
	// Animation root object
	[Header("Config")]
	public UTweenManager tween;

	// Bg layer (bottom)
	public UIWidget underZone;

	// Fruits layer
	public UIWidget fruitZone;

	// Score layer (Top)
	public UIWidget scoreZone;

	// Table container, for cells borders
	public UIWidget tableWrap;

	public TableRenderer tableRenderer;
	public UIWidget tableRendererWidget;

	// For optimisation purpose, to create sprites faster,
	// prefab stores OptimisedRenderer objects.
	// It renders texture by param texture_size and changes url by setting parameter spriteName
	public GameObject prefabTableSprite;

	public GameStatus game_status;

	// Queue of all sequential animation tasks
	private TasksQueue task_queue;

	[NonSerialized]
	public Table table_info;

	[NonSerialized]
	public LevelInfo level_info;

	// handle table rotation for left top left right top right
	private Table.Vector2Modifier direction_modifier;
	public Table.Vector2Modifier direction_rotateAnchorPoint;

	// Layer that contains fruits
	// Fruits are drown on this panel and depends on panels fade alpha
	// (Each fruit is a children of this panel)
	public UIPanel fruitPanel;

	// Bg behind the table
	// I need it for feature fade-in-fade-out animation
	public UIPanel scorePanel;

	// ML counter
	public UIWidget movesLabel;

	// Beams nodes, cause ML coming from beams (for party horn for example)
	public UIWidget beamsPos;

	// Score node, where text show
	public UIWidget scorePos;

	public AimPanelProtocol aimPanel;

	private bool animation_running;

	// Unity object size (real canvas size)
	private Size content_size;

	// Calculate cell size
	[NonSerialized]
	public int cell_size;

	// Real texture width
	// fruit_width is smaller (need space for magnet)
	[NonSerialized]
	public int real_width;

	// Fruit texture width
	[NonSerialized]
	public int fruit_width;

	// Click point node, (show user click point and point->point arrow)
	private TableSprite click_point, hint_arrow;

	// Game level physic engine
	public Algorithm algorithm;

	// Cell color, if there is no color defined
	[Header("Default assets")]
	public ScoreColor ColorDefault;

	public Sprite ClickPoint;
	public Sprite TutorialSwipe;

	[Header("Sounds")]
	public AudioClip soundSwipeHint;

	public AudioClip soundTableHide;
	public AudioClip soundBoosterBomb;
	public AudioClip soundBoosterStripe;

	// Hint tag
	// We have only one hint animation.
	// When user swaps and table have normal states (not exploding)
	// start timer
	// In case of user interaction - stop timer and cancel hint
	private int hint_tag;

	// Hint animation config
	private GameMove hint_info;

	// Animation that shows table type after 4 sec of inactivity (each 11sec)
	private int direction_tag;

	// Debug info for user promotion
	[NonSerialized]
	public int debug_info_levelId;

	private static int NextHintTag = 1;
	private static int NextDirectionTag = 1;

	// Cache created fruit cells
	private readonly Dictionary<Point, FruitCell> fruit_cells = new Dictionary<Point, FruitCell>();

	// setup scale, game table and fruits can have different textures scale
	[NonSerialized]
	public float textures_scale = 1f;

	[NonSerialized]
	public float fruits_scale = 1f;

	private readonly List<int> releasedTableSprites = new List<int>();
	private readonly Dictionary<int, TableSprite> tableSpritesStorage = new Dictionary<int, TableSprite>();
	private readonly Dictionary<int, int> tableSpritesBlackList = new Dictionary<int, int>();

	public StateRouter stateRouter = new StateRouter();

	public List<FruitSound> soundsDetonation = new List<FruitSound>();
	public List<FruitSound> soundsCreation = new List<FruitSound>();
	public List<FruitAnimation> animationsDetonation = new List<FruitAnimation>();

	// Level animation extensions
	// each level has it's own features, this is a features manager
	private readonly List<BasicAnimationExtension> extensions = new List<BasicAnimationExtension>();

	private readonly List<FruitSpriteCreator> fruitSpriteCreators = new List<FruitSpriteCreator>();
	private readonly List<LayerTextureCreator> layerTextureCreators = new List<LayerTextureCreator>();
	private readonly List<MultiLayerTextureCreator> multiLayerTextureCreators = new List<MultiLayerTextureCreator>();
	private readonly List<GetFruitColor> fruitColors = new List<GetFruitColor>();

	private readonly Dictionary<string, GameObject> activeExtensions = new Dictionary<string, GameObject>();

	public T getExtensionPrefab<T>(string extensionName) where T : class
	{
		if (!activeExtensions.ContainsKey(extensionName))
		{
			var extensionPrefab = GlobalIconStorage.Instance.extensions.getExtensionPrefabObject(extensionName);
			GameObject extension = null;
			if (extensionPrefab != null)
			{
				extension = NGUITools.AddChild(gameObject, extensionPrefab);
			}
			activeExtensions[extensionName] = extension;
		}

		var extensionObject = activeExtensions[extensionName];
		if (extensionObject != null)
		{
			return extensionObject.GetComponent<T>();
		}
		return default;
	}


	// Get sprite object on table by ID
	// It stored in this.table_sprites
	// (When texture is created in storage, then it is a) released
	// with id reference)
	public TableSprite getTableSprite(int id)
	{
		if (!tableSpritesStorage.ContainsKey(id))
		{
			Debug.LogWarning("No table sprite with ID=" + id + " DELAY: " + task_queue.lastStateDelay);
			return null;
		}
		return tableSpritesStorage[id];
	}

	public TableSprite getTableSpriteByPoint(Point p)
	{
		Cell cell = algorithm.table.getCell(p);
		if (cell?.fruit != null)
		{
			return getTableSprite(cell.fruit.ID);
		}
		return null;
	}

	public void setTableSprite(int id, TableSprite texture)
	{
		if (tableSpritesBlackList.ContainsKey(id))
		{
			Debug.LogError("Setting sprite in BlackList ID=" + id);
		}

		if (tableSpritesStorage.ContainsKey(id))
		{
			Debug.LogWarning("Table sprtie exists with ID=" + id);
		}

		// it is error, if we have row naming
		if (texture == null)
		{
			Debug.LogError("Adding null texture ID=" + id);
			return;
		}

		tableSpritesStorage[id] = texture;
	}

	public void releaseTableSprite(int id)
	{
		releasedTableSprites.Add(id);

		if (!tableSpritesStorage.ContainsKey(id))
		{
			Debug.LogWarning("Releasing missing sprite ID=" + id);
			tableSpritesBlackList[id] = 1;
		}
	}

	private void removeReleasedTableSprites()
	{
		foreach (int id in releasedTableSprites)
		{
			if (tableSpritesStorage.ContainsKey(id))
			{
				tableSpritesStorage.Remove(id);
			}
		}

		releasedTableSprites.Clear();
		Debug.Log("TableSpritesCache=" + tableSpritesStorage.Count);
	}

	/// <summary>
	/// Calls when task queue is empty
	/// All animation tasks are done
	/// </summary>
	/// <param name="callback"></param>
	public override void setAnimationEndCallback(CallbackVoid callback)
	{
		task_queue.animation_end_callback = () =>
		{
			animation_running = false;
			clearTemporary();

			callback();
		};
	}

	private void clearTemporary()
	{
		// Remove sprites that we don't need anymore
		removeReleasedTableSprites();
	}


	// Passing object that contains information about
	// game status (Fruit count, fruits count need to collection,
	// enabled fruits, etc..)
	public override void setGameStatus(GameStatus status)
	{
		game_status = status;
	}

	// Passing content size (unity canvas)
	public override void setContentSize(Size size)
	{
		content_size = size;
	}

	public override void init()
	{
		int width = table_info.width;
		int height = table_info.height;
		Size content = table_info.direction_widthHeight(width, height);

		// Calculate cell size and real width
		cell_size = Math.Min((int) (content_size.width / MAX_CELLS), (int) (content_size.height / MAX_CELLS));
		real_width = cell_size;

		textures_scale = 1f;

		// Fruit width less then cell width by fruits_scale, because of free space for magnet
		fruits_scale = textures_scale * 0.95f;
		fruit_width = (int) (real_width * fruits_scale);

		// Content size based on cell size
		content_size = new Size(cell_size * content.width, cell_size * content.height);

		// Create background cells
		tableRenderer.createNormalTable(table_info, cell_size, true);

		// create panels
		fruitZone.width = content_size.width;
		fruitZone.height = content_size.height;
		Vector3 fruitZonePos = fruitZone.transform.localPosition;
		fruitZonePos.x = -content_size.width * 0.5f;
		fruitZonePos.y = -content_size.height * 0.5f;
		fruitZone.transform.localPosition = fruitZonePos;

		scoreZone.width = fruitZone.width;
		scoreZone.height = fruitZone.height;
		scoreZone.transform.localPosition = fruitZonePos;

		underZone.width = fruitZone.width;
		underZone.height = fruitZone.height;
		underZone.transform.localPosition = fruitZonePos;

		// Animator zone
		tableRendererWidget.width = content_size.width;
		tableRendererWidget.height = content_size.height;
		tableRendererWidget.transform.localPosition = fruitZonePos;

		fruitPanel.SetRect(0f, 0f, content_size.width, content_size.height);

		// cache cells for optimization
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				Point p = new Point(i, j);
				Cell cell = table_info.getCell2(i, j);
				
				fruit_cells[p] = createFruitCellByDefinition(cell, p);
			}
		}

		// precreate click point
		FeatureSprite featureSprite = new FeatureSprite(ClickPoint);
		click_point = createSpriteOptimised(featureSprite, DrawZone.FruitZone, ZOrder.TopLayer);
		placeTextureOnTable(click_point, new Vector2(0f, 0f));
		click_point.gameObject.SetActive(false);
	}

	public class ZOrder
	{
		public const int BottomLayer = 200;
		public const int FruitLayerBelow = 250;
		public const int FruitLayer = 300;
		public const int TopLayer = 400;
		public const int FlyLayer = 500;
		public const int BelowEffectsLayer = 540;
		public const int EffectsLayer = 550;
		public const int ScoreLayer = 600;
		public const int TextLayer = 650;
	}


	private LayerTexture createLayerTexture(int layer_id, int layers, Point p)
	{
		foreach (var creator in layerTextureCreators)
		{
			var texture = creator(p, layer_id, layers, true);
			if (texture != null)
			{
				return texture;
			}
		}
		return null;
	}

	private LayerTexture createMultiLayerLayerTexture(int layer_id, MultiLayer layer, Point p)
	{
		foreach (var creator in multiLayerTextureCreators)
		{
			var texture = creator(p, layer_id, layer);
			if (texture != null)
			{
				return texture;
			}
		}
		return null;
	}

	private FruitCell createFruitCellByDefinition(Cell cell, Point p)
	{
		FruitCell fruit_cell = new FruitCell();
		if (cell.fruit != null)
		{
			createFruit(cell.fruit, p, DrawZone.Default);
		}

		// create layer texture
		foreach (var layer in cell.activeLayers)
		{
			int id = layer.Key;
			int layers = layer.Value;
			fruit_cell.layerTextures[id] = createLayerTexture(id, layers, p);
		}

		// create multi layer texture
		foreach (var layer in cell.activeMultiLayers)
		{
			int id = layer.Key;
			var layerInfo = layer.Value;
			fruit_cell.layerTextures[id] = createMultiLayerLayerTexture(id, layerInfo, p);
		}

		return fruit_cell;
	}

	public Vector2 pointToPoint(Vector2 p)
	{
		// point to real point (flip x,y)
		p = direction_modifier(p);
		return new Vector2(cell_size * (p.x + 0.5f), cell_size * (p.y + 0.5f));
	}

	public TableSprite createFruitTexture(FeatureSprite featureSprite, Point p, Fruit fruit, int zindex, DrawZone zone)
	{
		if (zone == DrawZone.Default)
		{
			zone = DrawZone.FruitZone;
		}
		TableSprite texture = createSpriteOptimised(featureSprite, zone, zindex);

		// некоторая маркировка
		texture.fruit = fruit;
		texture.node.gameObject.name += "_" + fruit.ID;

		// Save texture
		setTableSprite(fruit.ID, texture);

		placeTextureOnTableExtended(texture, fruit_width, p);
		return texture;
	}

	public TableSprite createFruit(Fruit fruit, Point p, DrawZone zone)
	{
		foreach (var creator in fruitSpriteCreators)
		{
			TableSprite textureNode = creator(fruit, p, zone);
			if (textureNode != null)
			{
				return textureNode;
			}
		}
		return null;
	}

	// Draw empty template for multi layer texture
	public LayerTexture createEmptyTemplate(GetSprite get_sprite, DrawZone zone, int order)
	{
		return new LayerTexture(null, 0)
		{
			order = order,
			zone = zone,
			spriteFunction = get_sprite,
		};
	}

	public TableSprite createSpriteByTemplate(LayerTexture tempalte, int layers)
	{
		var sprite = tempalte.spriteFunction(layers);
		var textureNode = createSpriteOptimised(sprite, tempalte.zone, tempalte.order);
		return textureNode;
	}

	public void placeTextureOnTable(TableSprite texture, Vector2 p)
	{
		placeTextureOnTableExtended(texture, real_width, p);
	}

	public void placeTextureOnTableExtended(TableSprite texture, int width, Vector2 p)
	{
		texture.width = width;
		texture.height = width;

		// Change object name (for debugging)
		string name = texture.gameObject.name;
		texture.gameObject.name = name + "_f(" + p.x + "," + p.y + ")";

		Vector2 cell_position = pointToPoint(p);
		texture.node.setPosition(cell_position);
	}

	private UIWidget getZone(DrawZone zone)
	{
		if (zone == DrawZone.FruitZone)
		{
			return fruitZone;
		}

		if (zone == DrawZone.ScoreZone)
		{
			return scoreZone;
		}

		if (zone == DrawZone.UnderZone)
		{
			return underZone;
		}

		return fruitZone;
	}

	// Creates texture that contains color (singleton)
	// object is in the pool, so we don't need to create AND delete sprite,
	// we can use cached one by modifing URL
	public TableSprite createSpriteOptimised(FeatureSprite spriteName, DrawZone zone, int zindex)
	{
		if (spriteName == null)
		{
			return null;
		}

		UIWidget panel = getZone(zone);

		var source = NGUITools.AddChild(panel.gameObject, prefabTableSprite);
		TableSprite tableSprite = source.GetComponent<TableSprite>();
		tableSprite.spriteName = spriteName;
		tableSprite.depth = zindex;

		return tableSprite;
	}

	public TableObject createTableObjectOptimised(FeatureSprite spriteName, DrawZone zone, int zindex)
	{
		if (spriteName == null)
		{
			return null;
		}

		UIWidget panel = getZone(zone);

		GameObject source = NGUITools.AddChild(panel.gameObject, prefabTableSprite);
		TableSprite tableSprite = source.GetComponent<TableSprite>();
		tableSprite.spriteName = spriteName;
		tableSprite.depth = zindex;

		UTweenable node = source.GetComponent<UTweenable>();
		TableObject textureNode = new TableObject(node, tableSprite);
		return textureNode;
	}

	public override void setTable(Table table, LevelInfo level)
	{
		// saving parameters
		table_info = table;
		level_info = level;

		// init animation tasks
		task_queue = new TasksQueue(tween);
		task_queue.onStateChangeStart = stateRouter.route;

		// pointToPoint modifier
		direction_modifier = table.direction_modifier;
		direction_rotateAnchorPoint = table.direction_rotateAnchorPoint;
	}

	public override void startAnimation()
	{
		hint_tag = 0;
		animation_running = true;

		task_queue.startTasks();
	}

	public void showHint(bool express)
	{
		if (hint_info == null)
		{
			return;
		}

		int hintTag = NextHintTag++;

		float HINT_DELAY = express ? 0.1f : 6f;
		float HINT_REPEAT = express ? 2 : 4;

		hint_tag = hintTag;

		// setup loop hint animation
		CallbackVoid show = null;
		show = () =>
		{
			if (hint_tag == hintTag && !animation_running)
			{
				_doShowHint(express);
				tween.delayTime(HINT_REPEAT, show);
			}
		};
		tween.delayTime(HINT_DELAY, show);

		if (hint_info.showArrow)
		{
			addMoveHintArrow(hint_info);
		}
	}

	/// <summary>
	/// Show direction animation
	/// It is a rotate table arrows icon
	/// </summary>
	public override void showTableDirectionAnimation()
	{
		if (table_info.direction == TableDirection.TopToBottom)
		{
			return;
		}

		// setTo squence of direction animation
		int directionTag = NextDirectionTag++;
		direction_tag = directionTag;
		// setup loop hint animation
		CallbackVoid show = null;
		show = () =>
		{
			if (direction_tag == directionTag && !animation_running)
			{
				showDirectionAnimation();
				tween.delayTime(11f, show);
			}
		};
		tween.delayTime(4, show);
	}

	public Vector2 getTableCenterPoint()
	{
		// calculating point to zero
		// point to point func shift zone without rotation, need to calc central table point 
		Size size = table_info.direction_widthHeight(table_info.width, table_info.height);
		return new Vector2((size.width - 1) * 0.5f, (size.height - 1) * 0.5f);
	}

	public override void showHint()
	{
		showHint(false);
	}

	public override void setHintInfo(GameMove info)
	{
		hint_info = info;
		hint_tag = 0;
	}

	/// <summary>
	/// Get Point on table by touched coordinates
	/// </summary>
	/// <param name="vec"></param>
	/// <returns></returns>
	public override Point getTouchPoint(Vector2 vec)
	{
		// need to fix x and y from base top left corner
		int ix = Mathf.FloorToInt(vec.x / cell_size);
		int iy = Mathf.FloorToInt(vec.y / cell_size);

		// Take back direction modifier
		Vector2 p = table_info.direction_backModifier(new Vector2(ix, iy));
		return new Point(p);
	}

	public override void setClickPoint(PointPtr point)
	{
		if (click_point != null)
		{
			if (point != null)
			{
				Point p = point;
				click_point.node.setPosition(pointToPoint(p));
				click_point.gameObject.SetActive(true);
			}
			else
			{
				click_point.gameObject.SetActive(false);
			}
		}
	}

	public void removeHintArrow()
	{
		if (hint_arrow != null)
		{
			NGUITools.Destroy(hint_arrow.gameObject);
			hint_arrow = null;
		}
	}

	public FruitCell getFruitCell(Point p)
	{
		if (!fruit_cells.ContainsKey(p))
		{
			fruit_cells[p] = new FruitCell();
		}

		return fruit_cells[p];
	}

	/// <summary>
	/// Show hint arrow
	/// </summary>
	/// <param name="move"></param>
	private void addMoveHintArrow(GameMove move)
	{
		removeHintArrow();

		Vector2 center = new Vector2((move.swipe.x + move.to.x) * 0.5f, (move.swipe.y + move.to.y) * 0.5f);

		FeatureSprite featureSprite = new FeatureSprite(TutorialSwipe);
		TableSprite texture = createSpriteOptimised(featureSprite, DrawZone.FruitZone, ZOrder.TextLayer);

		if (Mathf.Abs(move.to.y - move.swipe.y) > 0)
		{
			texture.node.setRotation(90 + table_info.direction_rotationAngle);
		}
		else
		{
			texture.node.setRotation(table_info.direction_rotationAngle);
		}

		placeTextureOnTable(texture, center);

		UI2DSprite spriteComponent = texture.getSpriteRenderer();
		spriteComponent.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		texture.width = Mathf.RoundToInt(cell_size * 0.9f);
		texture.height = Mathf.RoundToInt(cell_size * 0.9f);
		spriteComponent.fixedAspect = true;

		hint_arrow = texture;
	}


	/// <summary>
	/// Shows the hint.
	/// </summary>
	private void _doShowHint(bool express)
	{
		if (hint_info != null)
		{
			ShowHint object_animation = new ShowHint(this, hint_info, !express);

			object_animation.show();
		}
	}

	/// <summary>
	/// Converts the Vector2 in table point to real world space
	/// </summary>
	/// <returns>The point vector.</returns>
	/// <param name="point">Point vector.</param>
	public Vector2 tablePointToRealWorldSpace(Vector2 point)
	{
		Vector2 table = pointToPoint(point);
		Vector3 realw = fruitZone.transform.TransformPoint(new Vector3(table.x, table.y, 0));
		return new Vector2(realw.x, realw.y);
	}

	private void OnDisable()
	{
		stateRouter.destroy();

		table_info = null;
		game_status = null;
		level_info = null;

		task_queue = null;
	}

	public override void addStateChange(StateChange state_change)
	{
		task_queue.addStateChange(state_change);
	}

	public override void registerExtensions(List<AnimationExtension> extension)
	{
		foreach (var ext in extension)
		{
			if (ext is BasicAnimationExtension basic)
			{
				registerExtension(basic);
			}
		}
	}

	// each table can has his own extension, for example - show hand
	// In that case method share control on table to hand extension for some period
	public void registerExtension(BasicAnimationExtension extension)
	{
		extension.setAnimation(this);
		extension.init();

		// setup extension state routing
		extension.registerStateListeners(stateRouter);

		Algorithm.appendList(soundsDetonation, extension.getDetonateFruitSounds);
		Algorithm.appendList(animationsDetonation, extension.getDetonateFruitAnimations);
		Algorithm.appendList(soundsCreation, extension.getCreateFruitSounds);
		Algorithm.appendList(fruitSpriteCreators, extension.getFruitCreators);
		Algorithm.appendList(fruitColors, extension.getFruitColors);
		Algorithm.appendList(layerTextureCreators, extension.getLayerTexturesCreators);
		Algorithm.appendList(multiLayerTextureCreators, extension.getMultiLayerTexturesCreators);

		extensions.Add(extension);
	}

	public ScoreColor getFruitColor(Fruit fruit)
	{
		if (fruit == null)
		{
			return ColorDefault;
		}

		foreach (var animation in fruitColors)
		{
			var color = animation(fruit);
			if (color != null)
			{
				return color;
			}
		}

		return ColorDefault;
	}

	public AudioClip getFruitSound(List<FruitSound> list, Fruit fruit)
	{
		AudioClip clip = null;
		if (fruit != null)
		{
			foreach (FruitSound anim in list)
			{
				clip = anim(fruit);
				if (clip != null)
				{
					break;
				}
			}
		}

		return clip;
	}

	public DragonBonesClipWrap getFruitClip(List<FruitAnimation> list, Fruit fruit)
	{
		DragonBonesClipWrap clip = null;
		if (fruit != null)
		{
			foreach (FruitAnimation anim in list)
			{
				clip = anim(fruit);
				if (clip != null)
				{
					break;
				}
			}
		}

		return clip;
	}

	public void placeParticle(Vector2 cell_position, TableSprite node)
	{
		node.node.setPosition(cell_position);
	}

	public TableSprite createForTable(FeatureSprite featureSprite, int zIndex, DrawZone drawZone = DrawZone.FruitZone)
	{
		TableSprite spriteObject = createSpriteOptimised(featureSprite, drawZone, zIndex);
		spriteObject.width = Mathf.RoundToInt(cell_size);
		spriteObject.height = Mathf.RoundToInt(cell_size);

		return spriteObject;
	}

	/// <summary>
	/// Fades the in and destroy animation.
	/// </summary>
	public void fadeInAndDestroyBasicAnimation(CallbackVoid callback)
	{
		SoundManager.playEffect(soundTableHide);

		UTweenable node = gameObject.GetComponent<UTweenable>();
		tween.stopAllActions(node);
		callback();
	}

	public void showDirectionAnimation()
	{
		TableDirectionAnimation animation = new TableDirectionAnimation(this);
		if (table_info.direction != TableDirection.TopToBottom)
		{
			StartCoroutine(animation.launchAnimation());
		}
	}
	public static LoadingTask loadAnimations()
	{
		return new LoadingTaskSimple((CallbackPercents percents, CallbackVoid callback) =>
		{
			EachSecond.startCoroutine(warmUpDragonBonesAnimations(percents, callback));
		}, null);
	}

	private static IEnumerator warmUpDragonBonesAnimations(CallbackPercents percents, CallbackVoid callback)
	{
		var prefabs = GlobalIconStorage.Instance.extensions.prefabs;
		List<DragonBonesClip> clips = new List<DragonBonesClip>();
		
		foreach (var prefabInfo in prefabs)
		{
			if (prefabInfo == null || prefabInfo.prefab == null)
			{
				continue;
			}
			FeaturePrefabBase component = prefabInfo.prefab.GetComponent<FeaturePrefabBase>();
			if (component != null)
			{
				var loadedClips = component.getDragonBonesClips();
				if (loadedClips != null)
				{
					clips.AddRange(loadedClips);
				}
			}
		}

		float total = clips.Count;
		int loaded = 0;

		foreach (DragonBonesClip clip in clips)
		{
			if (!DragonBonesClip.isValid(clip))
			{
				continue;
			}
			if (LoadingTimer.isTimeForPause())
			{
				yield return LoadingTimer.getPauseBreak();
			}
			clip.warmUp();
			if (!isDragonBonesWarmedUp)
			{
				UIDragonBones.warmUpWithClip(clip);
				isDragonBonesWarmedUp = true;
			}

			loaded++;
			percents((int) (loaded * 100 / total));
		}

		callback();
	}

	private static bool isDragonBonesWarmedUp;
	private const int MAX_CELLS = 9;

	public delegate FeatureSprite GetSprite(int layers);

	private static TaskDelegate ale;
}

public class TableObject
{
	public UTweenable node;
	public TableSprite sprite;

	public TableObject(UTweenable node, TableSprite sprite)
	{
		this.node = node;
		this.sprite = sprite;
	}
}
