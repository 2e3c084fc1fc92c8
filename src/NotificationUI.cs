/*
 * Acts as a lazily created hub for the app's modal popups and loading indicators, reached through
 * i() and kept across scene loads. Static show methods fetch the instance, scale the target panel
 * up on phones, activate it and set the static shown flag. isShown reports that flag so other code
 * can hold back automatic login. Loading indicators are tracked separately in loadingShown, and
 * each show call hides the other two behind a click blocker. Close clears shown and destroys the
 * whole object. Connection popups first check a configured end date and give way to an end-of-life
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/**
 * A very small global C# singleton class that takes control of
 * most notification functionalities.
 */
public class NotificationUI : MonoBehaviour
{
    /// <summary>
    /// Static so every caller shares one instance; i() fills it on first use, and Close or
    /// OnDestroy set it back to null.
    /// </summary>
    private static NotificationUI _instance = null;
    public static NotificationUI i( ) {
        if(_instance == null) {
            // Clones the prefab from Resources and keeps the clone alive across scene loads, so
            // popups opened before a scene change stay up.
            GameObject notificationUI = Instantiate( Resources.Load("Prefab/NotificationUI") ) as GameObject;
            _instance = notificationUI.GetComponent<NotificationUI>();
            DontDestroyOnLoad( notificationUI );
        }
        return _instance;
    }

    /** A reference to the placeholder where the notification decision popup will be. */
    [SerializeField]
    private ConfirmationDialog confirmationDialog;

    /** The current notification window instance. Just so it doesn't pop
	 * multiple windows at once.  
	 */
	private static bool shown = false;

    [SerializeField]
    private GameObject pPurchaseIOS;

    [SerializeField]
    private GameObject pNotificationEmailIOS;

    /** A reference to the placeholder where the generic notification popup will be. */
	[SerializeField]
	private NotificationDialog notificationDialog;		// real notification popup.
	
	/// <summary>
	/// Update prompt panel; ShowNotificationUpdate fills updateTitle and updateMessage and toggles
	/// the not-now button.
	/// </summary>
	public GameObject updateGO;

	[SerializeField]
	private GameObject notNowButtonGO;
	
	public Text updateTitle;
	public Text updateMessage;

	public LoadingIndicator loadingDialogEmpty;
	public LoadingIndicator loadingDialogText;
	public LoadingIndicator loadingDialogHavingTrouble;
	/// <summary>
	/// Every ShowLoadingIndicator call turns it on; HideLoadingIndicator and
	/// ShowLoadingIndicatorDefault set it from their disableBackground flags.
	/// </summary>
	public GameObject loadingBlockerGO; 	// to prevent clicking while a loading is appearing

	/// <summary>
	/// Names the loading indicator currently up; None means no loading indicator is shown.
	/// </summary>
	public enum LoadingWindow { None, Empty, Message, HavingTrouble };
	/// <summary>
	/// Static, so Close does not reset it; only HideLoadingIndicator returns it to None, and each
	/// ShowLoadingIndicator call overwrites it.
	/// </summary>
	private static LoadingWindow loadingShown = LoadingWindow.None;

	public ConnectionFailedDialog connectionFailedDialog;

	public GameObject quitserverGO;
	public GameObject logoutGO;
	public Text		  logoutTextGO;

	public GameObject NoConnectionGO;
	public GameObject NoConnectionRetryGO;
	public GameObject NoConnectionQuitGO;

    public GameObject pNewUserWelcomePopup;
    public GameObject pMobilePlatformsPopup;
    public GameObject pSubscriptionNoticePopup;
    public Toggle pMobilePlatformsPopupDoNotShow;

    /** Generic notification popup UI (announcement style). */
    [SerializeField]
    private GameObject pStatusDialog;
    [SerializeField]
    private Text pStatusDialog_title;
    [SerializeField]
    private Text pStatusDialog_message;
    [SerializeField]
    private Text pStatusDialog_linkText;
    /// <summary>
    /// Stored when the status dialog opens and opened by clickStatusDialog; it stays null until
    /// then.
    /// </summary>
    private string pStatusDialog_linkUrl = null;

    /** A gameobject that holds a set of UI components for the end of life dialog. Used for halfday end of life of the app. */
    [SerializeField]
    private GameObject pEndOfLifeDialog;
    [SerializeField]
    private Text pEndOfLifeDialog_title;
    [SerializeField]
    private Text pEndOfLifeDialog_message;
    [SerializeField]
    private Text pEndOfLifeDialog_linkText;
    [SerializeField]
    private GameObject pBtnEndDateClose;
    /// <summary>
    /// Plays the same role for the end-of-life dialog's link button and is read by
    /// clickEndOfLifeDialog.
    /// </summary>
    private string pEndOfLifeDialog_linkUrl = null;
    public static bool showingLoadingWindow() { return loadingShown != LoadingWindow.None; }
    //-- functions --------------------------------//
    public static void showNewUserWelcomePopup()
    {
        NotificationUI instance = NotificationUI.i();
        if (instance.pNewUserWelcomePopup.activeSelf == false) {
            // Scales only when the zoom setting is on and only on first opening; a panel that is
            // already active keeps its size.
            if ( DomConfig.getZoom() )
                instance.pNewUserWelcomePopup.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
            instance.pNewUserWelcomePopup.SetActive(true);
        }

        // prevent auto-login
        shown = true;
    }
    public static void showSubscriptionNotice() {
        NotificationUI instance = NotificationUI.i();
        if (instance.pSubscriptionNoticePopup.activeSelf == false) {
            instance.pSubscriptionNoticePopup.SetActive(true);
        }

        // prevent auto-login
        shown = true;
    }
    /// <summary>
    /// Close only schedules destruction, so the store can still be opened from this handler;
    /// MainMenu.i() is checked for null.
    /// </summary>
    public void clickSubscriptionNoticeSeeMore() {
        NotificationUI.i().Close();
        MainMenu mainMenu = MainMenu.i();
        if (mainMenu != null) {
            mainMenu.clickStore();
        }
    }
    public static void showMobilePlatformsPopup()
    {
        NotificationUI instance = NotificationUI.i();
        if (instance.pMobilePlatformsPopup.activeSelf == false) {
            instance.pMobilePlatformsPopupDoNotShow.isOn = false;    // reset the toggle button
            instance.pMobilePlatformsPopup.SetActive(true);
        }

        // prevent auto-login
        shown = true;
    }
    public void closeMobilePlatformsPopup()
    {
        // value: 0 = show again
        //        1 = do not show again
        int toggle;

        if (pMobilePlatformsPopupDoNotShow.isOn) {
            toggle = 1;
        } else {
            toggle = 0;
        }
        // Saved as one string, for example showMobilePlatformsPopup:1 when the do-not-show toggle
        // is on.
        DomUser.i().saveCrossDevicePlayerPref("showMobilePlatformsPopup:" + toggle);

        NotificationUI.i().Close();
    }

    /// <summary>
    /// The menu action runs before Close here; Destroy takes effect after the frame, so both steps
    /// complete in either order.
    /// </summary>
    public void clickAdventures() {
        MainMenu mainMenu = MainMenu.i();
        if (mainMenu != null) {
            mainMenu.clickAdventures();
        }
        NotificationUI.i().Close();
    }
    public void clickSignIn() {
        MainMenu mainMenu = MainMenu.i();
        if (mainMenu != null) {
            mainMenu.clickLogin();
        }
        NotificationUI.i().Close();
    }
    public void clickSignUp() {
        MainMenu mainMenu = MainMenu.i();
        if (mainMenu != null) {
            mainMenu.clickSignUp();
        }
        NotificationUI.i().Close();
    }
    public void clickStoreIOS() {
        DomUtils.openUrl("https://apps.example/ios/card-game");
    }
    public void clickStoreAmazon() {
        DomUtils.openUrl("https://apps.example/amazon/card-game");
    }
    public void clickStoreGoogle() {
        DomUtils.openUrl("https://apps.example/android/card-game");
    }

    public static void showNotificationEmailIOS()
    {
        NotificationUI instance = NotificationUI.i();
        if (instance.pNotificationEmailIOS.activeSelf == false) {
            if (DomConfig.isPhone()) {
                instance.pNotificationEmailIOS.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            }
            instance.pNotificationEmailIOS.SetActive(true);
        }

        // prevent auto-login
        shown = true;
    }

    /** Shows a modal window that asks for user confirmation before executing some action */
    public static void showConfirmationDialog(string title, string description,
                                              string negativeButton, string positiveButton,
                                              ConfirmationDialog.ConfirmDelegate _delegate)
    {
        NotificationUI instance = NotificationUI.i();

		// Phones get a 1.5x dialog.
		if (DomConfig.isPhone()) {
            instance.confirmationDialog.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		}
        // Calling this while the dialog is open replaces its texts and callback, so only the
        // latest requester gets the answer.
        instance.confirmationDialog.show(title, description, negativeButton, positiveButton, _delegate);
        // prevent auto-login
        shown = true;
    }

    void Update( )
    {
        // Gives the text loading indicator a check every frame; its show receives a showNow flag,
        // so it may appear later than the call to show.
        loadingDialogText.onUpdateCheckToShow();
	}

    //-- static interface -------------------------//
    public static bool isShown() { return shown || (loadingShown != LoadingWindow.None); }

	public static LoadingWindow loadingWindow() { return loadingShown; }
    public static bool showingLoadingWindowHavingTrouble() { return loadingShown == LoadingWindow.HavingTrouble; }
    public static void ShowNotification( string title, string msg, string buttonText = null, Action closeHandler = null )
	{
		NotificationUI instance = NotificationUI.i();
        // Passing false hides loading without aiming to close the instance. If a game-setup wait
        // is pending, it clears that wait instead of returning early.
        HideLoadingIndicator(false);
		if ( DomConfig.isPhone() ) {
			// Phones shrink this dialog to 0.8x, unlike the 1.5x used for other panels.
			instance.notificationDialog.transform.localScale = new Vector3(.8f, .8f, 1f);
		}
		// A null buttonText keeps the button's current label; a closeHandler replaces the default
		// close on the x button.
		instance.notificationDialog.show(title, msg, buttonText, closeHandler);
        shown = true;
	}
	
	public static void ShowNotificationUpdate(string title, string msg)
	{
		NotificationUI instance = NotificationUI.i();
        HideLoadingIndicator(false);
		if (instance.updateGO.activeSelf == false) {
			if (DomConfig.isPhone()) {
				instance.updateGO.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			}
			instance.updateGO.SetActive(true);
		}
		
		// The check on the title ignores case: "Update Available" shows the not-now button, while
		// a title without that word hides it.
		instance.notNowButtonGO.SetActive(title.ToLower().Contains("available"));
		instance.updateTitle.text = title;
		instance.updateMessage.text = msg;
		
		// prevent auto-login
		shown = true;
	}
	
	/// <summary>
	/// Hides the other two indicators first, so only the empty one is up.
	/// </summary>
	public static void ShowLoadingIndicatorEmpty() 
	{
		NotificationUI instance = NotificationUI.i();
		instance.loadingBlockerGO.SetActive (true);
		instance.loadingDialogText.hide();
		instance.loadingDialogHavingTrouble.hide();
        instance.loadingDialogEmpty.show( null, true );
		loadingShown = LoadingWindow.Empty;
	}
	
	/// <summary>
	/// Delegates to the message variant, which turns the blocker on, then overrides the blocker
	/// with !disableBackground; reversing these steps would lose the override.
	/// </summary>
	public static void ShowLoadingIndicatorDefault(bool showNow = false, bool disableBackground = false) { ShowLoadingIndicatorWithMessage( "Please wait...", showNow ); NotificationUI.i().loadingBlockerGO.SetActive (!disableBackground); }
    public static void ShowLoadingIndicatorWithMessage( string message, bool showNow = false )
	{
		NotificationUI instance = NotificationUI.i();
		instance.loadingBlockerGO.SetActive (true);
		instance.loadingDialogEmpty.hide();
		instance.loadingDialogHavingTrouble.hide();
        instance.loadingDialogText.show( message, showNow );
		loadingShown = LoadingWindow.Message;
	}
	
    public static void ShowLoadingIndicatorHavingTrouble( string subMessage = null )
	{
		NotificationUI instance = NotificationUI.i();
		instance.loadingBlockerGO.SetActive (true);
		instance.loadingDialogEmpty.hide();
		instance.loadingDialogText.hide();
        instance.loadingDialogHavingTrouble.show( null, true, subMessage );
		loadingShown = LoadingWindow.HavingTrouble;
	}
	
	/// <summary>
	/// With a game-setup wait pending, passing true returns at once and leaves everything visible,
	/// while false clears the wait and continues. The indicators are hidden only if one is
	/// recorded, and the blocker stays on when disableBackground is false.
	/// </summary>
	public static void HideLoadingIndicator(bool closeNotificationInstance = true, bool disableBackground = true)
	{
		if ( DomClient.i().pWaitGameSetup == true ) {
			if ( closeNotificationInstance == true ) {
				return ; // waitQuick game setup.. don't want to close
			} else {
				DomClient.i().pWaitGameSetup = false;
			}
		}
		if ( showingLoadingWindow() ) {
			NotificationUI instance = NotificationUI.i();
			instance.loadingDialogText.hide();
			instance.loadingDialogEmpty.hide();
			instance.loadingDialogHavingTrouble.hide();
			instance.loadingBlockerGO.SetActive(!disableBackground);
			loadingShown = LoadingWindow.None;
		}
 
        if( !shown && closeNotificationInstance ) { closeInstance( ); }
	}
	
    public static void showConnectionFailed( string title = "Connection Failed", string message = "Can't connect to the Dominion server.")
	{
        // Past the configured end date, checkEndDate shows the end-of-life dialog instead, and
        // this method returns without showing its own message.
        if(checkEndDate())
        {
            return;
        }
		NotificationUI instance = NotificationUI.i();
        // Hides loading without closing the instance that the next lines use.
        HideLoadingIndicator(false);

		if ( DomConfig.isPhone() ) {
			instance.connectionFailedDialog.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		}
        instance.connectionFailedDialog.show( title, message );
        shown = true;
 	}

	/// <summary>
	/// Calls i(), so asking creates an instance when none exists; the result is true only while
	/// shown is set and this dialog's object is active.
	/// </summary>
	public static bool showingConnectionFailedDialog() { return shown && NotificationUI.i().connectionFailedDialog.gameObject.activeSelf; }
	
	public static void clickNotificationQuitYes() 
	{
		// Only sets the flag on DomClient; no panel is hidden here.
		DomClient.i().pAllowQuitting = true;
	}
	
	public static void ShowQuitServerIndicator() 
	{
		NotificationUI instance = NotificationUI.i();
		if (instance.quitserverGO.activeSelf == false) {
			if (DomConfig.isPhone()) {
				instance.quitserverGO.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			}
			instance.quitserverGO.SetActive(true);
		}
		
		shown = true;
		
		// Setting gameplayhud game over state need for swiping and carrying on to Stats screen.
		if (GamePlayHud.i() != null)
			GamePlayHud.i().setGameOverEnable(true);
	}
	
	public static void ShowLogoutIndicator (string text) 
	{
		NotificationUI instance = NotificationUI.i();
		// The text is replaced on every call, while scaling and activation happen only when the
		// panel is inactive.
		instance.logoutTextGO.text = text;
		if (instance.logoutGO.activeSelf == false) {
			if (DomConfig.isPhone()) {
				instance.logoutGO.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			}
			instance.logoutGO.SetActive(true);
		}
		
		shown = true;
		
		// Setting gameplayhud game over state need for swiping and carrying on to Stats screen.
		GamePlayHud gamePlayHud = GamePlayHud.i ();
		if (gamePlayHud != null)
			GamePlayHud.i().setGameOverEnable(true);
	}

    public void clickMenu()
    {
		NotificationUI instance = NotificationUI.i();
        if(instance.logoutGO.activeSelf) {
			instance.logoutGO.SetActive(false);
		}
        // The instance itself is not closed here; only the logout panel is hidden before the level
        // load.
        DomClient.i().pLoading.loadLevel(1, 1); 
    }
	public void clickDownload() {
		Application.OpenURL("https://apps.example/android/card-game");
	}
	
    public static void ShowFacebookLogin()
    {
        // Continue passes false and Sign In passes true to the callback below.
        showConfirmationDialog("Already Registered?", "If you already have a Dominion account please sign in.",
                                "Continue", "Sign In", new ConfirmationDialog.ConfirmDelegate(confirmFacebookLogin));
   }
    public static void confirmFacebookLogin(bool value)
    {
        // Closes the whole UI before any login, for either answer.
        NotificationUI.i().Close();
        if (value == true)
            MainMenu.i().clickLogin();
    }

    public static void ShowNoConnection()
    {
		if(checkEndDate())
        {
            return;
        }
		NotificationUI instance = NotificationUI.i();
		
		if (instance.NoConnectionGO.activeSelf == false) {
			if (DomConfig.isPhone()) {
				instance.NoConnectionGO.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			}
			instance.NoConnectionGO.SetActive(true);
		}
		
		// Hides the quit button and moves the retry button to x = 0, keeping its y and z.
		instance.NoConnectionQuitGO.SetActive (false);
		RectTransform rectTransform = instance.NoConnectionRetryGO.GetComponent<RectTransform>();
		rectTransform.localPosition = new Vector3(0, rectTransform.localPosition.y, rectTransform.localPosition.z);
		
        shown = true;
	}
	
    /** What happens when clicking the clickTryAgain. */
    public void clickRetryConnect()
    {
        DomClient.i().conn.tryConnectionAgain(true);    // user is reconnecting, it probably was the connection that failed.
    }

    public void clickQuit()
    {
        Application.Quit();
    }
	
	/// <summary>
	/// Checks the flags before calling i(), so it never builds an instance only to destroy it.
	/// </summary>
	public static void closeInstance() {
        if( shown || showingLoadingWindow() ) {
            NotificationUI.i().Close();
        }
	}
	
    /** Destroys the notification UI.
	*/
	public void Close( )
    {
        // Resets shown for every dialog; clearing _instance makes the next i() create a new copy
        // of the prefab.
        shown = false;
        Destroy(this.gameObject);
        _instance = null;
	}

    void OnDestroy( )
    {
        // Clears the static reference only when it still points here, so destroying an older copy
        // leaves a newer instance in place.
        if( _instance != null && this == _instance ){ _instance = null; }
    }

    public void clickEmailIOSAddEmail( )
    {
        Close();
        MainMenu mainMenu = MainMenu.i();
        if(mainMenu != null){ mainMenu.clickSignUpAddEmail(); }
    }
    public void clickEmailIOSContinue( )
    {
        Close();
        MainMenu mainMenu = MainMenu.i();
        if (mainMenu != null) { mainMenu.clickSignUpButton(); }
    }

    public static void showPurchaseIOS()
    {
        NotificationUI instance = NotificationUI.i();
        if (instance.pPurchaseIOS.activeSelf == false) {
            if ( DomConfig.isPhone() ) {
                instance.pPurchaseIOS.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            }
            instance.pPurchaseIOS.SetActive(true);
        }

        // prevent auto-login
        shown = true;
    }
    public void clickPurchaseIOSSignUp( )
    {
        Close();
        MainMenu mainMenu = MainMenu.i();
        if (mainMenu != null) { mainMenu.clickSignUp(); }
    }
    public void clickPurchaseIOSClose( )
    {
        Close();
    }

	/** Shows a generic modal notification popup requiring user attention */
	public static void showStatusDialog(string title, string message, string linkText, string linkUrl) {

		NotificationUI instance = NotificationUI.i();
		// Texts and link are set only when the dialog is inactive; a second call while it is open
		// keeps the first content but still sets shown.
		if (instance.pStatusDialog.activeSelf == false) {

			instance.pStatusDialog_title.text = title;
			instance.pStatusDialog_message.text = message;
			instance.pStatusDialog_linkText.text = linkText;
			instance.pStatusDialog_linkUrl = linkUrl;

			if ( DomConfig.isPhone() ) {
				instance.pStatusDialog.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			}
			instance.pStatusDialog.SetActive(true);
		}

		// prevent auto-login
		shown = true;
	}

	public void clickStatusDialog() {
		DomUtils.openUrl(pStatusDialog_linkUrl);
	}

	public void clickStatusDialogClose() {
		Close();
	}
    // Opens a dialog to show a "halfday" end of life dialog.
    public static void showEndOfLifeDialog(string title, string message, string linkText, string linkUrl) {

        NotificationUI instance = NotificationUI.i();
        if (instance.pEndOfLifeDialog.activeSelf == false) {

            instance.pEndOfLifeDialog_title.text = title;
            instance.pEndOfLifeDialog_message.text = message;
            instance.pEndOfLifeDialog_linkText.text = linkText;
            instance.pEndOfLifeDialog_linkUrl = linkUrl;

            if (DomConfig.isPhone()) {
                instance.pEndOfLifeDialog.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            }
            // The close button is hidden each time this opens, so the dialog offers only its link.
            instance.pBtnEndDateClose.SetActive(false);
            instance.pEndOfLifeDialog.SetActive(true);
        }

        // prevent auto-login
        shown = true;
    }

    public void clickEndOfLifeDialog() {
        DomUtils.openUrl(pEndOfLifeDialog_linkUrl);
    }

    // checks if current date force close
    public static bool checkEndDate()
    {
        DateTime current = DateTime.Now;
        // Expects the setting as year, month and day separated by '-', and parses the first three
        // parts as integers.
        string[] endDateArray = DomSetting.getEndDate().Split('-');
        int year = int.Parse(endDateArray[0]); int month = int.Parse(endDateArray[1]); int day = int.Parse(endDateArray[2]);
        DateTime endDate = new DateTime(year, month, day, 0, 0, 0);
        // A result of zero or more counts the end day itself, from local midnight onward, as past
        // the end.
        if(DateTime.Compare(current, endDate) >= 0)
        {
            showEndOfLifeDialog(DomSetting.getEndOfLifeDialog_title(),DomSetting.getEndOfLifeDialog_message(), DomSetting.getEndOfLifeDialog_linkText(),DomSetting.getEndOfLifeDialog_linkUrl());
            // Closes the connection controller and returns true, so callers skip their own popups.
            DomClient.i().conn.fullCloseController();
            return true;
        }
        else
        {
            return false;
        }
    }

    public void clickEndDateClose()
    {

    }
}
