/*
 * A language choice button that shows a check mark. On Start, the button whose enum name matches
 * the active translation language shows its mark and becomes the shared static current selection.
 * A click hides the previous selection's mark, marks this button, saves and resets the language,
 * then reopens the level selection scene.
 */
using UnityEngine;

public class OneLanguageButton : MonoBehaviour {
	public static OneLanguageButton currentLanguage = null;
	public enum Language { en, ru,  de, es, pt, it, fr, ja, zh_CN };
	public UI2DSprite checkMark;
	public Language languageToSet = Language.en;

	// Use this for initialization
	void Start () {
		GetComponent<GGButton>().signalOnClick.AddListener(onChooseLanguage);
		// The enum member name is used as the language code, so Language.zh_CN is compared as the
		// string "zh_CN".
		if(Translation.Instance.language.Equals(languageToSet.ToString())) {
			showChechMark();
		}
	}
	
	public void hideChechMark() {
		checkMark.gameObject.SetActive(false);
	}

	public void showChechMark() {
		checkMark.gameObject.SetActive(true);
		// Only one instance is held in the static field, so the last button to show its mark is
		// the one a later click will unmark.
		setCurrentThis();
	}

	private void onChooseLanguage() {
		currentLanguage.hideChechMark();
		showChechMark();
		string lang = languageToSet.ToString();
		Translation.saveLanguage(lang);
		Translation.resetLanguage();			
		LevelManager.Instance.openChooseLevelScene(new ChooseLevelScene.Params());
	}

	private void setCurrentThis () {
		currentLanguage = this;
	}
}
