/*
 * Owns the level's fruit colours and creates fruits, both for the start fill and for spawn cells
 * as others fall; the start fill picks colours that avoid ready-made matches. Registered creator
 * callbacks can replace the default fruit at start or when falling, and the first non-null result
 * wins. init must run before filling, since it loads the colour list and marks spawn cells.
 * serializeTable dumps every fruit with its position.
 */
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

	/// <summary>
	/// Adds at most one colour: the first entry of possible_colors not already in use, scanning in
	/// list order.
	/// </summary>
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

	/// <summary>
	/// Creators are tried in registration order; a null return passes to the next, and null comes
	/// back when none produce a fruit.
	/// </summary>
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
		int randomColor = URandom.getArrayRandomElement<int>(this.fruit_colors_int);
		return new Fruit(this.algorithm.NextID, randomColor, fruit_type, line_direction);
	}

	/// <summary>
	/// Priority: a non-spawn cell gives null, and solver simulation gives a placeholder of colour 0
	/// and type 0. After that come the custom creator registered for this point, then the general
	/// falling creators, and finally a random-colour type 1 fruit.
	/// </summary>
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
		Cell cell = this.algorithm.table.getCell2(x, y);
		return Cell.getCellColor(cell);
	}

	/// <summary>
	/// Predefined fruits go first so the colour checks below see them; the scan runs column by
	/// column from x = 0, y = 0, so neighbours at lower x and y are already filled.
	/// </summary>
	public void fillTableOnStart()
	{
		this.placePredefinedFruits();
		Table table = this.algorithm.table;
		List<Int32> forbiddenColors = new List<Int32>();
		List<Int32> allowedColors = new List<Int32>();

		for (Int32 x = 0; x < table.width; x++) {
			for (Int32 y = 0; y < table.height; y++) {
				Cell cell = table.getCell2(x, y);

				if (Cell.canPlaceStartFruit(cell)) {
					Int32 rowColor1 = this.getColor(x - 1, y);
					Int32 rowColor2 = this.getColor(x - 2, y);
					Int32 columnColor1 = this.getColor(x, y - 1);
					Int32 columnColor2 = this.getColor(x, y - 2);
					Int32 diagonalColor = this.getColor(x - 1, y - 1);
					forbiddenColors.Clear();

					// A colour is forbidden when the cells at y - 1 and y - 2 share it, or when
					// the cells at x - 1 and x - 2 share it. It is also forbidden when the
					// diagonal (x - 1, y - 1) matches both direct neighbours, which would close a
					// 2x2 square. Only positive colours count. Example: (x - 1, y) and (x - 2, y)
					// both colour 3 forbid 3 here.
					if (columnColor2 > 0 && columnColor2 == columnColor1) {
						forbiddenColors.Add(columnColor2);
					}

					if (rowColor2 > 0 && rowColor2 == rowColor1) {
						forbiddenColors.Add(rowColor2);
					}

					if (diagonalColor > 0 && diagonalColor == rowColor1 && diagonalColor == columnColor1) {
						forbiddenColors.Add(diagonalColor);
					}

					allowedColors.Clear();

					foreach (Int32 fruitColor in this.fruit_colors_int) {
						if (!forbiddenColors.Contains(fruitColor)) {
							allowedColors.Add(fruitColor);
						}
					}

					Int32 randomColor = URandom.getArrayRandomElement(allowedColors);

					Fruit mainFruit = new Fruit(this.algorithm.NextID, randomColor, 1, 0);

					// The safe default sits in the cell while start creators run and remains if
					// none return a fruit.
					cell.fruit = mainFruit;
					Fruit customStartFruit =
						this.createOtherFruit(this.startFruitCreators, new Point(x, y));

					// A custom fruit whose colour is forbidden is dropped in favour of the
					// default; a custom fruit without colour is kept as is.
					if (customStartFruit != null && Fruit.hasColor(customStartFruit)) {
						Int32 customColor = Fruit.getColor(customStartFruit);

						if (forbiddenColors.Contains(customColor)) {
							customStartFruit = null;
						}
					}

					if (customStartFruit == null) {
						customStartFruit = mainFruit;
					}

					cell.fruit = customStartFruit;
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

		// Hooks run once after all predefined fruits, including when some were skipped because
		// their cell refused them.
		foreach (CallbackVoid callback in this.algorithm.hooksPredefinedFruitsAdded) {
			callback();
		}
	}

	private void initDefaultFruitSpawnPoints()
	{
		Table table = this.algorithm.table;
		// Spawn cells live in row y = table.height, just past the last row; a column gets one only
		// when its top cell (height - 1) exists and is showable.
		int spawnRow = table.height;

		for (Int32 i = 0; i < table.width; i++) {
			Cell cell = table.getCell2(i, spawnRow);
			Cell lastRowCell = table.getCell2(i, spawnRow - 1);

			if (lastRowCell != null && lastRowCell.showable) {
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
				// Each entry is [[x, y], fruitData]; cells without a fruit are skipped.
				if (cell != null && cell.fruit != null) {
					JSONArray cellArray = new JSONArray();
					JSONArray pointArray = new JSONArray();
					pointArray.root.Add((Object) point.x);
					pointArray.root.Add((Object) point.y);
					JSONArray fruitArray = Fruit.serializeText(cell.fruit);
					cellArray.root.Add((Object) pointArray.root);
					cellArray.root.Add((Object) fruitArray.root);
					result.root.Add((Object) cellArray.root);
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
