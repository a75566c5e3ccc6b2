/*
 * Builds and drives a paged grid of item buttons. On the first call, Open creates the page and
 * button lists; InnerListUpdate then creates or reuses seventeen buttons, twelve per page, and
 * fills each with the player's item count, blacking out unowned ones. Open selects the first owned
 * item if none is chosen, hides every level selector, sets the title, shows the current page
 * through PageUpdate and fills the detail texts through InfoUpdate. Page arrows call PageUpdate,
 * and item clicks turn the clicked button's name back into a list index. curPage, pageMax and
 * curItemIdx are shared by all these methods, and curPage below zero marks the first opening.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// アイテムメニュー
/// </summary>
public class ItemMenu : MonoBehaviour
{
    /// <summary>
    /// ItemObj is a struct, so a copy taken from itemList must be stored back after editing, as
    /// InnerListUpdate does at its end.
    /// </summary>
    private struct ItemObj
    {
        public Button btn;
        public GameDef.ItemID itemId;
        public int num;
    }

    /// <summary>
    /// Each page is laid out by InnerListUpdate as four columns by three rows.
    /// </summary>
    private const int PAGE_ITEM_NUM = 12;
    public StageMain stageMain;
    public GameObject itemPrefab;   //!<アイテムボタンプレハブ
    public Text titleText;
    public Text itemNameText;       //!<アイテム名表示用
    public Text itemNumText;        //!<持っているアイテムの数表示用
    public Image listArea;          //!<一覧のエリア
    public GameObject pageRootGo;   //!<ページ操作のRootGameObject
    public Button pageLeftButton;       //!<ページを戻すボタン
    public Button pageRightButton;      //!<ページを進めるボタン
    public Text pageText;           //!<ページ番号の表示用
    public DObjLevelSelector[] dObjLevelSelectores;
    public Sprite[] itemSprs;

    //操作用
    private List<GameObject> pageList;  //!<ページのゲームオブジェクト一覧
    /// <summary>
    /// -1 means no page has been shown yet; Open creates the lists on that value and PageUpdate
    /// activates pages in one pass.
    /// </summary>
    private int curPage = -1;           //!<現在のページ番号
    /// <summary>
    /// Holds the last page index, not a page count: 17 buttons give 17 / 12 = 1, so pages 0 and 1.
    /// </summary>
    private int pageMax = 0;            //!<最大ページ番号
    private List<ItemObj> itemList;     //!<リストに配置しているアイテムの一覧
    /// <summary>
    /// Indexes itemList, GameDef.itemNameKey and dObjLevelSelectores alike; -1 means nothing is
    /// selected.
    /// </summary>
    private int curItemIdx = -1;        //!<選択アイテムのインデックス

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// オープン処理
    /// </summary>
    public void Open()
    {
        // Lists are created only before PageUpdate first sets curPage, so later openings reuse the
        // same buttons.
        if(curPage<0)
        {
            pageList = new List<GameObject>();
            itemList = new List<ItemObj>();
        }
        InnerListUpdate();
        // If no item is owned the index stays -1, and InfoUpdate then clears both texts.
        if (curItemIdx<0)
        {
            //curItemIdxが未設定の場合最初に所持数を持っている項目を設定
            for (int i = 0; i < itemList.Count; i++)
            {
                if(itemList[i].num>0)
                {
                    curItemIdx = i;
                    break;
                }
            }
        }
        // InfoUpdate re-enables only the selected item's selector after this.
        for (int i = 0; i < dObjLevelSelectores.Length; i++)
        {
            dObjLevelSelectores[i].gameObject.SetActive(false);
        }
        EtcUpdate();
        int nextPage = curPage;
        if(nextPage<0)
        {
            //初回
            nextPage = 0;
        }
        PageUpdate(nextPage);
        InfoUpdate();
    }

    /// <summary>
    /// 内部のリストアイテムの更新
    /// </summary>
    private void InnerListUpdate()
    {
        UserGameDataHelper ugd = SystemCommon.GetInstance().ugdHelper;
        int nowPage = -1;
        GameObject pageObj = null;
        // The page object is fetched or created when i first enters a new page, e.g. i = 12 moves
        // to page 1.
        for (int i = 0; i < 17; i++)
        {
            if((i / PAGE_ITEM_NUM) > nowPage)
            {
                nowPage = i / PAGE_ITEM_NUM;
                if(nowPage<pageList.Count)
                {
                    pageObj = pageList[nowPage];
                }
                else
                {
                    // New pages start active; PageUpdate's first-time loop hides all but the shown
                    // one.
                    pageObj = new GameObject("page" + nowPage.ToString(), new System.Type[] { typeof(RectTransform) });
                    pageObj.transform.SetParent(listArea.transform);
                    pageObj.transform.localPosition = Vector3.zero;
                    pageList.Add(pageObj);
                }
            }
            int pageItemIdx = i % PAGE_ITEM_NUM;
            ItemObj itemObj;
            if(i<itemList.Count)
            {
                //既存ボタンをそのまま使う
                itemObj = itemList[i];
            }
            else
            {
                //ボタンを作って追加
                itemObj = new ItemObj();
                itemObj.btn = GameObject.Instantiate(itemPrefab).GetComponent<Button>();
                itemObj.btn.transform.SetParent(pageObj.transform);
                int x = pageItemIdx % 4;
                int y = pageItemIdx / 4;
                // Slot 5 gives x = 1, y = 1, so the button sits at (-60, 0); slot 0 sits at (-180,
                // 120).
                itemObj.btn.transform.localPosition = new Vector3(x * 120 + -180, y * -120 + 120, 0.0f);
                // OnClickListItem strips this "item" prefix with Substring(4) to recover i, so the
                // name format must stay in step with it.
                itemObj.btn.name = "item" + i.ToString();
                itemObj.btn.onClick.AddListener(OnClickListItem);
                itemList.Add(itemObj);
            }
            //アイテムIDの設定
            itemObj.itemId = (GameDef.ItemID)(i + 1);   //GameDef.ItemIDはNoneが０なので１からにあわせる
            // An item missing from the save data counts as zero owned.
            itemObj.num = (ugd.items.ContainsKey((int)itemObj.itemId))
                ? ugd.items[(int)itemObj.itemId].count
                : 0;
            //子要素のイメージを取得
            Image imageIcon = itemObj.btn.transform.GetChild(0).GetComponent<Image>();
            imageIcon.sprite = itemSprs[(int)itemObj.itemId - 1];  //GameDef.ItemIDはNoneが０なので１ひく
            //持っている数に合わせて表示を調整
            if(itemObj.num>0)
            {
                // Owned items show in full colour and can be clicked; unowned ones become black
                // silhouettes that ignore clicks.
                imageIcon.color = new Color32(255,255,255,255);
                itemObj.btn.interactable = true;
            }
            else
            {
                imageIcon.color = new Color32(0, 0, 0, 255);
                itemObj.btn.interactable = false;
            }
            // Writes the edited struct copy back into the list.
            itemList[i] = itemObj;
        }
        pageMax = itemList.Count / PAGE_ITEM_NUM;
    }

    /// <summary>
    /// 周辺要素の更新
    /// </summary>
    private void EtcUpdate()
    {
        SystemCommon sCommon = SystemCommon.GetInstance();
        LocalizeDictionary ld = sCommon.lclMng.GetLocalizeDictionary("textData");
        //各種テキストの更新
        titleText.text = ld.GetText("MenuItemTitle");
    }

    /// <summary>
    /// ページの更新
    /// </summary>
    private void PageUpdate(int nextPage)
    {
        //ページボタン
        if(pageMax>=1)
        {
            //2ページ以上の場合機能を有効にする
            pageRootGo.SetActive(true);
            // Shown one-based: page 0 with pageMax 1 reads "1/2".
            pageText.text = (nextPage + 1).ToString() + "/" + (pageMax + 1).ToString();
            if (nextPage<=0)
            {
                pageLeftButton.interactable = false;
            }
            else
            {
                pageLeftButton.interactable = true;
            }
            if(nextPage>=pageMax)
            {
                pageRightButton.interactable = false;
            }
            else
            {
                pageRightButton.interactable = true;
            }
        }
        else
        {
            //2ページ以上ないなら機能を無効にする
            pageRootGo.SetActive(false);
        }

        // On the first call every page is set in one loop; afterwards only the old page is hidden
        // and the new one shown.
        if (curPage!=nextPage)
        {
            //一覧のページ
            if (curPage>=0)
            {
                //２週目以降
                pageList[curPage].SetActive(false);
                pageList[nextPage].SetActive(true);
            }
            else
            {
                //初回
                for(int i=0;i< pageList.Count;i++)
                {
                    pageList[i].SetActive(i == nextPage);
                }
            }
        }
        //ページ内アイテムの色
        int s = nextPage * PAGE_ITEM_NUM;
        // The range is clamped to the list end: page 1 gives s = 12 and e = 23, cut to 16.
        int e = s + PAGE_ITEM_NUM - 1;
        if (e>=itemList.Count)
        {
            e = itemList.Count-1;
        }
        for(int i=s;i<=e;i++)
        {
            ItemObj itemObj = itemList[i];
            Image img = itemObj.btn.GetComponent<Image>();
            // The selected button gets the blue background and all others the brown one.
            if (i == curItemIdx)
            {
                //選択中のアイテム
                img.color = new Color32(43, 194, 226, 255);
            }
            else
            {
                //選択していないアイテム
                img.color = new Color32(154, 89, 28, 255);
            }
        }
        // Updated last because the page switch above compares against the previous value.
        curPage = nextPage;
    }

    /// <summary>
    /// アイテムデータからGUIを更新
    /// </summary>
    private void InfoUpdate()
    {
        SystemCommon sCommon = SystemCommon.GetInstance();
        LocalizeDictionary ldDic = sCommon.lclMng.GetLocalizeDictionary("itemName");
        if (curItemIdx >= 0)
        {
            // The name key is looked up by list index, which equals itemId - 1 as set in
            // InnerListUpdate.
            itemNameText.text = ldDic.GetText(GameDef.itemNameKey[curItemIdx]);
            //アイテムランク
            int itemRank = GameDef.itemRankTable[(int)itemList[curItemIdx].itemId-1];
            //アイテムの選択数
            int itemNum = itemList[curItemIdx].num;
            //この選択数をもとにアイテムのLVと次のLVに必要な数。を考える
            int itemLv = 0;
            // Row itemRank - 1 holds level thresholds. itemLv counts thresholds met in order until
            // the first one the count misses, and next becomes the following threshold, or 0 once
            // the last is met. If the row were 1, 3, 6 and the count 4, the result is LV2 with
            // next 6.
            int next = GameDef.itemLevelTable[itemRank - 1, 0];
            for (int i = 0; i < GameDef.ITEM_LEVEL_MAX; i++)
            {
                if (itemNum >= GameDef.itemLevelTable[itemRank - 1, i])
                {
                    itemLv++;
                    if (i < GameDef.ITEM_LEVEL_MAX - 1)
                    {
                        next = GameDef.itemLevelTable[itemRank - 1, i + 1];
                    }
                    else
                    {
                        next = 0;
                    }
                    continue;
                }
                break;
            }
            dObjLevelSelectores[curItemIdx].SetLevel(itemLv);
            dObjLevelSelectores[curItemIdx].gameObject.SetActive(true);
            //アイテム所有数
            if(next>0)
            {
                itemNumText.text = "LV" + itemLv.ToString() + "   " + itemList[curItemIdx].num.ToString()
                    + " / " + next.ToString();
            }
            else
            {
                itemNumText.text = "LV" + itemLv.ToString() + "   " + itemList[curItemIdx].num.ToString()
                    + " / " + "MAX";
            }
        }
        else
        {
            itemNameText.text = string.Empty;
            itemNumText.text = string.Empty;
        }
    }

    //メニューを開く
    public void OnClickMenu()
    {
        // Plays the confirm sound before asking StageMain to open the menu.
        stageMain.systemSESource.PlayOneShot(stageMain.seOk);
        stageMain.MenuOpen();
    }

    //プレイに戻る
    public void OnClickHome()
    {
        stageMain.systemSESource.PlayOneShot(stageMain.seOk);
        // Returns control to play mode through StageMain.
        stageMain.SetDirectorMode(StageMain.DirectorMode.Play);
    }

    /// <summary>
    /// 一つ前のページへ
    /// </summary>
    public void OnClickPageDown()
    {
        // At the first page nothing happens and no sound plays.
        if (curPage == 0)
        {
            return;
        }
        stageMain.systemSESource.PlayOneShot(stageMain.seOk);
        this.PageUpdate(curPage-1);
    }

    /// <summary>
    /// 一つ後のページへ
    /// </summary>
    public void OnClickPageUp()
    {
        // At the last page nothing happens and no sound plays.
        if (curPage == pageMax)
        {
            return;
        }
        stageMain.systemSESource.PlayOneShot(stageMain.seOk);
        this.PageUpdate(curPage+1);
    }

    /// <summary>
    /// アイテムリストのボタン押された
    /// </summary>
    public void OnClickListItem()
    {
        stageMain.systemSESource.PlayOneShot(stageMain.seOk);
        //使われていない要素を元に戻す
        dObjLevelSelectores[curItemIdx].gameObject.SetActive(false);
        EventSystem eventSystem = EventSystem.current;
        // Only list buttons get the "item" name prefix, so the clicked button's name yields its
        // list index.
        string itemName = eventSystem.currentSelectedGameObject.name.Substring(4);
        curItemIdx = int.Parse(itemName);
        this.InfoUpdate();
        // Calling PageUpdate with the same page only recolours the buttons to move the highlight.
        this.PageUpdate(curPage);
    }
}
