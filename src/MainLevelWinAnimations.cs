/// <summary>
/// Starts the win animation by showing end-level coins on the scene panel.
/// </summary>
public class MainLevelWinAnimations : IWinLevelAnimations {

	public MainLevelWinAnimations() {
	}

	public void startLevelWinAnimation(LevelScene scene) {
		scene.panel.showLevelEndCoins(GameScene.NextDepth, scene.panel.girlEndLevel);
	}
}
