/*
 * Picks the app language once and passes it to Localization, which then serves translated strings
 * by key. The setters supply the supported list and the synonym map, and init must come after them
 * because it reads the list. The chosen code comes from a saved preference or else from the system
 * language, and is then narrowed, mapped or defaulted. A shared Instance holds this state, and
 * static helpers look up text and fill in named placeholders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Translation {

    private List<string> _supported_languages = null;
    private Dictionary<string, string> _language_synonyms = null;
    private string _lang = null;
    private bool _init_done = false;

    public string defaultLanguage = "en";

    public Translation() {
    }

    public void setSupportedLanguages(List<string> supported_languages) {
        this._supported_languages = supported_languages;
    }

    public void setLanguageSynonims(Dictionary<string, string> language_synonyms) {
        this._language_synonyms = language_synonyms;
    }

    public string language {
        get {
            return this._lang;
        }
    }

    /// <summary>
    /// Does its work only on the first call, until resetLanguage clears the flag. For example,
    /// "pt_BR" becomes "pt" if "pt" is supported. An unsupported code found in the synonym map is
    /// replaced by its mapped value, which is not checked against the list. Anything else falls
    /// back to defaultLanguage.
    /// </summary>
    public void init() {
        if (this._init_done) return;
        this._init_done = true;
        string availableLang = getDeviceLanguague();
        if (availableLang != null && this._supported_languages.Contains(availableLang.Substring(0, 2))) {
            availableLang = availableLang.Substring(0, 2);
        }
        if (!this._supported_languages.Contains(availableLang)) {
            if (availableLang != null && this._language_synonyms != null && this._language_synonyms.ContainsKey(availableLang)) {
                availableLang = this._language_synonyms[availableLang];
            } else {
                availableLang = this.defaultLanguage;
            }
        }
        this._lang = availableLang;
        Localization.language = this._lang;
    }

    private static Translation instance = null;
    public static Translation Instance {
        get {
            if (instance == null)
                instance = new Translation();
            return instance;
        }
    }

    // support methods
    public static string _(string key) {
        return Localization.Get(key, true);
    }

    /// <summary>
    /// Replaces each "{key}" placeholder with its value, so "{count} left" with count→"3" gives "3
    /// left".
    /// </summary>
    public static string _(string key, Dictionary<string, string> values) {
        string translation = _(key);
        foreach (KeyValuePair<string, string> pair in values) {
            translation = translation.Replace("{" + pair.Key + "}", pair.Value);
        }
        return translation;
    }

    public static void saveLanguage(string code) {
        PlayerPrefs.SetString("uc_lang", code);
    }

    // reset to allow debug from editor after changing saved language
    public static void resetLanguage() {
        Translation.Instance._init_done = false;
        Translation.Instance.init();
    }

    // local methods
    private string getDeviceLanguague() {
        // A saved code of two or more characters overrides the system language.
        string lang = PlayerPrefs.GetString("uc_lang", string.Empty);
        if (lang.Length >= 2) return lang;
        switch (Application.systemLanguage) {
            case SystemLanguage.ChineseSimplified:
                return "zh_CN";
            case SystemLanguage.ChineseTraditional:
                return "zh_TW";
            case SystemLanguage.Chinese:
                return "zh";
            default:
                return PreciseLocale.GetLanguage();
        }
    }
}
