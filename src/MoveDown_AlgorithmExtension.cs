/*
 * Runs the move-down fruit during play. init resolves the core and combo extensions, reads the
 * level limits, and registers createFruit as a falling-fruit creator. After predefined fruits are
 * placed, onPredefinedFruitsAdded counts those already on the board and tops them up to on_start
 * in the top row. Before each move's animation, onBeforeAnimation clears the columns used on the
 * last move and decides once whether spawning is allowed. createFruit then spawns at most one
 * fruit per column. detonateMoveDown removes fruits that rest on the configured layer. In solver
 * statistics mode no fruit is spawned, and averaged position metrics are reported instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveDown_AlgorithmExtension : AlgorithmExtension
{
    /// <summary>
    /// Set by every constructor call, so it refers to the most recently created extension.
    /// </summary>
    public static MoveDown_AlgorithmExtension Instance = null;

    public ShuffleMatch3Core core;
    public DefaultSwipeCombos standartCombinations;

    public MoveDownFeature.Config config;
    private readonly int fruitType;
    /// <summary>
    /// Fruits currently on the board; it goes up on each spawn and down on each detonation.
    /// </summary>
    private int fruit_on_table;
    /// <summary>
    /// Total fruits placed this level, predefined ones included; nothing decrements it, so
    /// max_on_level caps total spawns.
    /// </summary>
    private int fruit_on_level;
    private MoveDown_LevelInfo info;
    private bool add_fruits_on_next_move;
    /// <summary>
    /// Columns that already rolled for a spawn this move; a column gets one roll per move even when
    /// the roll fails.
    /// </summary>
    private readonly List<int> added_on_x = new List<int>();
    /// <summary>
    /// Added to every delay in detonateMoveDown so that aim collection, removal and the result
    /// share one timing.
    /// </summary>
    private const int DelayBeforeCollect = 150;

    public MoveDown_AlgorithmExtension(MoveDownFeature.Config config)
    {
        this.config = config;
        fruitType = config.fruitType;
        fruit_on_table = 0;
        Instance = this;
    }

    Fruit createFruit(Point p)
    {
        // Если статистика, то новый фрукт не создаем
        if (core.solver.isSolverStatisticsMode)
        {
            return null;
        }

        // shouldAddFruits is checked again on each call, so spawning stops mid-move once a limit
        // is reached. For example, with max_on_table 3 and 2 on the board, the first success fills
        // the limit and later columns return null.
        if (add_fruits_on_next_move && shouldAddFruits() && !added_on_x.Contains(p.x))
        {
            added_on_x.Add(p.x);
            float r = Random.value;
            if (r <= config.newProbability)
            {
                fruit_on_table++;
                fruit_on_level++;
                return new Fruit(algorithm.NextID, 0, fruitType, 0);
            }
        }
        return null;
    }

    FruitDetonationResult detonateMoveDown(int delay, FigureDetonation detonationInfo, Point point, Cell cell, bool is_neighboor)
    {
        // На первой итерации детонации это фрукт, которого мы выращиваем
        if (core.detonation.currentIteration == 1)
        {
            return null;
        }

        // Only this fruit type on a cell whose detonateOnLayerId layer count is positive is
        // handled here; every other case returns null.
        if (cell.fruit.type == fruitType && cell.getLayer(config.detonateOnLayerId) > 0)
        {
            // A detonation that arrives without figure info gets one built from this single point.
            if (detonationInfo == null)
            {
                detonationInfo = FigureDetonation.createFromPoint(point);
            }
            var fruit = cell.fruit;
            core.aims.onAimIsCollected(
                delay + DelayBeforeCollect, // чтобы аим не завершился раньше чем будет реально взорвано животное получается нужно указывать реальное время детоации
                detonationInfo,
                point,
                config.aim.taskType
            );
            standartCombinations.removePointFruit(delay + DelayBeforeCollect, detonationInfo, point);
            // Only the table count drops here, so spawning can resume under max_on_table but not
            // past max_on_level.
            fruit_on_table--;

            FruitDetonationResult result = standartCombinations.createFruitNormalResult(fruit, delay + DelayBeforeCollect);
            result.info = detonationInfo;

            return result;
        }

        return null;
    }

    public void setOriginalFruitOnTable(int value)
    {
		fruit_on_table = value;
    }

    public int getOriginalFruitOnTable()
    {
        return fruit_on_table;
    }

    int getAnimalsOnTableQuantity()
    {
        int quantity = 0;
        var tbl = algorithm.table;
        tbl.forEach((Cell cell, Point point) =>
        {
            if (cell != null && cell.fruit != null && cell.fruit.type == fruitType)
            {
                quantity++;
            }
        });
        return quantity;
    }

    private void onPredefinedFruitsAdded()
    {
        // Recounts from the board, so predefined fruits count toward both limits.
        fruit_on_table = getAnimalsOnTableQuantity();
        fruit_on_level = fruit_on_table;

        addStartingAnimals();
    }

    private void addStartingAnimals()
    {
        var table = algorithm.table;
        // For example, on_start 3 with 1 predefined fruit gives to_add 2.
        int to_add = info.on_start - fruit_on_table;
        if (to_add > 0)
        {
            // соберем список всех пустых клеток в верхней строке
            List<Point> emptyCells = new List<Point>();
            int topY = table.height - 1;
            for (int i = 0; i < table.width; i++)
            {
                Point p = new Point(i, topY);
                var c = table.getCell(p);

                // && binds tighter than ||, so a cell qualifies either if it holds a Nothing fruit
                // or if it has no fruit, does not block movement and is showable.
                if (
                    Cell.hasFruit(c) && c.fruit.type == StandartFruitType.Nothing // пустой фрукт
                    || c.fruit == null && !c.blockMovement && c.showable
                    )
                {
                    emptyCells.Add(p);
                }
            }

            // рандомно распределим поровну животных по пустым ячейкам
            URandom.shuffleArray(emptyCells);
            // For example, to_add 2 with 5 qualifying cells puts fruits in 2 randomly chosen
            // top-row columns.
            int maxPut = System.Math.Min(to_add, emptyCells.Count); // не все may be пустых, просто подстраховка
            for (int i = 0; i < maxPut; ++i)
            {
                var p = emptyCells[i];
                var c = table.getCell(p);
                c.fruit = new Fruit(algorithm.NextID, 0, fruitType, 0);
                fruit_on_table++;
                fruit_on_level++;
            }
        }
    }

    public override List<FruitDetonationCalculator> getCalculatorConditionFruits()
    {
        var calculators = new List<FruitDetonationCalculator>();

        calculators.Add(detonateMoveDown);

        return calculators;
    }

    public override List<AnimationExtension> getAnimationExtensions()
    {
        CustomFruit_Config conf = new CustomFruit_Config();
        conf.featureName = config.featureName;
        conf.fruitType = config.fruitType;

        var result = new List<AnimationExtension>();
        result.Add(new CustomFruit_BasicAnimation(conf));

        return result;
    }

    public override void init()
    {
        core = algorithm.getExtension<ShuffleMatch3Core>(ShuffleMatch3Core.ID);
        standartCombinations = algorithm.getExtension<DefaultSwipeCombos>(DefaultSwipeCombos.ID);
        info = algorithm.level_info.getExtensionInfo<MoveDown_LevelInfo>(config.levelInfoId);

        core.fruitSpawn.addFallingFruitCreator(new RandomFruitCreator(createFruit));
    }

    private bool shouldAddFruits()
    {
        // A max_on_level of 0 skips the level cap, so only max_on_table applies.
        if ((info.max_on_level != 0) && (fruit_on_level >= info.max_on_level))
        {
            return false;
        }
        return fruit_on_table < info.max_on_table;
    }

    private void onBeforeAnimation(int delay)
    {
        added_on_x.Clear();
        // Decided once per move; createFruit also rechecks shouldAddFruits for each column.
        add_fruits_on_next_move = shouldAddFruits();
        // Сначала сохраним сделанные перемещения, в них будет лишнее перемещение для нового животного и то, которое мы удалили
		if (core.solver.isSolverStatisticsMode)
		{
			core.solver.addMoveDownStats(getSolverStats());
		}
    }

    /// <summary>
    /// Metrics for one fruit: its y, and counts over the cells in the same column with smaller y.
    /// </summary>
    private class MovePointInfo
    {
        public Point point;
        public int blocked;
        public int notMovable;
        public readonly int height;

        public MovePointInfo(Point p)
        {
            point = p;
            height = p.y;
        }
    }

    private MoveDownStats getSolverStats()
    {
        var animals = new List<MovePointInfo>();
        algorithm.table.forEach((Cell cell, Point point) =>
        {
            if (cell != null && cell.fruit != null && cell.fruit.type == fruitType)
            {
                // Относительно него определим метрики
                MovePointInfo info = new MovePointInfo(point);

                // сосчитаем все каменюки
                for (int i = point.y - 1; i >= 0; --i)
                {
                    // Cells that are null or not showable count as blocked; showable cells that
                    // cannot fall count as not movable.
                    Cell onTop = algorithm.table.getCell(new Point(point.x, i)); // всегда над животным есть ячейка, т.к. это столбец животных идет вниз
                    if ((onTop == null) || (!onTop.showable))
                    {
                        info.blocked++;
                    }
                    else if (!Cell.canFallDown(onTop))
                    {
                        info.notMovable++;
                    }
                }
                animals.Add(info);
            }
        });

        // Усредним метрики
        float height = 0;
        float blocked = 0;
        float notMovable = 0;
        foreach (MovePointInfo item in animals)
        {
            height += item.height;
            blocked += item.blocked;
            notMovable += item.notMovable;
        }
        int count = animals.Count;
        if (count > 0)
        {
            MoveDownStats stats = new MoveDownStats()
            {
                info = config,
                averageBlocked = blocked / count,
                averageHeight = height / count,
                averageNotMovable = notMovable / count
            };
            return stats;
        }
        // Returns null when no fruit of this type is on the board.
        return null;
    }

    public override List<CallbackVoid> hooksPredefinedFruitsAdded()
    {
        var calls = new List<CallbackVoid>();
        calls.Add(onPredefinedFruitsAdded);
        return calls;
    }

    public override List<TimedCallback> hooksBeforeAnimationStart()
    {
        var calls = new List<TimedCallback>();
        calls.Add(onBeforeAnimation);
        return calls;
    }

    public override int getId()
    {
        return config.extensionId;
    }
}
