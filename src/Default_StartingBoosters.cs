/*
 * Turns the boosters in core.boosters.starting_boosters into special fruits on the table: each
 * Start_BombStripe adds a bomb and a line, and each Start_Super adds a super fruit. Repeated
 * boosters add more fruits, and other boosters are ignored.
 */
using System.Collections.Generic;
using Sources.Economics.Boosters;

public class Default_StartingBoosters
{
    private readonly ComboUtils comboUtils;

    public Default_StartingBoosters(ComboUtils comboUtils)
    {
        this.comboUtils = comboUtils;
    }

    public void addStartingBoosters()
    {
        List<Booster> resultBoosters = comboUtils.core.boosters.starting_boosters;
        List<NewFruitTypeInfo> newFruits = new List<NewFruitTypeInfo>();
        if (resultBoosters != null && resultBoosters.Count > 0)
            foreach (Booster boostersInt in resultBoosters)
            {
                if (boostersInt == Booster.Start_BombStripe)
                {
                    newFruits.Add(StandartCombinations.createBombNewFruitInfo());
                    newFruits.Add(StandartCombinations.createLineNewFruitInfo());
                }
                else if (boostersInt == Booster.Start_Super)
                {
                    newFruits.Add(StandartCombinations.createSuperFruitNewFruitInfo());
                }
            }

        // Placement runs even when no boosters were found, with an empty list.
        comboUtils.core.fruitPlacement.placeSpecialFruitsOnTableAsLastTimeFrame(newFruits, false);
    }
}
