/*
 * Supplies main-level presentation for a LevelInfo. The constructor registers the level background
 * and a collection icon with its own ResourceHolder, builds the pop-up title from the level ID and
 * LevelManager's hard-level check, and sends win, quit and lose to end-level screens with fixed
 * outcome types. The holder only records file names here, so the sprite getters return null until
 * the holder from getResourcesHolder is loaded. A null levelInfo leaves both names null and the
 * displayed ID at -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainLevelInfoExtra : ILevelInfoExtra {
	private const string PATH_TO_COLLECTION_ICON = "res/Levels/flags/col-";

	private readonly MainLevelWinAnimations mainLevelWinAnimations;
	private readonly ResourceHolder resourceHolder;
	private readonly string levelBackgroundName;
	private readonly string collectionIconName;


	public MainLevelInfoExtra(LevelInfo levelInfo) {
		this.levelInfo = levelInfo;
		this.resourceHolder = new ResourceHolder();
		this.mainLevelWinAnimations = new MainLevelWinAnimations();

		if (levelInfo != null) {
			this.levelBackgroundName = levelInfo.background;
			// Example: collectionId 3 gives "res/Levels/flags/col-3.png"; ResourceHolder strips
			// the extension when loading.
			this.collectionIconName = PATH_TO_COLLECTION_ICON + levelInfo.collectionId + ".png";
			resourceHolder.addFile(levelBackgroundName);
			resourceHolder.addFile(collectionIconName);
		}
	}

	public LevelInfo levelInfo {
		get;
		private set;
	}

	public bool canBeHard() {
		return true;
	}

	public string getLevelPopUpTitle() {
		bool hard = LevelManager.Instance.isHardLevel(this);
		if (hard) {
			// The {count} placeholder takes the displayed level ID, which is -1 without level
			// info.
			return Translation._("Hard Level {count}", new Dictionary<string, string> {
					{ "count", getDisplayedLevelId().ToString() }
				});
		}
		return Translation._("Level {count}", new Dictionary<string, string> {
				{ "count", getDisplayedLevelId().ToString() }
			});
	}

	public bool isMainLevel() {
		return true;
	}

	public int getDisplayedLevelId() {
		if (levelInfo != null) {
			return levelInfo.levelId;
		}
		return -1;
	}

	public Sprite getLevelBackground() {
		return resourceHolder.getTexture(levelBackgroundName);
	}
	public Sprite getCollectionIcon() {
		return resourceHolder.getTexture(collectionIconName);
	}

	public ResourceHolder getResourcesHolder() {
		return resourceHolder;
	}

	public void openNextSceneOnWin(LevelScene scene, int score) {
		scene.openEndLevel(LevelEndType.WinLevel, score);
	}

	public void openNextSceneOnQuit(LevelScene scene) {
		// Quit and lose both report a score of 0.
		scene.openEndLevel(LevelEndType.Quit, 0);
	}

	public void openNextSceneOnLose(LevelScene scene) {
		scene.openEndLevel(LevelEndType.LoseLevel, 0);
	}


	public IWinLevelAnimations getWinLevelAnimation() {
		return mainLevelWinAnimations;
	}

	public ILoseLevelPopUpDecorator getLoseLevelPopUpDecorator() {
		// Each call returns a new decorator, while the win animation object is shared.
		return new MainLevelLosePopUpDecorator();
	}

	public ILevelPopUpDecorator getLevelPopUpDecorator() {
		return new MainLevelPopUpDecorator();
	}
}
