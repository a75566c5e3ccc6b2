/*
 * Runs the cat selection screen, a paged grid with one button per cat in catOrders. Cats found in
 * the helper's friends collection are shown in colour and can be clicked; the others appear as
 * black silhouettes that cannot be clicked. Open builds or refreshes the pages and buttons, then
 * shows a page and the info panel for the player's current cat. Clicking a button selects it by
 * the index in its name and refreshes the info panel and the page highlights. The choose button
 * passes the selected cat to StageMain. curPage stays -1 until the first Open, and that is what
 * makes the first call create the lists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CatMenu : MonoBehaviour {
	
	/// <summary>
	/// Each page holds 12 buttons laid out in 4 columns and 3 rows.
	/// </summary>
	const int PAGE_ITEM_NUM = 12;
	
	public StageMain stageMain;
	public GameObject itemPrefab;
	public Text titleText;
	public Text skillText;
	public Text friendsNumText;
	public Animator catAnimator;
	public Image listArea;
	public GameObject pageRootGo;
	public Button pageLeftButton;
	public Button pageRightButton;
	public Text pageText;
	public GameObject myCatBadgeGo;
	public Button chooseFormButton;
	public Text ChooseText;
	public RuntimeAnimatorController[] catAnimContollers;
	public Sprite[] catSprs;

	
	/// <summary>
	/// ItemObj is a struct, so a copy taken from itemList has to be written back after it is
	/// edited, as InnerListUpdate does.
	/// </summary>
	struct ItemObj
	{
		public Button btn;
		public GameDef.CatID catId;
		public bool bfriend;
	}

	List<ItemObj> itemList;
	List<GameObject> pageList;
	int curPage = -1;
	/// <summary>
	/// The index of the last page, not a count of pages.
	/// </summary>
	int pageMax;
	GameDef.CatID[] catOrders = new GameDef.CatID[] {
		GameDef.CatID.Mike,
		GameDef.CatID.Kuro,
		GameDef.CatID.Himarayan,
		GameDef.CatID.Shiro,
		GameDef.CatID.Kappa,
		GameDef.CatID.Chatora,
		GameDef.CatID.Sabatora,
		GameDef.CatID.Robo,
		GameDef.CatID.Shirokuro,
		GameDef.CatID.Gray,
	};

	void Start () {
	}
	
	public void Open() {
		if(curPage < 0) {
			pageList = new List<GameObject>();
			itemList = new List<ItemObj>();
		}
		
		curItemIdx = GetMyCatIdx();
		InnerListUpdate();
		EtcUpdate();
		int pg = curPage;
		if(pg < 0)
			pg = 0;
		PageUpdate(pg);
		InfoUpdate();
	}
	
	int GetMyCatIdx() {
		GameDef.CatID curCatId = (GameDef.CatID)SystemCommon.GetInstance().userGameData.playerData.myCatId;
		// If the player's cat id is not in catOrders, the first entry is used.
		int myCatIdx = 0;
		for(int i=0; i<catOrders.Length; i++) {
			if(curCatId == catOrders[i]) {
				myCatIdx = i;
				break;
			}
		}
		return myCatIdx;
	}
	
	void InnerListUpdate() {
		UserGameDataHelper helper = SystemCommon.GetInstance().ugdHelper;
		int curPageIdx = -1;
		GameObject curPageGo = null;
		for(int i=0; i<catOrders.Length; i++) {
			// Page containers and buttons are created only when missing and are reused on later
			// opens, so calling Open again duplicates neither.
			int pgidx = i/PAGE_ITEM_NUM;
			if(pgidx > curPageIdx) {
				// 新しいページ1を用意
				curPageIdx = pgidx;
				if(curPageIdx < pageList.Count) {
					curPageGo = pageList[curPageIdx];
				}else {
					curPageGo = new GameObject("page"+curPageIdx, typeof(RectTransform));
					curPageGo.transform.SetParent(listArea.transform);
					curPageGo.transform.localPosition = Vector3.zero;
					pageList.Add(curPageGo);
				}
			}
			int pgitm = i%PAGE_ITEM_NUM;
			ItemObj itmObj;
			if(i < itemList.Count) {
				itmObj = itemList[i];
			}else {
				itmObj = new ItemObj();
				itmObj.btn = GameObject.Instantiate(itemPrefab).GetComponent<Button>();
				itmObj.btn.transform.SetParent(curPageGo.transform);
				int px = pgitm%4;
				int py = pgitm/4;
				// Cell layout: x is -180, -60, 60 or 180 for columns 0 to 3, and y is 120, 0 or
				// -120 for rows 0 to 2. For example, item 5 is column 1, row 1, at (-60, 0).
				itmObj.btn.transform.localPosition = new Vector3(px*120+ -(120+60), py*-120 + 120, 0.0f);
				// OnClickListItem gets the index back from this name by dropping the four-letter
				// prefix.
				itmObj.btn.name = "item"+i;
				itmObj.btn.onClick.AddListener(OnClickListItem);
				
				itemList.Add (itmObj);
			}
			
			itmObj.catId = catOrders[i];
			
			itmObj.bfriend = helper.friends.ContainsKey((int)itmObj.catId);
			Image img = itmObj.btn.transform.GetChild(0).GetComponent<Image>();
			// Sprites, like the animator controllers in InfoUpdate, are indexed by the CatID value
			// minus one.
			img.sprite = catSprs[(int)itmObj.catId-1];
			if(itmObj.bfriend) {
				img.color = new Color32(255,255,255,255);
				itmObj.btn.interactable = true;
			}else {
				img.color = new Color32(0,0,0,255);
				itmObj.btn.interactable = false;
			}
			
			itemList[i] = itmObj;
		}
		// With the 10 entries in catOrders this gives 0, and PageUpdate then hides the page
		// controls.
		pageMax = itemList.Count/PAGE_ITEM_NUM;
	}
	
	void EtcUpdate() {
		LocalizeDictionary locDic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
		titleText.text = locDic.GetText("MenuCatTitle");
	}
	
	void PageUpdate(int nextPage) {
		// オレのいるページを示すマーク表示と、ページ調整ボタン
		if(pageMax >= 1) {
			pageRootGo.SetActive (true);
			// Shown 1-based: page 0 with a pageMax of 1 reads 1/2.
			pageText.text = (nextPage+1).ToString() + "/" + (pageMax+1).ToString();
			if(nextPage <= 0)
				pageLeftButton.interactable = false;
			else
				pageLeftButton.interactable = true;
			if(nextPage >= pageMax)
				pageRightButton.interactable = false;
			else
				pageRightButton.interactable = true;
		}else {
			pageRootGo.SetActive (false);
		}
	
		// ページ表示切り替え
		if(curPage != nextPage) {
			// On the first display every page is set so that only nextPage is active; after that
			// only the old and new pages are toggled.
			if(curPage >= 0) {
				pageList[curPage].SetActive(false);
				pageList[nextPage].SetActive(true);
			}else {
				for(int i=0; i<pageList.Count; i++) {
					pageList[i].SetActive(i==nextPage);
				}
			}
		}
		
		// 選択中のキャラクター絵の背景色と、自分のキャラを示す緑枠を最新に変更する
		int mycatidx = GetMyCatIdx();
		int iStart = nextPage * PAGE_ITEM_NUM;
		int iEnd = iStart+PAGE_ITEM_NUM-1;
		if(iEnd >= itemList.Count)
			iEnd = itemList.Count-1;
		for(int i=iStart; i<=iEnd; i++) {
			ItemObj itmObj = itemList[i];
			Image img = itmObj.btn.GetComponent <Image>();
			if(i == curItemIdx)
				img.color = new Color32(43,194,226,255);
			else
				img.color = new Color32(154,89,28,255);
		}
		// The badge marking the player's own cat is placed 45 units up and right of its cell, and
		// only when that cat is on the page being shown.
		if(mycatidx/PAGE_ITEM_NUM == nextPage) {
			int px = mycatidx%4;
			int py = mycatidx/4;
			myCatBadgeGo.transform.position = listArea.transform.position
				+ new Vector3(px*120+ -(120+60)+45, py*-120 + 120+45, 0.0f);
			myCatBadgeGo.SetActive(true);
		}else {
			myCatBadgeGo.SetActive(false);
		}
		// Updated last because the page switch above compares against the previous page.
		curPage = nextPage;
	}

	int curItemIdx = -1;
	void InfoUpdate() {
		SystemCommon sysCommon = SystemCommon.GetInstance();
		LocalizeDictionary locDic = sysCommon.lclMng.GetLocalizeDictionary("textData");
		UserGameDataHelper ugdHelper = sysCommon.ugdHelper;
		skillText.text = locDic.GetText("Skill")+": "+sysCommon.userGameData.playerData.nekoLevel.ToString();
		friendsNumText.text = locDic.GetText("Friends")+": "+(ugdHelper.friends.Count-1).ToString();
		ChooseText.text = locDic.GetText("ChooseMyForm");
		if(curItemIdx >= 0) {
			catAnimator.runtimeAnimatorController = catAnimContollers[(int)itemList[curItemIdx].catId - 1];
			// If the selected cat is the current form, the greeting animation plays and the choose
			// button is disabled; any other cat plays the sitting animation and can be chosen.
			if(sysCommon.userGameData.playerData.myCatId == (int)itemList[curItemIdx].catId) {
				catAnimator.Play("eventHello");
				chooseFormButton.interactable = false;
			} else {
				catAnimator.Play("sitting");
				chooseFormButton.interactable = true;
			}
		}
	}

	public void OnClickMenu() {
		stageMain.systemSESource.PlayOneShot(stageMain.seOk);
		stageMain.MenuOpen ();
	}
	
	public void OnClickHome() {
		stageMain.systemSESource.PlayOneShot(stageMain.seOk);
		stageMain.SetDirectorMode(StageMain.DirectorMode.Play);
	}
	
	public void OnClickPageDown() {
		// PageUpdate also disables the page buttons at either end; these checks keep a direct call
		// in range.
		if(curPage == 0)
			return;
		stageMain.systemSESource.PlayOneShot(stageMain.seOk);
		PageUpdate(curPage-1);
	}
	
	public void OnClickPageUp() {
		if(curPage == pageMax)
			return;
		stageMain.systemSESource.PlayOneShot(stageMain.seOk);
		PageUpdate(curPage+1);
	}
	
	public void OnClickListItem() {
		stageMain.systemSESource.PlayOneShot(stageMain.seOk);
		
		EventSystem current = EventSystem.current;
		// The clicked button must be the EventSystem's selected object; a name such as item7
		// yields index 7.
		string itemName = current.currentSelectedGameObject.name.Substring(4);
		int itemIdx = int.Parse(itemName);

		curItemIdx = itemIdx;
		InfoUpdate();
		PageUpdate(curPage);
	}
	
	public void OnClickChooseForm() {
		stageMain.systemSESource.PlayOneShot(stageMain.seOk);
		// After the change, InfoUpdate disables the choose button and PageUpdate moves the badge
		// to the new cat.
		stageMain.ChangeMyCat(itemList[curItemIdx].catId);
		InfoUpdate();
		PageUpdate(curPage);
	}
}
