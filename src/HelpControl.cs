/*
 * Shows localized help pages one at a time and gates touch input. After a normal page change,
 * touch stays disabled and its image hidden for TOUCH_DISABLE_WAIT seconds, which Update checks
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpControl : MonoBehaviour {
	private const float TOUCH_DISABLE_WAIT	= 2.0f;

	public  GameObject[]	helpPageGos;
	public	Text[] 			helpPageTexts;
	public	Image			touchImage;

	private bool	isTouchEnable;

	int				page;
	float			startTime;

	/// <summary>
	/// Page slot i takes its text from pageKeys[i]. So helpPageGos can hold at most six entries,
	/// and helpPageTexts must be at least as long as helpPageGos.
	/// </summary>
	string[] pageKeys = {
		"Help1",	
		"Help2",	
		"Help3",
		"Help3_2",
		"Help4",
		"Help5"
	};

	// Use this for initialization
	void Start () {
	
		var lcd	= SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
		for(int i = 0; i < helpPageGos.Length; ++i) {
			helpPageGos[i].SetActive(false);
			helpPageTexts[i].text	= lcd.GetText(pageKeys[i]);
		}
		// A value of -1 means no page is shown.
		page	= -1;
	}

	public void ChangePage(int nextPage, bool isHelpMode = false) {
		// Pages are 1-based: page n shows helpPageGos[n - 1], and 0 or below hides the current
		// page without showing another. Asking for the current page returns here, so the touch
		// wait is not restarted.
		if(page == nextPage) {
			return;
		}

		if(page >= 1) {
			helpPageGos[page-1].SetActive(false);
		}

		if( nextPage >= 1) {
			helpPageGos[nextPage-1].SetActive(true);
		}

		page	= nextPage;

		if(!isHelpMode) {
			startTime	= Time.time;
			touchImage.gameObject.SetActive(false);
			isTouchEnable = false;
		}
		else {
			touchImage.gameObject.SetActive(true);
			isTouchEnable = true;
		}
	}

	public bool IsTouchEnable() {
		return isTouchEnable;
	}

	// Update is called once per frame
	void Update () {
		// startTime starts at 0, so before any ChangePage call touch turns on once Time.time
		// reaches 2 seconds.
		if( !isTouchEnable  && Time.time - startTime >=  TOUCH_DISABLE_WAIT) {
			touchImage.gameObject.SetActive(true);
			isTouchEnable = true;
		}
	}
}
