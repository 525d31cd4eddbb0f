/*
 * A popup holding the language buttons. Start sets the translated title, createPopUp opens the
 * prefab, and waitAndHide closes the popup after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sources.PopUps.LanguageSettingPopUp {
	public class LanguageSettingPopUp : PopUp {
		//config
		[Header("LanguageSettingPopUp config")]
		public OneLanguageButton defaultLanguage;
		
		// Use this for initialization
		void Start () {
			title = Translation._("Language");
		}
		
		public static void createPopUp(GameScene parent) {
			openPopUp(parent, "LanguageSettingPopUp", delegate(LanguageSettingPopUp popup) {
				popup.init();
			});
		}

		/// <summary>
		/// Must run as a coroutine. It waits the given seconds of scaled game time, then starts
		/// hiding the popup.
		/// </summary>
		public IEnumerator waitAndHide (float time) {
			yield return new WaitForSeconds(time);
			hideInitiated();
		}

		private void init() {

		}
	}
}
