/*
 * Implements a 2x2 plate layer. After a user-initiated detonation pass in which something
 * detonated, it shifts the fruits on every plate one step around its four cells and turns the
 * plate graphic by 90 degrees. Plate_AlgorithmExtension sets a flag in its detonation-start
 * callback; its finish callback then rewrites fruits on the table and queues StateChange entries.
 * Plate_BasicAnimation listens on the plate tag and plays a move tween for each fruit and a
 * rotation for each plate. PlateFeature creates the tag and both states in init.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the plan for one plate's turn: the anchor point plus one move for each plate cell whose
/// cell and successor both exist.
/// </summary>
public class RotatePlate_Task {
    public Point platePoint;

    public class FruitMove {
        public int fruitId;
        public Point from;
        public Point to;
        public Fruit fruit;
    }

    public List<FruitMove> fruitsMovements = new List<FruitMove>();
}

public class Plate_AlgorithmExtension : Layers_AlgorithmExtension {

    /// <summary>
    /// This duration is used for every state queued here; the animation plays each state over 90%
    /// of it.
    /// </summary>
    private const int OneCellRotateTime = 300;

    protected readonly int layerId;

    /// <summary>
    /// These offsets from the anchor are in cycle order, and each fruit moves to the next entry.
    /// For example, anchor (2,4) sends (2,4) to (2,3) to (3,3) to (3,4) and back to (2,4).
    /// </summary>
    private readonly static Point[] PlatePoints = new Point[] {
        new Point(0, 0),
        new Point(0, -1),
        new Point(1, -1),
        new Point(1, 0),
    };

    /// <summary>
    /// This set of plate anchors is built on first use and then reused for every later rotation.
    /// </summary>
    private Dictionary<Point, int> plates_position = null;
    /// <summary>
    /// The flag is set only by a user-initiated start and cleared by every finish.
    /// </summary>
    bool is_going_to_fly;

    public Plate_AlgorithmExtension(StandartLayers.Config config) : base(config) {
        layerId = this.config.layerInfo.layerId;
    }

    private Dictionary<Point, int> getPlatesPosition() {
        if (plates_position != null) {
            return plates_position;
        }

        plates_position = new Dictionary<Point, int>();
        algorithm.table.forEach(
            (Cell cell, Point point) => {
                var layer = cell.getMultiLayer(layerId);
                // A multi-layer covers several cells, so counting only the cell equal to points[0]
                // gives exactly one entry per plate.
                if (layer != null && point.Equals(layer.points[0])) {
                    plates_position[point] = 1;
                }
            }
        );

        return plates_position;
    }


    virtual protected void hook_detonateEverything_start(bool user_iniated) {
        if (user_iniated) {
            is_going_to_fly = true;
        }
    }

    virtual protected bool hook_detonateEverything_finish(bool has_something_detonated) {
        // Rotation needs both a user-started pass and at least one detonation in it.
        if (is_going_to_fly && has_something_detonated) {
            is_going_to_fly = false;

            var platesPoints = getPlatesPosition();

            var states = new List<StateChange>();
            foreach (Point cell in platesPoints.Keys) {
                var rotation = new RotatePlate_Task();
                rotation.platePoint = cell;

                for (int plate_point_index = 0; plate_point_index < 4; plate_point_index++) {
                    var diff = PlatePoints[plate_point_index];
                    var plate_point = new Point(cell.x + diff.x, cell.y + diff.y);

                    int next_index = (plate_point_index + 1) % 4;
                    var diff_next = PlatePoints[next_index];
                    var next_plate_point = new Point(cell.x + diff_next.x, cell.y + diff_next.y);

                    var fruitCell = algorithm.table.getCell(plate_point);
                    var fruitCellNext = algorithm.table.getCell(next_plate_point);
                    // Pairs with a missing cell are skipped, so at the edge of the table only
                    // complete pairs move.
                    if (fruitCell != null && fruitCellNext != null) {
                        var move = new RotatePlate_Task.FruitMove();

                        // A null fruit leaves fruitId at its default of 0; it is still written to
                        // the destination, which empties that cell, but no move state is queued
                        // for it.
                        move.fruit = fruitCell.fruit;
                        if (move.fruit != null) {
                            move.fruitId = move.fruit.ID;
                        }

                        move.from = plate_point;
                        move.to = next_plate_point;

                        rotation.fruitsMovements.Add(move);
                    }
                }

                // All moves are collected before any table write, so each move carries the fruit
                // from before the rotation. Writing during the first loop would drag a single
                // fruit around the whole plate.
                foreach (var move in rotation.fruitsMovements) {
                    var fruitCell = algorithm.table.getCell(move.to);
                    fruitCell.fruit = move.fruit;

                    if (move.fruit != null) {
                        states.Add(StateChange.create(PlateFeature.StateMoveFruit, move.from, OneCellRotateTime, 0, move.fruitId, new PointPtr(move.to), true));
                    }
                }

                // Each plate gets one rotate state at its anchor, added after that plate's fruit
                // moves.
                states.Add(StateChange.create(PlateFeature.StateRotatePlate, cell, OneCellRotateTime, 0, 0, null, true));
            }

            // All collected states go in as the last timeframe, starting at the planner's minimum
            // start delay for them.
            int minDelay = algorithm.taskPlanner.getMinStartDelay(states, 0);
            algorithm.taskPlanner.addTasksWithDelayAsLastTimeframe(minDelay, states);
            return true;

        } else {
            // The flag is also cleared here, so a user pass with no detonation does not arm the
            // next, non-user pass.
            is_going_to_fly = false;
            return false;
        }

    }
    public override List<DetonationStartCallback> getDetonationStartCallbacks() {
        // A null list from the base is replaced with an empty one before this callback is added.
        var origin = base.getDetonationStartCallbacks() ?? new List<DetonationStartCallback>();

        origin.Add(new DetonationStartCallback(hook_detonateEverything_start));

        return origin;
    }

    public override List<DetonationFinishedCallback> getDetonationFinishedCallbacks() {
        var origin = base.getDetonationFinishedCallbacks() ?? new List<DetonationFinishedCallback>();

        origin.Add(new DetonationFinishedCallback(hook_detonateEverything_finish));

        return origin;
    }

    public override List<AnimationExtension> getAnimationExtensions() {
        // Unlike the two callback getters above, this one has no null fallback; it adds straight
        // to the base list.
        var origin = base.getAnimationExtensions();

        origin.Add(new Plate_BasicAnimation(config));

        return origin;
    }
}

public class Plate_BasicAnimation : BasicAnimationExtension {
    public StandartLayers.Config config;

    public Plate_BasicAnimation(StandartLayers.Config config) {
        this.config = config;
    }

    private void moveFruit(StateChange change) {
        // The tween is 10% shorter than the state's duration.
        var duration = change.durationTime * 0.9f;
        // argument carries the destination as a PointPtr, which is converted to a Point here.
        Point point = change.argument as PointPtr;
        var textureSprite = parent.getTableSprite(change.textureId);
        if (textureSprite != null) {
            var tween = UTweenAction.MoveTo(duration, parent.pointToPoint(point));
            // Position tweens already running on the sprite are stopped first, so two moves never
            // pull it in different directions.
            this.tween.stopAllActionsByField(textureSprite.node, UTweenAction.Field.Position);
            this.tween.runAction(textureSprite.node, tween);
        }
    }

    private void rotatePlate(StateChange change) {
        var cell = parent.getFruitCell(change.point);
        var layerId = config.layerInfo.layerId;
        var duration = change.durationTime * 0.9f;

        // Cells without this layer's texture, or whose texture is null, are skipped without error.
        if (cell.layerTextures.ContainsKey(layerId)) {
            var layerTexture = cell.layerTextures[layerId];
            if (layerTexture.texture != null) {
                // The graphic turns by 90 degrees relative to its current angle, matching the
                // one-step shift of the fruits.
                var tween = UTweenAction.RotateBy(duration, 90f);
                this.tween.stopAllActionsByField(layerTexture.texture.node, UTweenAction.Field.Rotation);
                this.tween.runAction(layerTexture.texture.node, tween);
            }
        }
    }

    private void onAction(StateChange change) {
        int state = change.newState;

        if (state == PlateFeature.StateMoveFruit) {
            moveFruit(change);
        } else if (state == PlateFeature.StateRotatePlate) {
            rotatePlate(change);
        }

    }

    public override void registerStateListeners(StateRouter router) {
        // Only states under the plate tag in config.StateZone reach onAction.
        router.registerNewStateListener(config.StateZone, PlateFeature.StateTagPlate, onAction);
    }

}

public class PlateFeature : StandartLayers {
    public const string FeatureName = "Plate";
    public const string LevelInfoField = "plate";

    public static int StateRotatePlate;
    public static int StateMoveFruit;
    public static int StateTagPlate;
    public static int AlgorithmExtensionId;

    public PlateFeature() : base(getConfig()) { }

    public override void init() {
        base.init();
        AlgorithmExtensionId = config.extensionId;
        // The tag is created before the two states filed under it. The extension and the animation
        // both read these static ids, so init has to run before any plate state is queued or
        // handled.
        StateTagPlate = config.stateId.createTag();
        StateMoveFruit = config.stateId.createState(StateTagPlate);
        StateRotatePlate = config.stateId.createState(StateTagPlate);
    }

    static private AlgorithmExtension CustomCreate(StandartLayers.Config config) {
        return new Plate_AlgorithmExtension(config);
    }

    static private StandartLayers.Config getConfig() {
        var c = new StandartLayers.Config() {
            aimInfo = null,
            featureName = FeatureName,
            levelInfoField = LevelInfoField,
            drawOrder = 200,
            noDetonation = true
        };

        var layer = new LayerInfo() {
            allowFruitBelow = true,
            blockDetonation = false,
            blockMovement = false,
            isTopLayer = false,
            isBottomLayer = true,
            allowNeigboorDetonation = false,
            solverScoreCreate = 0f,
            solverScoreRemove =  0f,
            isMultiLayer = true,
        };

        c.removeTemplate = new Layers_DetonationInfo() {
            showDetonationEffect = true,
            showNewImmediate = false
        };

        c.removeDuration = 300;

        c.layerInfo = layer;
        c.layerScale = 2f;
        c.algorithmCreator = CustomCreate;
        
        return c;
    }

}
