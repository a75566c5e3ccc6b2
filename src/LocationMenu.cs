/*
 * Shows a paged grid of 21 location buttons built from visit counts. Open creates pages and
 * buttons once, refreshes counts, selects the first visited item if none is selected, then draws
 * the page and the selected location's name, count and picture. A click parses the index back from
 * the button name, redraws, and restarts a coroutine that fades the BGM over to the location's
 * track. Item index idx maps to trip ID idx+1 and to index idx in tripNameKey and locationImages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// 訪問場所メニュー
public class LocationMenu : MonoBehaviour {

	// リスト部に表示できる項目の最大数
	private const int PAGE_ITEM_NUM = 12;

	// ステージビューのメインライン
	public StageMain stageMain;
	// 旅行のデータ
	public TripControl tripControl;

	// 項目ボタンのプレハブへの参照
	public GameObject itemPrefab;

	// タイトル表示のテキスト
	public Text titleText;
	// 場所の名前表示のテキスト
	public Text locationNameText;
	// 訪問回数のテキスト
	public Text visitNumText;
	// 項目リエリア
	public Image listArea;
	// ページ表示する時のルートオブジェクト
	public GameObject pageRootGo;
	// ページ戻しボタン
	public Button pageLeftButton;
	// ページ送りボタン
	public Button pageRightButton;
	// ページ表示のテキスト
	public Text pageText;

	// 場所の絵の配列
	public RawImage[] locationImages;

	// ページオブジェクトへの参照のリスト
	private List<GameObject> pageList;
	// ページは0から数えて何ページ分あるか
	private int pageMax;
	// リストに並んでいる項目
	private struct ItemObj {
		public Button btn;
		public GameDef.TripID tripId;
		public int visitNum;
	}
	private List<ItemObj> itemList;

	// 現在表示しているページ
	private int curPage = -1;
	// 現在選択している項目
	private int curItemIdx = -1;

	// BGMの変更に時間をかける為のコルーチンへの参照
	private Coroutine soundProc;

	void Start () {
	}

	// このメニューを開く
	public void Open() {
		if (curPage < 0) {
			pageList = new List<GameObject>();
			itemList = new List<ItemObj>();
		}

		InnerListUpdate();

		if (curItemIdx < 0) {
			// 最初に見つかった値1以上の項目を選択する
			for (int idx = 0; idx < itemList.Count; idx++) {
				// Only visited items qualify, since unvisited buttons are disabled.
				if (itemList [idx].visitNum > 0) {
					curItemIdx = idx;
					break;
				}
			}
		}

		// Hide every picture; InfoUpdate then shows only the selected one.
		for (int idx = 0; idx < locationImages.Length; idx++) {
			locationImages [idx].gameObject.SetActive(false);
		}

		EtcUpdate();

		int nextPage;
		if (curPage >= 0) {
			// データ再描画
			nextPage = curPage;
		} else {
			nextPage = 0;
		}
		PageUpdate(nextPage);

		InfoUpdate();
	}

	// 場所の訪問回数データからの内部リストの更新
	private void InnerListUpdate() {
		UserGameDataHelper ugdHelper = SystemCommon.GetInstance().ugdHelper;
		int pageIdx = -1;
		GameObject go = null;

		// Items 0–20, 21 in all, split into pages of 12: page 0 holds 0–11 and page 1 holds 12–20.
		for (int idx = 0; idx <= 20; idx++) {
			if (idx / PAGE_ITEM_NUM > pageIdx) {
				pageIdx = idx / PAGE_ITEM_NUM;
				// Objects are created only while the lists are still short, which happens on the
				// first Open; later calls just refresh them.
				if (pageIdx < pageList.Count) {
					go = pageList [pageIdx];
				} else {
					// 最初の1回だけ行われるページ項目の配置計算
					go = new GameObject("page" + pageIdx.ToString(), typeof(RectTransform));
					go.transform.SetParent(listArea.transform);
					go.transform.localPosition = Vector3.zero;
					pageList.Add(go);
				}
			}

			// このページの何番目か
			int i = idx % PAGE_ITEM_NUM;

			ItemObj itemObj;
			if (idx < itemList.Count) {
				itemObj = itemList [idx];
			} else {
				// 最初の1回だけ項目ボタンの生成
				itemObj = new ItemObj();
				itemObj.btn = GameObject.Instantiate(itemPrefab).GetComponent<Button>();
				itemObj.btn.transform.SetParent(go.transform);
				// Four columns by three rows: x is -180, -60, 60 or 180 and y is 120, 0 or -120.
				// For example, i 5 sits at (-60, 0).
				int x = i % 4;
				int y = i / 4;
				itemObj.btn.transform.localPosition = new Vector3(x * 120 - 180, y * -120 + 120, 0);
				// OnClickListItem strips the first four characters of this name to get the index
				// back.
				itemObj.btn.name = "item" + idx.ToString();
				itemObj.btn.onClick.AddListener(OnClickListItem);
				itemList.Add(itemObj);
			}
			itemObj.tripId = (GameDef.TripID)(idx + 1);
			// A missing location entry counts as zero visits, which darkens and disables the
			// button.
			itemObj.visitNum = ugdHelper.locations.ContainsKey((int)itemObj.tripId) ? ugdHelper.locations[(int)itemObj.tripId].count : 0;
			Text text = itemObj.btn.transform.GetChild(0).GetComponent<Text>();
			text.text = ((int)itemObj.tripId).ToString();
			if (itemObj.visitNum > 0) {
				text.color = new Color32(255, 255, 255, 255);
				itemObj.btn.interactable = true;
			} else {
				text.color = new Color32(0, 0, 0, 255);
				itemObj.btn.interactable = false;
			}
			// ItemObj is a struct, so the modified copy must be written back.
			itemList[idx] = itemObj;
		}

		// This is the zero-based last page index: 21/12 gives 1, so there are two pages.
		pageMax = itemList.Count / PAGE_ITEM_NUM;
	}

	// その他データの描画
	private void EtcUpdate() {
		LocalizeManager lclMng = SystemCommon.GetInstance().lclMng;
		LocalizeDictionary dic = lclMng.GetLocalizeDictionary("textData");

		titleText.text = dic.GetText("Locations");
	}

	// ページの切り替え
	private void PageUpdate( int nextPage ) {
		// ヘッダー部のページ切り替えボタンの処理
		if (pageMax >= 1) {
			pageRootGo.SetActive(true);
			// Shown one-based, e.g. "1/2".
			pageText.text = (nextPage + 1).ToString() + "/" + (pageMax + 1).ToString();
			if (nextPage <= 0) {
				pageLeftButton.interactable = false;
			} else {
				pageLeftButton.interactable = true;
			}
			if (nextPage >= pageMax) {
				pageRightButton.interactable = false;
			}
			else {
				pageRightButton.interactable = true;
			}
		}
		else {
			// 表示必要なし
			pageRootGo.SetActive(false);
		}

		// ページ部の表示切り替え
		if (curPage != nextPage) {
			// On a page change, only the old page is hidden and the new one shown. Before the
			// first draw curPage is -1, so every page is set by index instead.
			if (curPage >= 0) {
				// ページ変更では切り替わる部分だけ着替える
				pageList[curPage].SetActive(false);
				pageList[nextPage].SetActive(true);
			}
			else {
				// 起動した直後は、全て非表示で始まっているので、表示対象のページを表示
				for (int idx = 0; idx < pageList.Count; idx++) {
					pageList[idx].SetActive(idx == nextPage);
				}
			}
		}

		// ボタンの色変更
		int start = nextPage * PAGE_ITEM_NUM;
		// Clamping keeps the short last page (items 12–20) from reading past itemList.
		int end = start + PAGE_ITEM_NUM - 1;
		if (end >= itemList.Count) {
			end = itemList.Count - 1;
		}
		for (int idx = start; idx <= end; idx++) {
			ItemObj itemObj = itemList[idx];

			Image image = itemObj.btn.GetComponent<Image>();
			if (idx == curItemIdx) {
				// 選択中
				image.color = new Color32(43, 194, 226, 255);
			} else {
				image.color = new Color32(154, 89, 28, 255);
			}
		}

		// Set last so the check above compares against the previously shown page.
		curPage = nextPage;

	}

	// 場所名と回数のテキストの描画
	private void InfoUpdate() {
		SystemCommon system = SystemCommon.GetInstance();
		LocalizeDictionary etcDic = system.lclMng.GetLocalizeDictionary("textData");
		LocalizeDictionary dic = system.lclMng.GetLocalizeDictionary("locationName");

		if (curItemIdx >= 0) {
			// 選択項目が存在するので、情報を表示する
			locationNameText.text = dic.GetText(GameDef.tripNameKey[curItemIdx]);
			visitNumText.text = etcDic.GetText("NumverOfVisits") + ": " + itemList[curItemIdx].visitNum.ToString();
			locationImages [curItemIdx].gameObject.SetActive(true);
		}
		else {
			// 表示すべき選択項目が無かった
			locationNameText.text = string.Empty;
			visitNumText.text = string.Empty;
		}
	}

	// 捜査メニューを開く
	public void OnClickMenu () {
		stageMain.systemSESource.PlayOneShot(stageMain.seOk);
		stageMain.MenuOpen();
	}

	// 通常画面へ
	public void OnClickHome () {
		stageMain.systemSESource.PlayOneShot(stageMain.seOk);
		stageMain.SetDirectorMode(StageMain.DirectorMode.Play);
	}

	// 一つ前のページへ移動
	public void OnClickPageDown () {
		if (curPage == 0) {
			return;
		}
		stageMain.systemSESource.PlayOneShot(stageMain.seOk);
		PageUpdate(curPage-1);
	}

	// 一つ次のページへ移動
	public void OnClickPageUp () {
		if (curPage == pageMax) {
			return;
		}
		stageMain.systemSESource.PlayOneShot(stageMain.seOk);
		PageUpdate(curPage+1);
	}

	// リスト上の項目が選択された
	public void OnClickListItem () {

		locationImages [curItemIdx].gameObject.SetActive(false);

		EventSystem eventSystem = EventSystem.current;
		// The clicked button is the EventSystem's current selection; dropping the "item" prefix
		// leaves its index.
		string goname = eventSystem.currentSelectedGameObject.name.Substring(4);
		curItemIdx = int.Parse(goname);

		InfoUpdate();
		PageUpdate(curPage);

		// 旅行のBGMに変更する
		if (soundProc != null) {
			// Stopping a pending switch keeps rapid clicks from stacking fades.
			StopCoroutine(soundProc);
		}
		soundProc = StartCoroutine(SoundProc());
	}

	// BGMを切り替える為のコルーチン
	private IEnumerator SoundProc() {
		stageMain.SoundMainFadeOut(1.0f);
		yield return new WaitForSeconds(1.0f);

		// This default track is used when no trip entry matches trip ID curItemIdx+1.
		GameDef.TripBGMID bgmId = GameDef.TripBGMID.BeforTheWind;
		for (int i = 0; i < Trip.tripInfos.Length; i++) {
			if (Trip.tripInfos [i].id == (GameDef.TripID)(curItemIdx + 1)) {
				bgmId = Trip.tripInfos[i].bgmId;
				break;
			}
		}

		stageMain.SoundMainFadeIn(tripControl.tripBGMs[(int)bgmId], 0);
	}

}
