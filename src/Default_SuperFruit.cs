/*
 * Super fruits are created from figures with a line of five or more, and their detonation fires
 * timed rays from the super fruit's cell to a set of target cells. The targets are the color with
 * the most undelayed fruits, the color of a swapped partner, or every cell when two super fruits
 * meet. getSuperDetonationDelay staggers the rays by angle and getSuperRayScales lengthens them by
 * distance. addSuperRayAnimationTasks then chains the animations for each target and returns when
 * each target's sequence ends. Those end times either schedule detonations or, for line and bomb
 * partners, drive replaceAndDetonateSuperPoints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Detonation payload that adds the super fruit's center, so ray, replace and normal-removal
/// animations can aim at it.
/// </summary>
internal class SuperFruitDetonationInfo : Default_DetonateInfo
{
    public PointPtr superFruitPoint;

    /// <summary>
    /// Copies only the base fields and clears superFruitPoint. An argument whose static type is
    /// Default_DetonateInfo lands here even when the object is already a SuperFruitDetonationInfo.
    /// </summary>
    public SuperFruitDetonationInfo(Default_DetonateInfo obj) : base(obj)
    {
        superFruitPoint = null;
    }

    public SuperFruitDetonationInfo(SuperFruitDetonationInfo other) : base(other)
    {
        this.superFruitPoint = other.superFruitPoint;
    }

    public SuperFruitDetonationInfo()
    {
    }
}

public class Default_SuperFruit
{
    /// <summary>
    /// Signature of beforeReplacingPoint, which is called for each target before its fruit is
    /// swapped, with the replace delay and the super fruit's center.
    /// </summary>
    public delegate void BeforeReplacePointCallback(Point point, int delay, Point detonationCenter,
        FigureDetonation info);
    
    private readonly Algorithm algorithm;
    private readonly ComboUtils comboUtils;
    public DetonationCallback beforeSuperFruitDetonationCallback;
    public DetonationCallback afterSuperFruitDetonationCallback;

    private const int CreateSuperScore = 0;
    private const int DetonateSuperScore = 1;

    public const int SuperDetonate = 800;
    public const int SuperStartOther = 0;
    public const int SuperDefaultRayDetonationTime = 700;

    /// <summary>
    /// Radiance (625), pulse (800) and end (375) phases of a color clear without replacements;
    /// detonateMagicFruits adds all three, plus another pulse, to the center animation.
    /// </summary>
    public const int SuperDetonateOtherPulseTime = 800;
    public const int SuperDetonateOtherStartTime = 625;
    public const int SuperDetonateOtherEndTime = 375;

    /// <summary>
    /// Ray stagger per 10 degrees of angle: a target 40 degrees further around waits 4 * 25 = 100
    /// longer.
    /// </summary>
    public const int SuperPropagationTime = 25;
    /// <summary>
    /// A ray starting within this window of an earlier ray's start gets no ray animation of its
    /// own.
    /// </summary>
    public const int MinDelayBetweenSuperFruitRays = 20;
    public const int SuperReplaceTime = 100;

    /// <summary>
    /// Builds the special fruit that replaces a normal fruit, given the delayedDetonation countdown
    /// it should carry.
    /// </summary>
    private delegate Fruit FruitReplacement(int detonation_delay);

    public BeforeReplacePointCallback beforeReplacingPoint;

    public Default_SuperFruit(Algorithm algorithm, ComboUtils comboUtils)
    {
        this.algorithm = algorithm;
        this.comboUtils = comboUtils;
    }


    /// <summary>
    /// Returns the first line of five or more in the figure's order, or null.
    /// </summary>
    private Line findLineForSuper(Figure figure)
    {
        foreach (Line l in figure.lines)
        {
            if (l.size() >= 5)
            {
                return l;
            }
        }

        return null;
    }

    public FruitDetonationResult superFruit(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
    {
        if (is_neighboor) return null;
        Fruit f = cell.fruit;
        if (f.type == StandartFruitType.Super)
        {   
            // Counts down the same way a line fruit does before detonating.
            if (f.delayedDetonation > 1)
            {
                f.delayedDetonation--;
                return null;
            }
            // Fires at the color with the most fruits and adds to the caller's figure; autostart
            // false leaves sending that figure to the caller.
            detonateMagicFruitWithMaxColor(delay, point, info, autostart: false);
            return comboUtils.createFruitNormalResult(f, delay);
        }
       return null;
    }

    public void placeSuperInFigure(FigureDetonation info)
    {
        Line line = findLineForSuper(info.figure);
        if (line != null)
        {
            SwipeInfo swipe_info = comboUtils.core.swipe.getLastSwipeInfo();
            PointPtr p = comboUtils.findEmptySpaceForSpecialFruit(line, swipe_info, info);
            if (p != null)
            {
                Fruit old = algorithm.table.getCell(p).fruit;
                info.figureCenter = p;
                info.addPointScore(p, CreateSuperScore * comboUtils.getIterationCoeficient(), old);
                // The super fruit is created with color 0 and direction 0, and, like a line fruit,
                // it is only queued as a replacement at p.
                Fruit superFruit = new Fruit(algorithm.NextID, 0, StandartFruitType.Super, 0);
                comboUtils.core.solver.onFruitCreated(superFruit);
                info.replaceFruitsDuringDetonation[p] = superFruit;
            }
        }
    }

    private Fruit replaceWithBomb(Fruit f_color, int detonation_delay)
    {
        Fruit f = new Fruit(algorithm.NextID, f_color.color, StandartFruitType.Bomb, 0);
        f.delayedDetonation = detonation_delay;
        return f;
    }

    private FruitReplacement getBombReplacement(Fruit f_color)
    {
        // The lambda captures f_color, so every bomb made for one combo takes the partner fruit's
        // color.
        return (int detonation_delay) => replaceWithBomb(f_color, detonation_delay);
    }

    private Fruit replaceWithLine(Fruit f_color, int detonation_delay)
    {
        // Integer Range(0, 2) yields 0 or 1, so each new line fruit gets either direction with
        // equal chance.
        int dir = UnityEngine.Random.Range(0, 2) == 0
            ? StandartFruitLineDirection.Horizontal
            : StandartFruitLineDirection.Vertical;
        Fruit f = new Fruit(algorithm.NextID, f_color.color, StandartFruitType.Line, dir);
        f.delayedDetonation = detonation_delay;
        return f;
    }

    private FruitReplacement getLineReplacement(Fruit f_color)
    {
        return (detonation_delay) => replaceWithLine(f_color, detonation_delay);
    }

    public bool comboProcessor(SwipeInfo info, bool detonate)
    {
        int swipe = info.swipeCell.fruit.type;
        int to = info.toCell.fruit.type;
        if (swipe == StandartFruitType.Super
            || to == StandartFruitType.Super)
        {
            // main is the super fruit's cell and f is the other fruit; when both are super fruits,
            // main is the swiped one.
            Point main;
            Fruit f = null;
            Point second;
            if (swipe == StandartFruitType.Super)
            {
                main = info.swipe;
                second = info.to;
                f = info.toCell.fruit;
            }
            else
            {
                main = info.to;
                second = info.swipe;
                f = info.swipeCell.fruit;
            }

            // Line and bomb partners turn every fruit of their color into that special fruit, and
            // a plain colored partner just clears its color. A partner that has no color and is no
            // special fruit gives false.
            if (f.type == StandartFruitType.Super)
            {
                if (detonate) detonateMagicAll(0, main, second);
                return true;
            }
            else if (f.type == StandartFruitType.Line)
            {
                if (detonate) detonateMagicFruitWithDefinedColor(0, main, f.color, getLineReplacement(f));
                return true;
            }
            else if (f.type == StandartFruitType.Bomb)
            {
                if (detonate) detonateMagicFruitWithDefinedColor(0, main, f.color, getBombReplacement(f));
                return true;
            }
            else if (Fruit.hasColor(f))
            {
                if (detonate) detonateMagicFruitWithDefinedColor(0, main, f.color);
                return true;
            }
        }

        return false;
    }

    private void detonateMagicFruitWithDefinedColor(int delay, Point point, int color,
        FruitReplacement replacements = null)
    {
        // Only fruits without a pending delayedDetonation countdown count as targets.
        Dictionary<int, List<Point>> eachColorElements = groupFruitsByColor();

        List<Point> colorElements = eachColorElements[color];
        detonateMagicFruits(delay, point, colorElements, null, replacements);
    }

    private Dictionary<int, List<Point>> groupFruitsByColor()
    {
        Dictionary<int, List<Point>> each_color_elements = new Dictionary<int, List<Point>>();

        algorithm.table.forEach((Cell curr_cell, Point point) =>
        {
            int c = Cell.getCellColor(curr_cell);
            // Cells with a negative color are skipped, and so are fruits already carrying a
            // countdown, such as ones set by replaceAndDetonateSuperPoints.
            if (c >= 0 && curr_cell.fruit.delayedDetonation == 0)
            {
                if (!each_color_elements.ContainsKey(c)) each_color_elements[c] = new List<Point>();
                each_color_elements[c].Add(point);
            }
        });
        return each_color_elements;
    }

    /// <summary>
    /// The partner super fruit at second is removed as a normal fruit and processed first. Then
    /// every table point except main becomes a target, second included, and isDetonateAllFruits
    /// limits each target to its ray animation.
    /// </summary>
    private void detonateMagicAll(int delay, Point main, Point second)
    {
        FigureDetonation info = FigureDetonation.createFromPoint(second);
        Cell cell = algorithm.table.getCell(second);
        comboUtils.normalFruit.removePointAsNormalFruit(delay, info, second, cell.fruit);
        cell.fruit = null;

        comboUtils.core.calculateDetonation.processFigurePoint(info, second, delay, 0);

        List<Point> points = new List<Point>();

        algorithm.table.forEach((curr_cell, p) =>
        {
            if (!p.Equals(main))
            {
                points.Add(p);
            }
        });

        detonateMagicFruits(delay, main, points, info, null, true, true);
    }

    /// <summary>
    /// Delays grow with each target's angle around superPoint, by 25 per 10 degrees, and are then
    /// shifted back by the smallest angle's share so the first ray starts at delay. Angles 30 and
    /// 90 give 75 and 225 before the shift, and delay and delay + 150 after it. An empty list
    /// returns an empty map.
    /// </summary>
    private Dictionary<Point, int> getSuperDetonationDelay(int delay, Point superPoint, List<Point> points)
    {
        //Compute angles
        Dictionary<Point, int> detonationDelay = new Dictionary<Point, int>();
        float minimalAngle = 360;

        //Rotate rays  
        foreach (Point point in points)
        {
            float angle = algorithm.table.getAngleBetweenPoints(superPoint, point);
            minimalAngle = Math.Min(angle, minimalAngle);
            detonationDelay[point] = delay + Mathf.RoundToInt(
                angle /
                10f * /*Optimum at 10*/
                SuperPropagationTime);
        }

        //Start ray at once
        foreach (Point point in points)
        {
            detonationDelay[point] -= Mathf.RoundToInt(minimalAngle / 10f * SuperPropagationTime);
        }

        return detonationDelay;
    }

    private static Dictionary<Point, float> getSuperRayScales(Point superPoint, List<Point> points)
    {
        Dictionary<Point, float> rayScales = new Dictionary<Point, float>();

        //Compute angles
        foreach (Point point in points)
        {
            rayScales[point] = getSuperRayScale(superPoint, point);
        }

        return rayScales;
    }

    /// <summary>
    /// A target 4.7 cells away has scale 1 and so a 700 ray; a target 9.4 cells away has scale 2
    /// and a 1400 ray.
    /// </summary>
    public static float getSuperRayScale(Point superPoint, Point point)
    {
        float distance = Vector2.Distance(superPoint, point);
        float scale = distance / 4.7f;
        return scale;
    }

    private void detonateSuperPoints(Dictionary<Point, int> delays, FigureDetonation info)
    {
        comboUtils.core.calculateDetonation.expandDetonation(delays, info);
    }


    private void replaceAndDetonateSuperPoints(int delay, Dictionary<Point, int> delays, List<Point> points,
        FigureDetonation info, FruitReplacement replacements, Point detonationCenter)
    {
        for (int i = 0; i < points.Count; i++)
        {
            Point p = points[i];
            Cell c = algorithm.table.getCell(p);
            Fruit old = c.fruit;

            beforeReplacingPoint?.Invoke(p, delay, detonationCenter, info);

            Fruit replacement = null;
            // With width 9, a target at y 2 gets a countdown of 8; lineFruit and superFruit lower
            // such a countdown by one per call before detonating.
            int superReplaceDelay = algorithm.table.width - p.y + 1; //In fruits, not time

            // Normal fruits become the combo's special fruit carrying the countdown, while other
            // fruits keep their type and any countdown they already had.
            if (c.fruit.type == StandartFruitType.Normal)
            {
                replacement = replacements(superReplaceDelay);
                c.fruit = replacement;
            }
            else if (c.fruit.delayedDetonation == 0)
            {
                c.fruit.delayedDetonation = superReplaceDelay; //Add delay for detonation only if no delay
            }

            SuperFruitDetonationInfo superInfo = new SuperFruitDetonationInfo()
            {
                superFruitPoint = new PointPtr(detonationCenter), replacementFruit = replacement
            };

            // The replace animation uses the old fruit's ID and carries the replacement. It starts
            // at delay plus the target's end time from addSuperRayAnimationTasks.
            StateChange superReplace = StateChange.create(DefaultFruitStates.DetonateSuperReplace, p,
                SuperReplaceTime, delay + delays[p], old.ID, superInfo);

            info.addAnimationAction(p, superReplace);
        }
    }

    private void detonateMagicFruits(int delay, Point center, List<Point> points,
        FigureDetonation info, FruitReplacement replacements = null, bool autostart = true,
        bool isDetonateAllFruits = false)
    {
        // A new figure is made only when the caller supplies none; superFruit and detonateMagicAll
        // pass theirs, so all effects share one figure.
        if (info == null)
        {
            info = FigureDetonation.createFromPoint(center);
        }

        beforeSuperFruitDetonationCallback?.Invoke(center, info, delay);

        Cell cell = algorithm.table.getCell(center);
        Fruit f = cell.fruit;
        // The super fruit leaves its cell before the point is processed, while f is kept for its
        // ID and score.
        cell.fruit = null;

        comboUtils.core.calculateDetonation.processFigurePoint(info, center, delay, 0);

        //Calculate super detonation timings

        int delayBeforeSuper = delay;
        Dictionary<Point, int> superDetonationDelay = getSuperDetonationDelay(delayBeforeSuper, center, points);
        Dictionary<Point, float> superRayScales = getSuperRayScales(center, points);
        int maxAnimationTimeNeeded = 0;
        int maxAnimationTimeDuration = Default_SuperFruit.SuperDefaultRayDetonationTime;

        // The center animation must outlast the ray with the largest offset. The first target
        // found with that offset sets the ray duration, which stays 700 when every offset is 0.
        foreach (var superInfo in superDetonationDelay)
        {
            int animationTimeForThisRay = superInfo.Value - delayBeforeSuper;
            if (animationTimeForThisRay > maxAnimationTimeNeeded)
            {
                maxAnimationTimeNeeded = animationTimeForThisRay;
                maxAnimationTimeDuration = Mathf.RoundToInt(Default_SuperFruit.SuperDefaultRayDetonationTime *
                                                            superRayScales[superInfo.Key]);
            }
        }

        // A largest offset of 150 with scale 1.5 gives 150 + 1050 + 800 = 2000, and a color clear
        // without replacements adds 1800 more, 3800 in all.
        int fullSuperDetonateAnimationTime = maxAnimationTimeNeeded +
                                             maxAnimationTimeDuration + SuperDetonateOtherPulseTime;

        if (replacements == null)
        {
            //Add extra time for detonation of magic in this case
            fullSuperDetonateAnimationTime += SuperDetonateOtherStartTime + SuperDetonateOtherPulseTime +
                                              SuperDetonateOtherEndTime;
        }

        StateChange detonateCenter = StateChange.create(DefaultFruitStates.DetonateSuperCenter,
            center, fullSuperDetonateAnimationTime, delay, f.ID);
        info.addAnimationAction(center, detonateCenter);

        int iterationCoeficientScore = comboUtils.getIterationCoeficient();
        info.addPointScore(center, iterationCoeficientScore * DetonateSuperScore, f);

        Dictionary<Point, int> superDeflateDelay = addSuperRayAnimationTasks(delayBeforeSuper,
            superDetonationDelay, superRayScales, points, info, replacements, center, isDetonateAllFruits);

        // With a replacement factory, targets are swapped and the returned end times drive replace
        // animations; otherwise the same times schedule the targets' detonations.
        if (replacements != null)
        {
            replaceAndDetonateSuperPoints(delayBeforeSuper, superDeflateDelay, points, info, replacements, center);
        }
        else
        {
            detonateSuperPoints(superDeflateDelay, info);
        }

        if (autostart) comboUtils.core.calculateDetonation.sendToAnimation(info);
        afterSuperFruitDetonationCallback?.Invoke(center, info, delay);
    }

    private Dictionary<Point, int> addSuperRayAnimationTasks(int delay, Dictionary<Point, int> delays, Dictionary<
            Point, float>
        pointRayScales, List<Point> points, FigureDetonation info, FruitReplacement replacements,
        Point detonationCenter, bool isDetonateAllFruits = false)
    {
        // All targets share this one payload pointing at the center.
        SuperFruitDetonationInfo superInfo = new SuperFruitDetonationInfo()
        {
            superFruitPoint = new PointPtr(detonationCenter)
        };

        Dictionary<Point, int> delaysResult = new Dictionary<Point, int>();

        for (int i = 0; i < points.Count; i++)
        {
            Point point = points[i];
            Cell cell = algorithm.table.getCell(point);
            int currentDelay = delays[point];

            // Empty target cells get no animations and keep their ray start time as their end
            // time.
            if (cell.fruit != null)
            {
                bool shouldDelayAnimation = false;

                // The check covers every earlier target, not only the previous one: with starts at
                // 100 and 115, the second lies within the 20 window, so only the first draws a
                // ray.
                for (int j = 0; j < i; j++)
                {
                    //Delay ray if it's too close to other point
                    if (Math.Abs(delays[points[j]] - delays[point]) <
                        Default_SuperFruit.MinDelayBetweenSuperFruitRays)
                    {
                        shouldDelayAnimation = true;
                    }
                }

                if (!shouldDelayAnimation)
                {
                    int durationForRayDetonationAnimation =
                        Mathf.RoundToInt(Default_SuperFruit.SuperDefaultRayDetonationTime * pointRayScales[point]);
                    StateChange detonateSuperRay = StateChange.create(DefaultFruitStates.DetonateFromSuperRay, point,
                        durationForRayDetonationAnimation, currentDelay, cell.fruit.ID, superInfo);
                    info.addAnimationAction(point, detonateSuperRay);
                    // Each phase starts where the previous one ended, taken from the created
                    // animation's duration.
                    currentDelay += detonateSuperRay.duration;
                }

                // Radiance (625) and pulse (800) follow only for a color clear without
                // replacements; all-fruit and replacing combos stop after the ray. A target
                // starting at 75 with scale 1 ends at 75 + 700 + 625 + 800 = 2200.
                if (replacements == null)
                {
                    if (!isDetonateAllFruits)
                    {
                        StateChange detonateSuperRadiance = StateChange.create(
                            DefaultFruitStates.DetonateFromSuperRadiance, point,
                            Default_SuperFruit.SuperDetonateOtherStartTime, currentDelay, cell.fruit.ID, superInfo);
                        info.addAnimationAction(point, detonateSuperRadiance);
                        currentDelay += detonateSuperRadiance.duration;
                    }

                    if (!isDetonateAllFruits)
                    {
                        StateChange detonateSuperPulse = StateChange.create(
                            DefaultFruitStates.DetonateFromSuperPulse, point,
                            Default_SuperFruit.SuperDetonateOtherPulseTime, currentDelay, cell.fruit.ID,
                            superInfo);
                        info.addAnimationAction(point, detonateSuperPulse);
                        currentDelay += detonateSuperPulse.duration;
                    }
                }
            }

            delaysResult.Add(point, currentDelay);
        }

        return delaysResult;
    }

    private void detonateMagicFruitWithMaxColor(int delay, Point point, FigureDetonation info, bool autostart = true)
    {
        List<Point> maxColorFruits = findMaxFruitsOnTable();
        detonateMagicFruits(delay, point, maxColorFruits, info, null, autostart);
    }

    /// <summary>
    /// Ties go to the later color in the dictionary's key order, because the comparison uses &gt;=;
    /// an empty board gives an empty list.
    /// </summary>
    private List<Point> findMaxFruitsOnTable()
    {
        Dictionary<int, List<Point>> eachColorElements = groupFruitsByColor();
        List<int> colorsOfFruits = new List<int>(eachColorElements.Keys);
        if (colorsOfFruits.Count == 0) return new List<Point>();
        int colorWithMaximumFruitsAmount = colorsOfFruits[0];
        int maximumFruitsAmount = eachColorElements[colorWithMaximumFruitsAmount].Count;
        
        foreach (int color in colorsOfFruits)
        {
            List<Point> fruits = eachColorElements[color];
            if (fruits.Count >= maximumFruitsAmount)
            {
                maximumFruitsAmount = fruits.Count;
                colorWithMaximumFruitsAmount = color;
            }
        }

        return eachColorElements[colorWithMaximumFruitsAmount];
    }
}
