/*
 * Switches the play screen between the seek-game tab and the challenge tab. It saves the chosen
 * tab in prefs and restores it the first time the screen is shown. Each tab is told when it is
 * shown through initialize and willDisplayTab, and when it is left through leavingTab, which for
 * the challenge tab saves its prefs. The screen joins the back-button stack when shown and leaves
 * it when cancelled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayView : ScreenWithBackButton
{
    public GamePlayChat pChatText;
    public SeekGame pSeekGame;
    public ChallengePlayers pChallengePlayers;
    public TabButton seekTabButton;
    public TabButton challengeTabButton;

    private bool initialized = false;
    private static string prefs_tab_number = "play_view_tab";
    /// <summary>
    /// Tab numbers 1 and 2 are the values stored under the prefs key.
    /// </summary>
    private static int seek_tab_number = 1;
    private static int challenge_tab_number = 2;

    enum Tab
    {
        SeekGame, Challenge, None
    }

    /// <summary>
    /// Starts as None, so the first showTab has no previous tab to leave.
    /// </summary>
    private Tab activeTab = Tab.None;

    public override void closeScreen()
    {
        clickCancel();
    }

    Tab getTab(int tabNumber)
    {
        switch (tabNumber)
        {
            case 1:
                return Tab.SeekGame;
            case 2:
                return Tab.Challenge;
            default:
                // Any stored number other than 1 or 2 falls back to the seek tab.
                return Tab.SeekGame;
        }
    }

    int getTabNumber(Tab tab)
    {
        switch (tab)
        {
            case Tab.SeekGame:
                return seek_tab_number;
            case Tab.Challenge:
                return challenge_tab_number;
        }
        // None maps to 0, which getTab reads back as the seek tab.
        return 0;
    }

    public void setView()
    {
        if (!initialized)
        {
            // Only the first display restores the saved tab; later displays keep the current tab
            // and only refresh it.
            showTab(getTab(DomUtils.getPrefInt(prefs_tab_number, seek_tab_number)));
            initialized = true;
        } else
        {
            // reintialize whichever tab is displaying
            if (activeTab == Tab.Challenge)
            {
                pChallengePlayers.willDisplayTab();
            } else if (activeTab == Tab.SeekGame)
            {
                pSeekGame.willDisplayTab();
            }
        }
        gameObject.SetActive(true);
        ScreenWithBackButton.addToStack(this);
    }

    private void leavingTab()
    {
        switch (activeTab)
        {
            case Tab.SeekGame:
                pSeekGame.leavingTab();
                break;
            case Tab.Challenge:
                pChallengePlayers.leavingTab();
                break;
        }
    }
    private void showTab(Tab newTab)
    {
        // Picking the tab that is already active does nothing, so the tab is not re-initialized.
        if (newTab != activeTab)
        {
            // Must run before activeTab changes, so the old tab saves its state.
            leavingTab();
            activeTab = newTab;
            DomUtils.setPrefInt(prefs_tab_number, getTabNumber(newTab));
            switch(activeTab)
            {
                case Tab.SeekGame:
                    pSeekGame.initialize();
                    break;
                case Tab.Challenge:
                    pChallengePlayers.initialize();
                    break;
            }

            if (activeTab == Tab.SeekGame)
            {
                pSeekGame.willDisplayTab();
            }
            pSeekGame.gameObject.SetActive(activeTab == Tab.SeekGame);
            seekTabButton.setActiveTab(activeTab == Tab.SeekGame);

            if (activeTab == Tab.Challenge)
            {
                // willDisplayTab calls initialize again; the challenge tab's once-only guard
                // limits that call to refreshing the name and flags.
                pChallengePlayers.willDisplayTab();
            }
            pChallengePlayers.gameObject.SetActive(activeTab == Tab.Challenge);
            challengeTabButton.setActiveTab(activeTab == Tab.Challenge);
        }
    }

    public void clickSeekGame()
    {
        showTab(Tab.SeekGame);
    }

    public void clickChallenge()
    {
        showTab(Tab.Challenge);
    }

    public void clickCancel()
    {
        ScreenWithBackButton.removeFromStack(this);
        // Lets the open tab save its prefs before the screen hides.
        leavingTab();
        gameObject.SetActive(false);
    }

}
