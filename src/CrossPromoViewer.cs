/*
 * init loads a promoted game's big and small images into web sprites. It then creates a
 * CandyButton labelled with the translated "Play" that calls
 * IsPackageInstalled.openPackageOrInstall with the game's package.
 */
using UnityEngine;

public class CrossPromoViewer : MonoBehaviour {
	public WebSprite background;
	public WebSprite icon;
	public  ChildPrefab prefabButton;
	private CandyButton button;
	private PromoGame game;

	public void init(PromoGame promo_game){
		game = promo_game;
		background.spriteUrl = promo_game.bigIcon;
		icon.spriteUrl = promo_game.smallIcon;
		button = prefabButton.create<CandyButton>();
		button.buttonText= Translation._("Play");
		button.signalOnClick.AddListener(onPlayClick);
	}

	void onPlayClick(){
		IsPackageInstalled.openPackageOrInstall(game.package);
	}
}
