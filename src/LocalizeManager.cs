/*
 * Keeps localized dictionaries keyed by a language-prefixed resource path. LoadLocalizeDictionary
 * starts a load and queues it, Update polls the queue and parses finished loads, and lookups
 * rebuild the path from the current language. loadingList is created in Start, so loads must come
 * after Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizeManager : MonoBehaviour {

	protected Dictionary<string, LocalizeDictionary> dicList;

	protected List<LocalizeDictionary> loadingList;

	void Start () {
		this.loadingList = new List<LocalizeDictionary>();

	}
	
	// Update is called once per frame
	void Update () {
		// Finished entries are removed after the loop because changing a List during foreach
		// throws.
		List<LocalizeDictionary> removeList = new List<LocalizeDictionary>();
		foreach (LocalizeDictionary dic in loadingList) {
			if( dic.Operation.isDone ){
				dic.LoadFinish();
				removeList.Add(dic);
			}
		}
		foreach (LocalizeDictionary dic in removeList) {
			loadingList.Remove(dic);
		}

	}

	/// <summary>
	/// True once every queued load has completed, including failed ones.
	/// </summary>
	public bool IsLoadedAll(){
		return (loadingList.Count == 0);
	}

	protected static string GetDictionaryKey( string textAsset ){
		return textAsset;
	
	}

	public void LoadLocalizeDictionary( string textAsset ){
		Language lang = LocalizeSettings.GetInstance().CurrentLanguage;
		// Example: with English current, "textData" becomes "en/textData".
		textAsset = LocalizeSettings.GetLanguageName(lang).ToLower() + "/" + textAsset;

		if (dicList == null) {
			dicList = new Dictionary<string, LocalizeDictionary>();
		}

		LocalizeDictionary dic = new LocalizeDictionary();
		dic.Load(textAsset);
		// Dictionary.Add throws if the same path is loaded twice without an unload.
		dicList.Add(LocalizeManager.GetDictionaryKey(textAsset), dic);

		loadingList.Add(dic);
	}

	public void UnloadLocalizeDictionary( string textAsset ){
		Language lang = LocalizeSettings.GetInstance().CurrentLanguage;
		textAsset = LocalizeSettings.GetLanguageName(lang).ToLower() + "/" + textAsset;
		string key = LocalizeManager.GetDictionaryKey(textAsset);

		dicList.Remove(key);
	}

	/// <summary>
	/// The key uses the language current at lookup time, so switching language after loading finds
	/// no entry and the indexer throws.
	/// </summary>
	public LocalizeDictionary GetLocalizeDictionary( string textAsset ){
		Language lang = LocalizeSettings.GetInstance().CurrentLanguage;
		textAsset = LocalizeSettings.GetLanguageName(lang).ToLower() + "/" + textAsset;
		return dicList[LocalizeManager.GetDictionaryKey(textAsset)];
	}

	public bool IsLoadedLocalizeDictionary(string textAsset ){
		return GetLocalizeDictionary(textAsset).IsLoaded();
	}
}
