/*
 * Builds one level from its JSON object. The constructor stores the object and runs every level
 * reader that FeatureManager returns, then reads the task list and asks each non-null cell to
 * update its constraints. This class never assigns table itself, so a reader must set it before
 * that final pass. Extension slots keyed by process-wide IDs let other code attach lazily created
 * data to each level.
 */
using System;
using System.Collections.Generic;

public class LevelInfo {

	public int levelId;
	public string version;
	public Table table;

	public int starScore1, starScore2, starScore3;

	public int moves;

	public string background = null;


	public readonly int collectionId;

	public AimList tasks;
	private readonly JSONObject level_info;

	private readonly Dictionary<int, System.Object> extensionInfo = new Dictionary<int, System.Object>();

	public LevelInfo(int level_id, JSONObject level_info, int collectionId) {
		this.levelId = level_id;
		this.collectionId = collectionId;
		this.level_info = level_info;

		initFromJson();
	}

	/// <summary>
	/// The counter is static and shared by all levels, so each caller gets a distinct slot ID.
	/// </summary>
	static int ExtensionID = 0;
	public static int getExtensionID() {
		int result = ExtensionID;
		ExtensionID++;
		return result;
	}

	public T getExtensionInfo<T>(int id) where T : class, new() {
		// The object is created on first access; requesting another type under the same ID makes
		// the cast return null.
		if (!extensionInfo.ContainsKey(id)) {
			extensionInfo[id] = new T();
		}
		return extensionInfo[id] as T;
	}

	public bool hasExtensionInfo(int id) {
		return extensionInfo.ContainsKey(id);
	}



	private int _NextID = 1;
	public int getNextTextureId() {
		return _NextID++;
	}



	public LevelInfo clone() {
		// The clone re-runs the constructor on the same JSON, so all readers run again and only
		// moves is carried over from this instance.
		return new LevelInfo(levelId, level_info, collectionId) {
			moves = this.moves
		};
	}

	private void initFromJson() {
		if (level_info.hasKey("version")) {
			version = level_info.getString("version");
		}

		List<LevelReader> readers = FeatureManager.Instance.getLevelReaders();
		foreach (var reader in readers) {
			reader.Invoke(this, level_info);
		}

		JSONObject obj = level_info.getObject("tasks");
		if (obj != null) {
			this.tasks = JSONObject.read<AimList>(level_info.getObject("tasks"));
		} else {//FOR THE OLD JSON FORMAT
			// Without a "tasks" object, tasks stays null.
			UnityEngine.Debug.LogWarning("(Not Supported)LevelFormat is OLD=" + levelId);
		}

		//table connections init
		table.forEach((cell, point) => {
			if (cell != null) {
				cell.updateCellConstrains();
			}
		});
	}

	private delegate void CellIterator(Cell cell, JSONArray arg_arr, Point point);
	public delegate void CellIteratorInt(Cell cell, int arg, Point point);
	public delegate void CellIteratorVoid(Cell cell, Point point);

	/// <summary>
	/// Each entry is an array whose first element is [x, y]; cells that are not showable are
	/// skipped. Example: [[3,5],2] through iterateCellsInt calls fn(cell at (3,5), 2, (3,5)).
	/// </summary>
	private void iterateCells(JSONArray arr, CellIterator fn) {
		if (arr == null) {
			return;
		}

		for (int i = 0; i < arr.Count; i++) {
			JSONArray f = arr.getArray(i);
			JSONArray point_arr = f.getArray(0);
			int x = point_arr.getInt(0);
			int y = point_arr.getInt(1);
			Cell cell = table.getCell2(x, y);

			if (cell.showable) {
				fn(cell, f, new Point(x, y));
			}
		}
	}

	public void iterateCellsInt(JSONArray arr, CellIteratorInt fn) {
		this.iterateCells(arr, (cell, arg_arr, point) => {
			fn(cell, arg_arr.getInt(1), point);
		});
	}
}
