/*
 * Loads a comma-separated key/value text resource asynchronously. Load starts the request;
 * LoadFinish, called once it is done, parses it for GetText.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizeDictionary {

	protected string m_TextAsset;
	protected ResourceRequest operation;
	protected Dictionary<string, string> dic;
	
	public LocalizeDictionary() {
		
	}

	public void Load( string textAsset ){
		m_TextAsset = textAsset;
		operation = Resources.LoadAsync(textAsset, typeof(TextAsset));
	}

	public void LoadFinish(){
		TextAsset textAsset = operation.asset as TextAsset;
		// On failure dic stays null, so IsLoaded stays false.
		if (textAsset == null) {
			Debug.LogError("Load failed. " + m_TextAsset);
			return;
		}

		// The format is a count N followed by N key,value pairs, with '$' standing for a comma.
		// Example: "2,a,x$y,b,z" gives a → "x,y" and b → "z".
		string[] keyValues = textAsset.text.Split(","[0]);
		int num = int.Parse(keyValues[0]);
		dic = new Dictionary<string, string>(num);
		for (int i = 0; i < num; i++) {
			dic.Add(keyValues[i * 2 + 1], keyValues[i * 2 + 2].Replace('$', ','));
		}
	}

	public bool IsLoaded(){
		return (dic != null);
	}

	public string GetText(string key) {
		return dic[key];
	} 

	public ResourceRequest Operation{
		get{ return operation; }
	}
}
