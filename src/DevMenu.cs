/*
 * Draws an immediate-mode development menu with two pages, Top and Player, and OnGUI picks which
 * one to draw each frame from the page field. Start fades the screen in at once and fills the
 * cat-id text box from the saved player data. The Player page edits the UserGameData held by
 * SystemCommon. It can clear the save, change the player's cat, or overwrite paper length, level,
 * timestamps, friends, items and locations with preset values. The preset buttons edit the
 * ugdHelper dictionaries and then call Writeback with ugd.
 */
using UnityEngine;
using System; // for DateTime

public class DevMenu : MonoBehaviour {

    enum Page
    {
        Top,
        Player,
    }

    /* プライベート変数 */
	public Camera menuCamera;

    /// <summary>
    /// Starts at Top, the enum's default value, and changes only when a page's navigation button is
    /// pressed.
    /// </summary>
    Page page;
    /// <summary>
    /// Holds the text of the cat-id field between frames, because GUI.TextField returns the edited
    /// string and needs the previous one passed back in.
    /// </summary>
    string catStr;
    // Use this for initialization
    void Start () {
        SystemCommon.CameraSetting(menuCamera);
        // With a zero duration, FadeManager jumps straight to full transparency instead of
        // animating.
        FadeManager.GetInstance().FadeIn(0.0f);
        UserGameData ugd = SystemCommon.GetInstance().userGameData;
        if (ugd == null || ugd.playerData == null)
        {
            // Without saved data the field falls back to "1", the lowest id the Player page
            // accepts.
            catStr = "1";
        }
        else
        {
            catStr = ugd.playerData.myCatId.ToString();
        }
    }


    void OnGUI()
    {
        // Scales all GUI drawing by SystemCommon.gameScreenScale on x and y, so the fixed pixel
        // rects below keep their layout; z stays 1.
        Vector3 scale = new Vector3(SystemCommon.gameScreenScale, SystemCommon.gameScreenScale, 1.0f);
        GUI.matrix = Matrix4x4.Scale(scale);
        switch (page)
        {
        case Page.Top:
            PageTop();
            break;
        case Page.Player:
            PagePlayer();
            break;
        }

    }


    void PageTop()
    {
        GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
        labelStyle.fontSize = 32;
        GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
        buttonStyle.fontSize = 32;

        // Layout cursor: each widget moves pos.y down by its height plus a 20-pixel gap. The title
        // at y=16 with height 40 puts the next button at y=76.
        Rect pos = new Rect(16, 16, 280, 40);
        GUI.Label(pos, "DevMenu-Top", labelStyle);
        pos.y += pos.height + 20;

        // Buttons are 80 high, so the row after this one starts at 76+80+20=176.
        pos.height = 80;
        if (GUI.Button(pos, "Player Menu", buttonStyle) == true)
        {
            page = Page.Player;
        }
        pos.y += pos.height + 20;

        pos.width = 280;
        pos.x = 16;
        if (GUI.Button(pos, "Go to STAGE", buttonStyle) == true)
        {
            SystemCommon.GetInstance().GoToSceneStart("stage");
        }
    }

    void PagePlayer()
    {
        GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
        labelStyle.fontSize = 32;
        GUIStyle buttonStyle = new GUIStyle(GUI.skin.button);
        buttonStyle.fontSize = 32;
        GUIStyle textStyle = new GUIStyle(GUI.skin.textField);
        textStyle.fontSize = 32;

        // This rect is 260 wide, so the label and the text field fit side by side on the cat-id
        // row, where pos.x advances by 260+10.
        Rect pos = new Rect(16, 16, 260, 40);
        GUI.Label(pos, "DevMenu-Player", labelStyle);
        pos.y += pos.height + 20;

        pos.height = 80;
        if (GUI.Button(pos, "Top Menu", buttonStyle) == true)
        {
            page = Page.Top;
        }
        pos.y += pos.height + 20;

        if (GUI.Button(pos, "Clear SaveData", buttonStyle) == true)
        {
            // Deletes the persisted save entry and flushes PlayerPrefs before resetting the
            // in-memory data. It then refreshes the text field from the reset data so the field
            // stops showing the old cat.
            PlayerPrefs.DeleteKey(GameDef.saveDataKey);
            PlayerPrefs.Save();
            SystemCommon.GetInstance().ClearUserGameData();
            catStr = SystemCommon.GetInstance().userGameData.playerData.myCatId.ToString();
            print("save data cleared.");
        }

        // Read after the clear button, so the rest of this frame uses the data that button may
        // have just replaced.
        UserGameData ugd = SystemCommon.GetInstance().userGameData;
        UserGameDataHelper ugdHelper = SystemCommon.GetInstance().ugdHelper;

        pos.y += pos.height + 20;
        GUI.Label(pos, "Neko ID :", labelStyle);
        // Moves the text field to the right of the label: x goes from 16 to 16+260+10=286.
        pos.x += pos.width + 10;
        catStr = GUI.TextField(pos, catStr, textStyle);

        int catId = 0;
        // A typed id is applied only when it parses, lies in 1..GameDef.CAT_TYPE_NUM, data exists,
        // and it differs from the current cat. The last check stops the same id from being
        // reapplied every frame. Partial input such as an empty string fails TryParse and changes
        // nothing.
        if (int.TryParse(catStr, out catId) && catId >= 1 && catId <= GameDef.CAT_TYPE_NUM && ugd != null && catId != ugd.playerData.myCatId )
        {
            // The cat is added to friends only if it is absent, and Writeback runs only in that
            // case. myCatId is set on ugd directly.
            if (ugdHelper.friends.ContainsKey(catId) == false)
            {
                UserGameData.FriendData fd = new UserGameData.FriendData();
                fd.id = catId;
                ugdHelper.friends.Add(fd.id, fd);
                ugdHelper.Writeback(ugd);
            }
            ugd.playerData.myCatId = catId;
        }

        // Returns to the left column for the preset buttons.
        pos.x = 16;

        pos.y += pos.height + 20;
        // Preset with one friend (the current cat), locations 1, 8 and 3 at count 0, and item
        // counts picked at random from the first three columns of each item's rank row in
        // itemLevelTable.
        if (GUI.Button(pos, "Pr fr0", buttonStyle) == true)
        {
            ugd.playerData.paperLength = 7000;
            ugd.playerData.nekoLevel = 7;
            ugd.playerData.latestPullDateBin = 0;
            ugd.playerData.latestResumeDateBin = 0;

            ugdHelper.friends.Clear();
            UserGameData.FriendData fd = new UserGameData.FriendData();
            fd.id = ugd.playerData.myCatId;
            ugdHelper.friends.Add(fd.id, fd);

            ugdHelper.items.Clear();
            // Item ids run from 1 up to, but not including, ItemID.Last. Id i reads
            // itemRankTable[i-1], and rank r selects row r-1 of itemLevelTable.
            for (int i = 1; i < (int)GameDef.ItemID.Last; ++i)
            {
                UserGameData.ItemData item = new UserGameData.ItemData();
                item.id = i;
                // Integer Random.Range excludes the upper bound, so apIndex is 0, 1 or 2.
                int apIndex = UnityEngine.Random.Range(0, 3);
                int rank = GameDef.itemRankTable[i-1];
                item.count = GameDef.itemLevelTable[rank-1, apIndex];
                ugdHelper.items.Add(item.id, item);
            }

            ugdHelper.locations.Clear();
            UserGameData.LocationData loc = new UserGameData.LocationData();
            loc.id = 1;
            loc.count = 0;
            ugdHelper.locations.Add(loc.id, loc);
            loc = new UserGameData.LocationData();
            loc.id = 8;
            loc.count = 0;
            ugdHelper.locations.Add(loc.id, loc);
            loc = new UserGameData.LocationData();
            loc.id = 3;
            loc.count = 0;
            ugdHelper.locations.Add(loc.id, loc);

            ugdHelper.Writeback(ugd);
        }

        pos.y += pos.height + 20;
        // Same preset as above, except the friends are ids 1 through 8 and item counts come from
        // columns 2 to 4 (apIndex+2).
        if (GUI.Button(pos, "Pr fr7", buttonStyle) == true)
        {
            ugd.playerData.paperLength = 7000;
            ugd.playerData.nekoLevel = 7;
            ugd.playerData.latestPullDateBin = 0;
            ugd.playerData.latestResumeDateBin = 0;

            ugdHelper.friends.Clear();
            for (int i = 1; i <= 8; ++i)
            {
                UserGameData.FriendData fd = new UserGameData.FriendData();
                fd.id = i;
                ugdHelper.friends.Add(fd.id, fd);
            }

            ugdHelper.items.Clear();
            for (int i = 1; i < (int)GameDef.ItemID.Last; ++i)
            {
                UserGameData.ItemData item = new UserGameData.ItemData();
                item.id = i;
                int apIndex = UnityEngine.Random.Range(0, 3);
                int rank = GameDef.itemRankTable[i-1];
                item.count = GameDef.itemLevelTable[rank-1, apIndex+2];
                ugdHelper.items.Add(item.id, item);
            }

            ugdHelper.locations.Clear();
            UserGameData.LocationData loc = new UserGameData.LocationData();
            loc.id = 1;
            loc.count = 0;
            ugdHelper.locations.Add(loc.id, loc);
            loc = new UserGameData.LocationData();
            loc.id = 8;
            loc.count = 0;
            ugdHelper.locations.Add(loc.id, loc);
            loc = new UserGameData.LocationData();
            loc.id = 3;
            loc.count = 0;
            ugdHelper.locations.Add(loc.id, loc);

            ugdHelper.Writeback(ugd);
        }

        pos.y += pos.height + 20;
        // Sets every friend id up to CAT_TYPE_NUM, each item at column 7 of its rank row, and
        // locations 1 through 21 at count 1.
        if (GUI.Button(pos, "Full", buttonStyle))
        {
            ugd.playerData.paperLength = 7000;
            ugd.playerData.nekoLevel = 7;
            ugd.playerData.latestPullDateBin = 0;
            ugd.playerData.latestResumeDateBin = 0;

            ugdHelper.friends.Clear();
            for (int i = 1; i <= GameDef.CAT_TYPE_NUM; ++i)
            {
                UserGameData.FriendData fd = new UserGameData.FriendData();
                fd.id = i;
                ugdHelper.friends.Add(fd.id, fd);
            }

            ugdHelper.items.Clear();
            for (int i = 1; i < (int)GameDef.ItemID.Last; ++i)
            {
                UserGameData.ItemData item = new UserGameData.ItemData();
                item.id = i;
                int rank = GameDef.itemRankTable[i-1];
                item.count = GameDef.itemLevelTable[rank-1, 7];
                ugdHelper.items.Add(item.id, item);
            }

            ugdHelper.locations.Clear();
            for (int i = 1; i <= 21; ++i)
            {
                UserGameData.LocationData loc = new UserGameData.LocationData();
                loc.id = i;
                loc.count = 1;
                ugdHelper.locations.Add(loc.id, loc);
            }

            ugdHelper.Writeback(ugd);
        }

        pos.y += pos.height + 20;
        if (GUI.Button(pos, "Past RESUME_MIN", buttonStyle))
        {
            // Puts the last pull 600 seconds back and the last resume 601 seconds back, so the
            // resume is one second older than the pull. This button edits ugd directly and does
            // not call Writeback.
            TimeSpan ts = new TimeSpan(0, 0, 600);
            ugd.playerData.latestPullDateBin = DateTime.Now.Subtract(ts).ToBinary();
            ts = new TimeSpan(0, 0, 601);
            ugd.playerData.latestResumeDateBin = DateTime.Now.Subtract(ts).ToBinary();
        }

        pos.y += pos.height + 20;
        if (GUI.Button(pos, "Past 15 hour", buttonStyle))
        {
            // Same as above, but the pull goes 15 hours back while the resume stays 601 seconds
            // back, making the pull the older of the two.
            TimeSpan ts = new TimeSpan(15, 0, 0);
            ugd.playerData.latestPullDateBin = DateTime.Now.Subtract(ts).ToBinary();
            ts = new TimeSpan(0, 0, 601);
            ugd.playerData.latestResumeDateBin = DateTime.Now.Subtract(ts).ToBinary();
        }
    }
}
