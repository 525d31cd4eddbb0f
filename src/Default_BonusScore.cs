/*
 * Runs the end-of-level bonus. addBonusScore adds a fixed score, then detonates every special
 * fruit left on the board, one cascade at a time. It next turns randomly chosen fruits of type 1
 * into random specials, limited by the moves left, and detonates again. During the detonation
 * loops a fruit colour may be added once enough cascades have passed, with the threshold depending
 * on the current colour count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;


public class Default_BonusScore
{
    readonly Algorithm algorithm;
    private readonly ComboUtils comboUtils;
    public const int BonusScore_NormalLevel = 50;

    const int AddBonusFruitInterval = 150; // ms

    public const int ReplacementTime = 350;// ms;
    const int BonusFruitScore = 1;

    int detonateIteration;

    /// <summary>
    /// Indexed by the current colour count. The value is the cascade count needed before another
    /// colour is added; for example, with 4 colours the threshold is 15. A colour count of 8 or
    /// more is past the end of the list.
    /// </summary>
    static readonly List<int> addColorsOnIteration = new List<int>
    {
        0,
        0,
        0,
        5,
        15,
        30,
        BonusScore_NormalLevel,
        100
    };


    /// <summary>
    /// Templates only: each new bonus fruit takes its type and direction from one of these, its
    /// colour from the fruit it replaces, and a fresh ID.
    /// </summary>
    static readonly Fruit[] replacements = new Fruit[]
    {
        new Fruit(0, 0, StandartFruitType.Line, StandartFruitLineDirection.Horizontal),
        new Fruit(0, 0, StandartFruitType.Line, StandartFruitLineDirection.Vertical),
        new Fruit(0, 0, StandartFruitType.Bomb, 0)
    };

    public Default_BonusScore(Algorithm algorithm, ComboUtils comboUtils)
    {
        this.algorithm = algorithm;
        this.comboUtils = comboUtils;
    }

    /// <summary>
    /// Counts Bomb, Line and Super fruits in cells that can be swiped; XFour is not counted.
    /// </summary>
    bool hasSpecialFruit(Cell cell)
    {
        if (Cell.canSwipeCell(cell) && Cell.hasFruit(cell))
        {
            Fruit f = cell.fruit;
            if (f.type == StandartFruitType.Bomb || f.type == StandartFruitType.Line || f.type ==
                StandartFruitType.Super)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Scans from row height-1 down to row 0, left to right within each row, and returns the first
    /// special fruit found, or null.
    /// </summary>
    PointPtr getSpecialFruits()
    {
        for (int y = algorithm.table.height - 1; y >= 0; y--)
        {
            for (int x = 0; x < algorithm.table.width; x++)
            {
                Cell cell = algorithm.table.getCell2(x, y);

                if (hasSpecialFruit(cell))
                {
                    return new PointPtr(x, y);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Detonates one special fruit per pass and rescans until none is found. A countdown of 0 is
    /// raised to 1 so the fruit detonates on the next pass; non-zero values are kept.
    /// detonateIteration counts the passes and drives the colour thresholds.
    /// </summary>
    void detonateSpecialFruitsOnBoard()
    {
        PointPtr pointWithSpecial = getSpecialFruits();
        
        while (pointWithSpecial != null)
        {
            Cell cell = algorithm.table.getCell(pointWithSpecial);
            if (cell.fruit.delayedDetonation == 0)
            {
                cell.fruit.delayedDetonation = 1;
            }

            comboUtils.core.detonation.detonateAndFallDownMatching();
            pointWithSpecial = getSpecialFruits();

            int colorsCount = comboUtils.core.fruitSpawn.getColorsCount();
            int c = addColorsOnIteration[colorsCount];
            if (detonateIteration >= c)
            {
                comboUtils.core.fruitSpawn.addFruitColor(StandartCombinations.allowedColors);
            }

            detonateIteration++;
        }
    }
    
    /// <summary>
    /// Converts fruits of type 1, at most as many as the moves left, chosen at random. The table
    /// changes at once, and the animations are queued from the last planned task's end time. With
    /// time 1000 and three picks, the fruits appear at 1000, 1150 and 1300, and their shines start
    /// at 900, 1035 and 1170.
    /// </summary>
    void placeSpecialFruits()
    {
        int time = algorithm.taskPlanner.getLastTaskEndTime();
        List<Point> special_places = new List<Point>();
        
        algorithm.table.forEach(delegate(Cell cell, Point p)
        {
            if (Cell.hasFruit(cell) && cell.fruit.type == 1)
            {
                special_places.Add(p);
            }
        });

        int to_detone = Math.Min(special_places.Count, comboUtils.core.game_status.moves);
        
        URandom.shuffleArray(special_places);
        // The shuffle comes first so GetRange takes a random subset.
        special_places = special_places.GetRange(0, to_detone);
        
        if (special_places.Count > 0)
        {
            foreach (Point p in special_places)
            {
                Cell replace_cell = algorithm.table.getCell(p);
                Fruit rfruit = URandom.getArrayRandomElement(replacements);

                Fruit new_fruit = new Fruit(algorithm.NextID, replace_cell.fruit.color, rfruit.type,
                    rfruit.lineDirection);
                Fruit remove_fruit = replace_cell.fruit;

                // The table takes the new fruit before its animation plays, so the next detonation
                // pass already sees it.
                replace_cell.fruit = new_fruit;

                FigureDetonation info = FigureDetonation.createFromPoint(p);
                Default_DetonateInfo replaced_info = new Default_DetonateInfo();
                replaced_info.replacementFruit = new_fruit;

                // NOTE: replacement fans;
                StateChange replacementEffect = StateChange.create(CoreStates.ShowShine, p, ReplacementTime,
                    Mathf.FloorToInt(0.9f * time), 0, null, true);
                info.addAnimationAction(p, replacementEffect);

                StateChange stateFruit = StateChange.create(DefaultFruitStates.PlaceBonusFruit, p, ReplacementTime,
                    time, remove_fruit.ID, replaced_info, true);
                info.addPointScore(p, BonusFruitScore, remove_fruit);
                info.addAnimationAction(p, stateFruit);
                comboUtils.core.calculateDetonation.sendToAnimation(info, 0);

                time += AddBonusFruitInterval;
            }
        }
    }
    
    /// <summary>
    /// Score is enabled and the fixed bonus added first. detonateIteration is reset only here, so
    /// the count for colour thresholds carries on from the first detonation pass into the second.
    /// </summary>
    public void addBonusScore()
    {
        comboUtils.core.calculateDetonation.allowScore = true; // NOTE: change it always;
        comboUtils.core.game_status.addScore(BonusScore_NormalLevel);
        comboUtils.core.calculateDetonation.addCalculatedScore(BonusScore_NormalLevel);
        
        detonateIteration = 0;
        detonateSpecialFruitsOnBoard();

        placeSpecialFruits();
        detonateSpecialFruitsOnBoard();
    }
}
