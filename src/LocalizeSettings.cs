/*
 * A lazily created singleton holding the current language, English by default, and the offered
 * languages, Japanese then English.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizeSettings {
	
	//singletonのインスタンス
	private static LocalizeSettings instance = null;
	
	protected Language currentLanguage;
	protected List<Language> languageList;
 
	//コンストラクタ
	private LocalizeSettings() {
		
		Language[] languages = {Language.JP, Language.EN};
		this.currentLanguage = Language.EN;
		SetLanguages(languages);
	}

	//インスタンスを取得するメソッド
	public static LocalizeSettings GetInstance() {
		if (instance == null) {
			instance = new LocalizeSettings();
		}
		return instance;
	}

	/// <summary>
	/// Any value other than JP or EN falls back to "EN".
	/// </summary>
	public static string GetLanguageName(Language lang){
		switch( lang ){
		case Language.JP:
			return "JP";
		case Language.EN:
			return "EN";
		default:
			return "EN";
		}
	}

	private void SetLanguages(Language[] languages) {
		this.languageList = new List<Language>();
		foreach(Language lang in languages) {
			this.languageList.Add(lang);
		}
	}

	public Language CurrentLanguage {
		get { return this.currentLanguage; }
		set { this.currentLanguage = value; }
	}

	public List<Language> LanguageList {
		get { return this.languageList; }
	}
}
