/*
 * Shows one page of leaderboard rows for the chosen tab, and each tab maps to a rating system
 * string sent to the server. Clicks build a getLeaderboard request through refresh, and
 * getLeaderboardResult fills the rows, highlights the player's row and enables paging up. refresh
 * sets the loading flag, and the response or hiding clears it; the click handlers are ignored
 * while it is set. The chosen tab is saved as a preference numbered 1 to 4 and restored when the
 * dialogue opens.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class Leaderboard : MonoBehaviour {
    public LeaderboardRow[] rows;
    public Image rowHighlight;
    public TabButton dailyButton;
    public TabButton proButton;
    public TabButton campaignsButton;
    public TabButton casualButton;
    public Image tabHighlight;
    public Button upButton;
    public CanvasGroup upButtonCanvasGroup;
    public Button toTopButton;
    public CanvasGroup toTopButtonCanvasGroup;

    enum Tab {
        Daily = 0,
        Pro,
        Campaigns,
        Casual,
        None
    };

    Tab activeTab = Tab.None;
    string displayedRatingSystem;
    /// <summary>
    /// Index of the first row to request; -1 means no startIndex is sent.
    /// </summary>
    int startIndex = -1;

    bool loading = false;
    /// <summary>
    /// When set, the next showDialogue reloads.
    /// </summary>
    public bool needsRefresh = true;

    static string prefs_tab_number = "play_view_tab";
    static int daily_tab_number = 1;
    static int pro_tab_number = 2;
    static int campaigns_tab_number = 3;
    static int casual_tab_number = 4;

    static int PAGE_SIZE = 10; // default size - calculated in Awake

    /// <summary>
    /// Static, so it is shared by all instances and the last board awakened sets the page step.
    /// </summary>
    void Awake() {
        Leaderboard.PAGE_SIZE = this.rows.Length;
    }

    void showLoading() {
        loading = true;
    }

    bool isLoading() {
        return loading;
    }

    public void hideLoading() {
        loading = false;
    }

    public void clickClose() {
        MainMenu.i().clickLeaderboardView(false);
    }

    /// <summary>
    /// Unknown numbers, including the 0 that getTabNumber gives for Tab.None, fall back to Pro.
    /// </summary>
    Tab getTab(int tabNumber) {
        switch(tabNumber){
        case 1:
            return Tab.Daily;
        case 2:
            return Tab.Pro;
        case 3:
            return Tab.Campaigns;
        case 4:
            return Tab.Casual;
        default:
            return Tab.Pro;
        }
    }

    int getTabNumber(Tab tab) {
        switch(tab){
        case Tab.Daily:
            return daily_tab_number;
        case Tab.Pro:
            return pro_tab_number;
        case Tab.Campaigns:
            return campaigns_tab_number;
        case Tab.Casual:
            return casual_tab_number;
        }
        return 0;
    }

    /// <summary>
    /// Loads only when a reload is due or no tab was chosen yet; showTab is told not to refresh, so
    /// just one request is sent.
    /// </summary>
    public void showDialogue() {
        gameObject.SetActive(true);
        if(needsRefresh || activeTab == Tab.None) {
            showTab(getTab(DomUtils.getPrefInt(prefs_tab_number, 1)), false);
            refresh();
        }
    }

    public void hideDialogue() {
        hideLoading();
        gameObject.SetActive(false);
    }

    void showHighlight(LeaderboardRow row) {
        if(row == null) {
            rowHighlight.gameObject.SetActive(false);
            return;
        }

        rowHighlight.gameObject.SetActive(true);
        Vector3 position = rowHighlight.gameObject.transform.position;
        position.y = row.gameObject.transform.position.y;
        rowHighlight.gameObject.transform.position = position;
    }

    /// <summary>
    /// A startIndex in the response replaces the stored one; if absent, the previous value stays.
    /// </summary>
    public void getLeaderboardResult(JSONNode data) {
        hideLoading();

        if(data["startIndex"] != null) {
            startIndex = data["startIndex"].AsInt;
        }

        JSONArray leaderboard = data["leaderboard"].AsArray;

        // Fills at most as many rows as exist; 7 entries with 10 rows show rows 0 to 6 and hide
        // the other three.
        int count = Mathf.Min(rows.Length, leaderboard.Count);
        LeaderboardRow playerRow = null;
        for(int i = 0; i < count; ++i) {
            JSONNode item = leaderboard[i];
            LeaderboardRow row = rows[i];

            string _rank = (string)item["competitionRank"];
            string _name = (string)item["name"];
            string _rating = (string)item["rating"];
            string _prov = (string)item["provisional"];
            // Only the exact string "true" counts as provisional.
            bool provisional = (_prov == null) ? false : ((_prov == "true") ? true : false);

            row.displayData(_rank, _name, _rating, provisional);
            row.gameObject.SetActive(true);

            // The first row whose name matches the player gets the highlight; with no match, null
            // hides it.
            if(playerRow == null && _name == DomUser.i().playerName) {
                playerRow = row;
            }
        }

        for(int i = count; i < rows.Length; ++i) {
            rows[i].gameObject.SetActive(false);
        }

        showHighlight(playerRow);

        // Up and To Top work only past the first entry, and they are dimmed to half opacity
        // otherwise.
        upButton.enabled = startIndex > 0;
        upButtonCanvasGroup.alpha = startIndex > 0 ? 1f : 0.5f;
        toTopButton.enabled = startIndex > 0;
        toTopButtonCanvasGroup.alpha = startIndex > 0 ? 1f : 0.5f;
    }

    /// <summary>
    /// A hidden board is not reloaded now; needsRefresh makes showDialogue do it later.
    /// </summary>
    public void setNeedsReset() {
        this.startIndex = -1;
        this.needsRefresh = true;
        if (this.gameObject.activeSelf) {
            refresh();
        }
    }

    void refresh() {
        needsRefresh = false;
        showLoading();

        // The request body is JSON fragments joined as strings; startIndex is added only when it
        // is 0 or more.
        string optionalData = " \"ratingSystem\":\"" + displayedRatingSystem + "\"";
        if(startIndex >= 0)
            optionalData += ", \"startIndex\":" + startIndex + "";
        MessageManager.sendMessage("getLeaderboard", optionalData, new CallbacksController.ServerResponseCallback(this.getLeaderboardResult), false);
    }

    string tabToString(){
        switch(activeTab){
        case Tab.Daily:
            return "daily";
        case Tab.Pro:
            return "professional";
        case Tab.Campaigns:
            return "campaigns";
        case Tab.Casual:
            return "casual";
        }
        return "professional";
    }

    /// <summary>
    /// Choosing the tab already shown does nothing. A new tab starts again at startIndex -1 and
    /// saves its number.
    /// </summary>
    void showTab(Tab newTab, bool doRefresh = true) {
        if(newTab != this.activeTab) {
            this.activeTab = newTab;
            startIndex = -1;
            displayedRatingSystem = tabToString();
            DomUtils.setPrefInt(prefs_tab_number, getTabNumber(newTab));

            dailyButton.setActiveTab(this.activeTab == Tab.Daily);
            proButton.setActiveTab(this.activeTab == Tab.Pro);
            campaignsButton.setActiveTab(this.activeTab == Tab.Campaigns);
            casualButton.setActiveTab(this.activeTab == Tab.Casual);

            if (doRefresh) {
                refresh();
            }
        }
    }

    public void clickCasual() {
        if(!isLoading())
            showTab(Tab.Casual);
    }

    public void clickDaily() {
        if(!isLoading())
            showTab(Tab.Daily);
    }

    public void clickPro() {
        if(!isLoading())
            showTab(Tab.Pro);
    }

    public void clickCampaigns() {
        if(!isLoading())
            showTab(Tab.Campaigns);
    }

    public void clickDown() {
        if(!isLoading()) {
            startIndex += Leaderboard.PAGE_SIZE;
            refresh();
        }
    }

    /// <summary>
    /// Clamped at 0: with startIndex 5 and PAGE_SIZE 10 the new index is 0.
    /// </summary>
    public void clickUp() {
        if(!isLoading()) {
            startIndex = Mathf.Max(0, startIndex - Leaderboard.PAGE_SIZE);
            refresh();
        }
    }

    public void clickToTop() {
        if(!isLoading()) {
            startIndex = 0;
            refresh();
        }
    }

    /// <summary>
    /// Sends the request with no startIndex.
    /// </summary>
    public void clickToMe() {
        if(!isLoading()) {
            startIndex = -1;
            refresh();
        }
    }
}
