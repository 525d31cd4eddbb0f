using System;
using System.Collections.Generic;
using System.Linq;
using Object = System.Object;

public class Core_FruitSpawn
{
	public int getColorsCount()
	{
		return this.fruit_colors_int.Count;
	}

	public void addFruitColor(List<Int32> possible_colors)
	{
		foreach (Int32 fruit_color in possible_colors) {
			if (!this.fruit_colors_int.Contains(fruit_color)) {
				this.fruit_colors_int.Add(fruit_color);
				break;
			}
		}
	}

	public void addStartFruitCreator(RandomFruitCreator creator)
	{
		this.startFruitCreators.Add(creator);
	}

	public void addFallingFruitCreator(RandomFruitCreator creator)
	{
		this.fallingFruitCreators.Add(creator);
	}

	private Fruit createOtherFruit(List<RandomFruitCreator> list, Point p)
	{
		foreach (RandomFruitCreator creator in list) {
			Fruit fruit = creator(p);

			if (fruit != null) {
				return fruit;
			}
		}

		return null;
	}

	public Fruit createStandartColorFruit(int fruit_type, int line_direction = 0)
	{
		int arrayRandomElement = URandom.getArrayRandomElement<int>(this.fruit_colors_int);
		return new Fruit(this.algorithm.NextID, arrayRandomElement, fruit_type, line_direction);
	}

	public Fruit createFallDownFruit(Cell cell, Point p)
	{
		if (cell.fruitSpawn == false) {
			return null;
		}

		if (this.core.solver.isSolverStatisticsMode) {
			return new Fruit(this.algorithm.NextID, 0, 0, 0);
		}

		RandomFruitCreator customFruitSpawnAtPoint = null;
		Fruit newFruit = null;
		this.algorithm.fallDownCustomFruitSpawns.TryGetValue(p, out customFruitSpawnAtPoint);

		if (customFruitSpawnAtPoint != null) {
			newFruit = customFruitSpawnAtPoint(p);
			if (newFruit != null) {
				return newFruit;
			}
		}

		newFruit = createOtherFruit(this.fallingFruitCreators, p);
		if (newFruit != null) {
			return newFruit;
		}

		return createStandartColorFruit(1, 0);
	}

	private Int32 getColor(Int32 x, Int32 y)
	{
		Cell cell2 = this.algorithm.table.getCell2(x, y);
		return Cell.getCellColor(cell2);
	}

	public void fillTableOnStart()
	{
		this.placePredefinedFruits();
		Table table = this.algorithm.table;
		List<Int32> list = new List<Int32>();
		List<Int32> list2 = new List<Int32>();

		for (Int32 x = 0; x < table.width; x++) {
			for (Int32 y = 0; y < table.height; y++) {
				Cell cell2 = table.getCell2(x, y);

				if (Cell.canPlaceStartFruit(cell2)) {
					Int32 color = this.getColor(x - 1, y);
					Int32 color2 = this.getColor(x - 2, y);
					Int32 color3 = this.getColor(x, y - 1);
					Int32 color4 = this.getColor(x, y - 2);
					Int32 color5 = this.getColor(x - 1, y - 1);
					list.Clear();

					if (color4 > 0 && color4 == color3) {
						list.Add(color4);
					}

					if (color2 > 0 && color2 == color) {
						list.Add(color2);
					}

					if (color5 > 0 && color5 == color && color5 == color3) {
						list.Add(color5);
					}

					list2.Clear();

					foreach (Int32 num in this.fruit_colors_int) {
						if (!list.Contains(num)) {
							list2.Add(num);
						}
					}

					Int32 arrayRandomElement = URandom.getArrayRandomElement(list2);

					Fruit mainFruit = new Fruit(this.algorithm.NextID, arrayRandomElement, 1, 0);

					cell2.fruit = mainFruit;
					Fruit customStartFruit =
						this.createOtherFruit(this.startFruitCreators, new Point(x, y));

					if (customStartFruit != null && Fruit.hasColor(customStartFruit)) {
						Int32 color6 = Fruit.getColor(customStartFruit);

						if (list.Contains(color6)) {
							customStartFruit = null;
						}
					}

					if (customStartFruit == null) {
						customStartFruit = mainFruit;
					}

					cell2.fruit = customStartFruit;
				}
			}
		}
	}

	public void placePredefinedFruits()
	{
		Table table = this.algorithm.table;

		foreach (KeyValuePair<Point, Fruit> keyValuePair in this.core.extension_level_info.fruits) {
			Point key = keyValuePair.Key;
			Fruit value = keyValuePair.Value;
			Cell cell = table.getCell(key);

			if (Cell.canPlacePredefinedFruit(cell)) {
				cell.fruit = value;
				value.setConditionalType();
			}
		}

		foreach (CallbackVoid callback in this.algorithm.hooksPredefinedFruitsAdded) {
			callback();
		}
	}

	private void initDefaultFruitSpawnPoints()
	{
		Table table = this.algorithm.table;
		int num = table.height;

		for (Int32 i = 0; i < table.width; i++) {
			Cell cell = table.getCell2(i, num);
			Cell cell2 = table.getCell2(i, num - 1);

			if (cell2 != null && cell2.showable) {
				cell.fruitSpawn = true;
			}
		}
	}

	public void init(ShuffleMatch3Core newCore)
	{
		this.algorithm = newCore.algorithm;
		this.core = newCore;
		this.fruit_colors_int = new List<Int32>();

		foreach (int color in newCore.extension_level_info.fruitColors) {
			this.fruit_colors_int.Add(color);
		}

		this.initDefaultFruitSpawnPoints();
	}

	public String serializeTable()
	{
		JSONArray result = new JSONArray();

		this.algorithm.table.forEach(
			delegate(Cell cell, Point point) {
				if (cell != null && cell.fruit != null) {
					JSONArray jsonarray = new JSONArray();
					JSONArray jsonarray2 = new JSONArray();
					jsonarray2.root.Add((Object) point.x);
					jsonarray2.root.Add((Object) point.y);
					JSONArray jsonarray3 = Fruit.serializeText(cell.fruit);
					jsonarray.root.Add((Object) jsonarray2.root);
					jsonarray.root.Add((Object) jsonarray3.root);
					result.root.Add((Object) jsonarray.root);
				}
			});

		return result.ToString();
	}

	private readonly List<RandomFruitCreator> startFruitCreators = new List<RandomFruitCreator>();
	private readonly List<RandomFruitCreator> fallingFruitCreators = new List<RandomFruitCreator>();
	private List<Int32> fruit_colors_int;
	private Algorithm algorithm;
	private ShuffleMatch3Core core;
}
