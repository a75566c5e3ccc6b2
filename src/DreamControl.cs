/*
 * Maps item counts to display levels on the level selectors, and fills FriendControl slots with
 * cats in the order they are added. catList records which cat sits in each slot. AddFriend appends
 * and fills the next slot, ClearFriends empties the list and disables every slot, and
 * SetFriendsState touches only filled slots. After an enable, the next Update reapplies each
 * slot's cat once.
 */
using UnityEngine;


public class DreamControl : MonoBehaviour {

    /* パブリック変数 */
	public DObjLevelSelector[] dObjSelectorList;
    public FriendControl[] friendControls;

    /* プライベート変数 */
    System.Collections.Generic.List<GameDef.CatID> catList;

    bool bEnabled;

	// Use this for initialization
	void Start () {
        catList = new System.Collections.Generic.List<GameDef.CatID>(friendControls.Length);
        bEnabled = false;
	}

    public void SetItemCount(GameDef.ItemID itemID, int count)
    {
        // The level counts the leading thresholds in the item's rank row that count reaches,
        // stopping at the first miss; thresholds 1, 5, 10 with count 6 give level 2.
        int rank = GameDef.itemRankTable[(int)itemID - 1];
        int level = 0;
        for (int i = 0; i < GameDef.ITEM_LEVEL_MAX; ++i)
        {
            if (count >= GameDef.itemLevelTable[rank - 1, i])
            {
                ++level;
            }
            else
            {
                break;
            }
        }
        if (dObjSelectorList[(int)itemID - 1].level != level)
        {
            dObjSelectorList[(int)itemID - 1].SetLevel(level);
        }
    }

    public void ClearFriends()
    {
        // キャラ情報削除
        catList.Clear();

        for (int i = 0; i < friendControls.Length; ++i)
        {
            friendControls[i].SetPhase(FriendControl.Phase.Disable);
        }
    }

    public void AddFriend(GameDef.CatID catID)
    {
        // The new cat goes into the slot at index catList.Count, so slots fill from 0 upward, and
        // at most friendControls.Length cats fit between clears.
        int slot = catList.Count;

        // キャラ追加
        catList.Add(catID);

        friendControls[slot].SetCat((int)catID);
    }

    public void SetFriendsState(bool bExcite)
    {
        for (int i = 0; i < catList.Count; ++i)
        {
            friendControls[i].SetPhase(bExcite ? FriendControl.Phase.Excite : FriendControl.Phase.Normal);
        }
    }

    public bool HasFriend(GameDef.CatID catID)
    {
        return catList.Contains(catID);
    }

    // Update is called once per frame
    void Update()
    {
        // 一応、内容を上書きしておく（対象が重複しているとなぜかバグるので）
        if (bEnabled == true)
        {
            for (int i = 0; i < catList.Count; ++i)
            {
                friendControls[i].SetCat((int)catList[i]);
            }

            bEnabled = false;
        }
    }

    void OnEnable()
    {
        bEnabled = true;
    }

    void OnDisable()
    {
        bEnabled = false;
    }
}
