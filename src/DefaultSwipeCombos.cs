/*
 * Algorithm extension that wires in the default special fruits: super fruit, lines, bomb and
 * XFour. init creates one ComboUtils and one handler per fruit kind, all sharing it. It hooks the
 * bonus-score and starting-booster routines into the core, and subscribes callbacks that push the
 * detonation type before each special detonation and pop it afterwards. The override getters then
 * give the algorithm the handlers' delegates for swipe combos, detonation, placement and boosters.
 * The callback properties pass straight through to handler fields, so they only work after init.
 */
using System.Collections.Generic;
using UnityEngine;
using Booster = Sources.Economics.Boosters.Booster;

public class DefaultSwipeCombos : AlgorithmExtension
{
    Default_SuperFruit superFruit;
    Default_Bomb bomb;
    Default_Lines lines;
    Default_BonusScore bonusScore;
    Default_XFour xFour;

    /// <summary>
    /// Assigned once, when the class is first used, and returned by getId.
    /// </summary>
    public static int ID = assignExtensionID();
	
    /// <summary>
    /// Slot id used to fetch the DefaultFigureDetonation attached to each FigureDetonation.
    /// </summary>
    readonly int extensionIdForFigureDetonation;
    private ComboUtils comboUtils;
    private Default_NormalFruit detonations;
    private Default_StartingBoosters startingBoosters;

    public DefaultSwipeCombos()
    {
        extensionIdForFigureDetonation = FigureDetonation.getExtensionId();
    }

    /// <summary>
    /// Reads and writes go straight to the super fruit handler's field; using this before init
    /// dereferences a null handler.
    /// </summary>
    public Default_SuperFruit.BeforeReplacePointCallback beforeSuperFruitReplaceCallback
    {
        get { return superFruit.beforeReplacingPoint;}
        set { superFruit.beforeReplacingPoint = value; }
    }

    public DetonationCallback beforeSuperFruitDetonationCallback
    {
        get { return superFruit.beforeSuperFruitDetonationCallback; }
        set { superFruit.beforeSuperFruitDetonationCallback = value; }
    }
    public DetonationCallback afterSuperFruitDetonationCallback
    {
        get { return superFruit.afterSuperFruitDetonationCallback; }
        set { superFruit.afterSuperFruitDetonationCallback = value; }
    }
    
    public DetonationCallback beforeBombDetonationCallback
    {
        get { return bomb.beforeBombDetonationCallback; }
        set { bomb.beforeBombDetonationCallback = value; }
    }
    public DetonationCallback afterBombDetonationCallback
    {
        get { return bomb.afterBombDetonationCallback; }
        set { bomb.afterBombDetonationCallback = value; }
    }
    public DetonationCallback beforeErasingOtherInBombBomb
    {
        get { return bomb.beforeErasingOtherInBombBomb; }
        set { bomb.beforeErasingOtherInBombBomb = value; }
    }
    
    public DetonationCallback beforeLineDetonationCallback
    {
        get { return lines.beforeLineDetonationCallback; }
        set { lines.beforeLineDetonationCallback = value; }
    }
    public DetonationCallback afterLineDetonationCallback
    {
        get { return lines.afterLineDetonationCallback; }
        set { lines.afterLineDetonationCallback = value; }
    }
    public DetonationCallback beforeErasingOtherInLineLine
    {
        get { return lines.beforeErasingOtherInLineLine; }
        set { lines.beforeErasingOtherInLineLine = value; }
    }
    public DetonationCallback beforeErasingOtherInLineBomb
    {
        get { return lines.beforeErasingOtherInLineBomb; }
        set { lines.beforeErasingOtherInLineBomb = value; }
    }

    /// <summary>
    /// ComboUtils is created first because every handler's constructor takes it.
    /// </summary>
    public override void init()
    {
        comboUtils = new ComboUtils(algorithm);
        
        superFruit = new Default_SuperFruit(algorithm, comboUtils);
        bomb = new Default_Bomb(algorithm, comboUtils);
        lines = new Default_Lines(algorithm, comboUtils);
        xFour = new Default_XFour(algorithm, comboUtils);
        detonations = new Default_NormalFruit(algorithm, comboUtils);
        bonusScore = new Default_BonusScore(algorithm, comboUtils);
        startingBoosters = new Default_StartingBoosters(comboUtils);
        comboUtils.core.detonation.hookAddBonusScore = bonusScore.addBonusScore;
        comboUtils.core.boosters.hookAddStartingBoosters = startingBoosters.addStartingBoosters;

        // += on a property reads the current delegate, combines it and writes it back, so these
        // handlers are added after any that are already subscribed.
        beforeSuperFruitDetonationCallback += beforeSuperFruitDetonation;
        // The after callbacks of super fruit, bomb and line all pop the same stack, which matches
        // the push made by the before callback of the same type.
        afterSuperFruitDetonationCallback += afterAnySpecialDetonation;
        beforeSuperFruitReplaceCallback += beforeTurningCallback;

        beforeBombDetonationCallback += beforeBombDetonation;
        afterBombDetonationCallback += afterAnySpecialDetonation;
        beforeErasingOtherInBombBomb += beforeErasingOtherInSpecialSpecial;
        
        beforeLineDetonationCallback += beforeLineDetonation;
        afterLineDetonationCallback += afterAnySpecialDetonation;
        beforeErasingOtherInLineLine += beforeErasingOtherInSpecialSpecial;
        beforeErasingOtherInLineBomb += beforeErasingOtherInSpecialSpecial;
    }

    /// <summary>
    /// Pushes SuperFruit with a copy of the detonating point as centre; the bomb and line variants
    /// below do the same with their own type.
    /// </summary>
    private void beforeSuperFruitDetonation(Point point, FigureDetonation info, int delay)
    {
        DefaultFigureDetonation defaultInfo = getDefaultInfo(info);
        defaultInfo.setNewTypeData(DefaultFigureDetonation.FigureDetonationType.SuperFruit, new PointPtr(point));
    }

    private void beforeTurningCallback(Point point, int delay, Point detonationCenter, FigureDetonation info)
    {
    }
    
    private void beforeBombDetonation(Point point, FigureDetonation info, int delay)
    {
        DefaultFigureDetonation defaultInfo = getDefaultInfo(info);
        defaultInfo.setNewTypeData(DefaultFigureDetonation.FigureDetonationType.Bomb, new PointPtr(point));
    }
    
    private void beforeLineDetonation(Point point, FigureDetonation info, int delay)
    {
        DefaultFigureDetonation defaultInfo = getDefaultInfo(info);
        defaultInfo.setNewTypeData(DefaultFigureDetonation.FigureDetonationType.Line, new PointPtr(point));
    }

    private void beforeErasingOtherInSpecialSpecial(Point point, FigureDetonation info, int delay)
    {
        // NOTE: Nothing to do.
    }
    
    /// <summary>
    /// Pops the type pushed by the matching before callback; on the first node it does nothing. The
    /// third argument is ignored.
    /// </summary>
    private void afterAnySpecialDetonation(Point point, FigureDetonation info, int ignoreArg)
    {
        DefaultFigureDetonation defaultInfo = getDefaultInfo(info);
        defaultInfo.resetTypeData();
    }

    /// <summary>
    /// Returns the DefaultFigureDetonation stored in the figure under this extension's slot.
    /// </summary>
    public DefaultFigureDetonation getDefaultInfo(FigureDetonation info)
    {
        return info.getExtensionInfo<DefaultFigureDetonation>(extensionIdForFigureDetonation);
    }

    public FruitDetonationResult createFruitNormalResult(Fruit f, int delay)
    {
        return comboUtils.createFruitNormalResult(f, delay);
    }

    public void removePointFruit(int delay, FigureDetonation info, Point point)
    {
        removePointFruitExtended(delay, info, point, false);
    }

    /// <summary>
    /// Does nothing if the cell has no fruit. With allow_auto_replace and a replacement queued for
    /// the point, the old fruit is removed with the replacement attached and the replacement takes
    /// the cell. In every other case the fruit is removed and the cell is left empty.
    /// </summary>
    public void removePointFruitExtended(int delay, FigureDetonation info, Point point, bool allow_auto_replace)
    {
        Cell cell = algorithm.table.getCell(point);

        if (Cell.hasFruit(cell))
        {
            if (allow_auto_replace)
            {
                Fruit replacement = info.getReplacementFruit(point);
                if (replacement != null)
                {
                    Default_DetonateInfo test = new Default_DetonateInfo();
                    test.replacementFruit = replacement;
                    comboUtils.normalFruit.removePointAsNormalFruit(delay, info, point, cell.fruit, test);
                    cell.fruit = replacement;
                }
                else
                {
                    comboUtils.normalFruit.removePointAsNormalFruit(delay, info, point, cell.fruit, null);
                    cell.fruit = null;
                }
            }
            else
            {
                comboUtils.normalFruit.removePointAsNormalFruit(delay, info, point, cell.fruit, null);
                cell.fruit = null;
            }
        }
    }

    public void addRandomFruit(int fruit_type, int delay, FigureDetonation info, Point point, Cell cell)
    {
        comboUtils.addRandomFruit(fruit_type, delay, info, point, cell);
    }

    public void addCustomFruit(Fruit f, int delay, FigureDetonation info, Point point, Cell cell)
    {
        comboUtils.addCustomFruit(f, delay, info, point, cell);
    }

    /// <summary>
    /// Bomb boosters go to the normal-fruit handler and Stripes boosters to the line handler; any
    /// other booster returns false without acting.
    /// </summary>
    bool applyStandartBooster(Point p, Booster booster)
    {
        if (booster == Booster.Bomb)
        {
            detonations.applyBombBooster(p);
            return true;
        }

        if (booster == Booster.Stripes)
        {
            lines.applyLineBooster(p);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Combo checkers in order: super fruit, lines, bomb, XFour.
    /// </summary>
    public override List<SwipeComboProcessor> getSwipeCombos()
    {
        List<SwipeComboProcessor> ret = new List<SwipeComboProcessor>();
        ret.Add(new SwipeComboProcessor(superFruit.comboProcessor));
        ret.Add(new SwipeComboProcessor(lines.comboProcessor));
        ret.Add(new SwipeComboProcessor(bomb.comboProcessor));
        ret.Add(new SwipeComboProcessor(xFour.comboProcessor));
        return ret;
    }

    /// <summary>
    /// One detonation calculator per fruit kind, ordinary fruits first.
    /// </summary>
    public override List<FruitDetonationCalculator> getCalculatorFruit()
    {
        List<FruitDetonationCalculator> ret = new List<FruitDetonationCalculator>();
        ret.Add(new FruitDetonationCalculator(detonations.normalFruit));
        ret.Add(new FruitDetonationCalculator(lines.lineFruit));
        ret.Add(new FruitDetonationCalculator(bomb.bombFruit));
        ret.Add(new FruitDetonationCalculator(superFruit.superFruit));
        ret.Add(new FruitDetonationCalculator(xFour.xFourFruit));
        return ret;
    }

    public override List<AnimationExtension> getAnimationExtensions()
    {
        List<AnimationExtension> ret = new List<AnimationExtension>();

        ret.Add(new DefaultFruitDetonationAnimation());

        return ret;
    }

    /// <summary>
    /// Placers for special fruits in a matched figure, in order: super, bomb, line, XFour.
    /// </summary>
    public override List<PlaceSpecialFruitsInFigure> getSpecialFruitsPlacer()
    {
        List<PlaceSpecialFruitsInFigure> ret = new List<PlaceSpecialFruitsInFigure>();
        ret.Add(new PlaceSpecialFruitsInFigure(superFruit.placeSuperInFigure));
        ret.Add(new PlaceSpecialFruitsInFigure(bomb.placeBombInFigure));
        ret.Add(new PlaceSpecialFruitsInFigure(lines.placeLineInFigure));
        ret.Add(new PlaceSpecialFruitsInFigure(xFour.placeXFourInFigure));

        return ret;
    }

    public override List<BoosterCallback> getApplyBooster()
    {
        List<BoosterCallback> ret = new List<BoosterCallback>();
        ret.Add(applyStandartBooster);

        return ret;
    }

    public override int getId()
    {
        return ID;
    }
}
