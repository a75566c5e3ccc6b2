/*
 * Drives the menu's ad present button every frame. The button unlocks when the saved time of the
 * last ad present is at least AD_PRESENT_DURATION seconds old and the player's data allow it;
 * otherwise a countdown is shown. bAdPresentEnable remembers the current state, so the button
 * visuals change only on a transition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class GameMenu : MonoBehaviour {
	public StageMain	stageMain;
	public Button		menuAdPresentButton;
	public Image		menuAdPresentBoxImage;
	public Image		menuAdPresentAdmage;
	public Text			menuAdPresentText;

	bool				bAdPresentEnable;

	// Use this for initialization
	void Start () {
		// Starts locked and dimmed so that the first AdPresentUpdate decides the state from saved
		// data.
		menuAdPresentBoxImage.color = new Color(0,0,0,1);
		menuAdPresentAdmage.gameObject.SetActive(false);
		menuAdPresentButton.interactable	= false;
		bAdPresentEnable	= false;
	}
	
	public void AdPresentUpdate() {
		var ud				= SystemCommon.GetInstance().userGameData;
		// Requires bHightension to be false, no lottery bonus to be showing, and hightensionCount
		// to be above zero.
		bool	bEnable		= (!ud.playerData.bHightension && 
							   !SystemCommon.GetInstance().lottery.IsAppearedBonus() &&
							   ud.playerData.hightensionCount > 0);

		// The timestamp is stored in DateTime.ToBinary form, and elapsed time is measured against
		// the local DateTime.Now.
		System.DateTime	lastTime	= System.DateTime.FromBinary(ud.playerData.latestAdPresentDateBin);
		System.TimeSpan ts			= System.DateTime.Now.Subtract(lastTime);
		double			passedSec	= ts.TotalSeconds;

		if(bAdPresentEnable) {
			if(passedSec < GameDef.AD_PRESENT_DURATION  ||  !bEnable) {
				menuAdPresentBoxImage.color = new Color(0, 0, 0, 1);
				menuAdPresentAdmage.gameObject.SetActive(false);
				menuAdPresentButton.interactable	= false;
				bAdPresentEnable	= false;
			}
		}
		if(!bAdPresentEnable) {
			if (passedSec >= GameDef.AD_PRESENT_DURATION  &&  bEnable ) {
				menuAdPresentBoxImage.color = new Color(1, 1, 1, 1);
				menuAdPresentAdmage.gameObject.SetActive(true);
				menuAdPresentButton.interactable	= true;
				bAdPresentEnable	= true;
			}
		}

		if(bAdPresentEnable) {
			// SetActive is called only when the visible state actually differs.
			if(menuAdPresentText.gameObject.activeSelf) {
				menuAdPresentText.gameObject.SetActive(false);
			}
		}
		else {
			if(!menuAdPresentText.gameObject.activeSelf) {
				menuAdPresentText.gameObject.SetActive(true);
			}
			// The countdown is the full duration minus the elapsed time, clamped at zero and
			// printed through a DateTime offset. For example, 3600 s elapsed leaves 7200 s and
			// shows 02:00:00. If the time is up but bEnable is false, it shows 00:00:00.
			System.TimeSpan timeLeft	= new System.TimeSpan(0, 0, (int)(GameDef.AD_PRESENT_DURATION)).Subtract(ts);
			if(timeLeft.TotalSeconds < 0) { timeLeft = new System.TimeSpan(0); }
			menuAdPresentText.text	= new System.DateTime(0).Add(timeLeft).ToString("HH:mm:ss");
		}
	}
	// Update is called once per frame
	void Update () {
		AdPresentUpdate();
	}
}
