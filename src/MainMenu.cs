using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Lobby screen. Owns the sub-screens (play view, store, campaign map, leaderboard, kingdom
/// builder), the shared suggestion and combo boxes, and the sign-in, sign-up, forgot-password and
/// profile forms. Showing a sub-screen hides the others.
/// </summary>
public class MainMenu : MonoBehaviour
{
	private static MainMenu _instance = null;

	// Sub-screens
	public StoreTopMenu pStoreTop;
	public PlayView pPlayView;
	public CampaignMap pAdventures;
	public KingdomBuilder pKingdomBuilder;
	public Leaderboard pLeaderboard;
	public MenuSelectYourAvatar pSelectAvatar;

	// Lists shown next to the button that opens them
	public ComboBoxSelector kingdomComboBox;
	public SuggestionBox challengeeSuggestionBox;
	public SuggestionBox vpSuggestionBox;

	public Canvas pChallengeDialogCanvas;
	private ChallengeDialogue pChallengeDialogue;

	// Logged-in and logged-out views
	public GameObject pLoggedInView;
	public GameObject pLoggedOutView;
	public Text pPlayerName;
	public GameObject pBtnSignOut;

	// Sign-in form
	public GameObject pLoginView;
	public InputField pLoginName;
	public InputField pLoginPassword;
	public Toggle pLoginRememberMe;

	// Sign-up form
	public GameObject pSignUpView;
	public InputField pSignUpName;
	public InputField pSignUpPassword;
	public InputField pSignUpEmail;

	// Forgot-password form
	public GameObject pForgotPasswordView;
	public InputField pForgotPasswordEmail;

	// Profile form
	public GameObject pProfileView;
	public InputField pProfileName;
	public InputField pProfileEmail;
	public InputField pProfilePassword;
	public Image pProfileAvatar;

	// Shown over the current screen when a guest reaches something that needs an account
	public GameObject pPleaseLoginView;
	public Text pPleaseLoginText;

	/// <summary>
	/// Page under DomConfig.getUrlMFP() opened by clickTerms_of_Services.
	/// </summary>
	public string pTermsOfServicesPage = "terms";

	/// <summary>
	/// Set by CampaignMapZoom once the phone zoom has been applied.
	/// </summary>
	public bool pPhoneFirstUser = false;

	/// <summary>
	/// True while an updateProfile request waits for updateProfileResult.
	/// </summary>
	public bool savingProfile = false;

	/// <summary>
	/// The campaign map was opened before anyone was logged in; its data is asked for after login.
	/// </summary>
	private bool pAdventuresWaitLogin = false;
	/// <summary>
	/// A sign-up without an e-mail asks once for one; Continue in that popup signs up without it.
	/// </summary>
	private bool pEmailAsked = false;
	private string pSignUpPendingName;
	private string pSignUpPendingPassword;
	private bool pProfilePending = false;
	private string pProfilePendingName;
	private string pProfilePendingEmail;
	private string pProfilePendingPassword;

	public static MainMenu i()
	{
		// Components created with the menu can ask for it before its Awake has run.
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(MainMenu)) as MainMenu;
		}
		return _instance;
	}

	void Awake()
	{
		_instance = this;

		pStoreTop.gameObject.SetActive(false);
		pPlayView.gameObject.SetActive(false);
		pAdventures.gameObject.SetActive(false);
		pKingdomBuilder.gameObject.SetActive(false);
		pLeaderboard.gameObject.SetActive(false);
		pSelectAvatar.gameObject.SetActive(false);
		kingdomComboBox.gameObject.SetActive(false);
		challengeeSuggestionBox.gameObject.SetActive(false);
		vpSuggestionBox.gameObject.SetActive(false);
		hideForms();

		NotificationManager.addListener(LoginNotification.EVENT_NAME, loginHandler);
		NotificationManager.addListener(LogoutNotification.EVENT_NAME, logoutHandler);
	}

	void Start()
	{
		refreshView();

		// Back from a game through Continue: a campaign game reopens the map (its act reopens when
		// the owned expansions arrive), any other game the play view.
		DomUser du = DomUser.i();
		if (du.isContinueButton)
		{
			du.isContinueButton = false;
			if (du.isCampaignGame)
			{
				clickAdventures();
			}
			else
			{
				clickPlay();
			}
		}
	}

	void OnDestroy()
	{
		NotificationManager.removeListener(LoginNotification.EVENT_NAME, loginHandler);
		NotificationManager.removeListener(LogoutNotification.EVENT_NAME, logoutHandler);
		if (_instance == this)
		{
			_instance = null;
		}
	}

	//-- views --------------------------------------------------------------------------------//

	private void refreshView()
	{
		bool fullUser = LoginManager.i().isLoggedInFullUser;
		pLoggedInView.SetActive(fullUser);
		pLoggedOutView.SetActive(!fullUser);
		pPlayerName.text = DomUser.i().playerName;
		pBtnSignOut.SetActive(fullUser && !DomClient.i().pHideSignOut);
		setProfileAvatar(DomUser.i().pAvatar);
	}

	private void hideForms()
	{
		pLoginView.SetActive(false);
		pSignUpView.SetActive(false);
		pForgotPasswordView.SetActive(false);
		pProfileView.SetActive(false);
		pPleaseLoginView.SetActive(false);
	}

	/// <summary>
	/// Closes every open sub-screen except keep, each the way its own back button does. The store
	/// is left open for the campaign map when keepStore is set: the store closes itself once the map
	/// is showing.
	/// </summary>
	private void closeSubScreens(MonoBehaviour keep, bool keepStore = false)
	{
		hideForms();
		if (keep != pPlayView && pPlayView.gameObject.activeSelf)
		{
			pPlayView.clickCancel();
		}
		if (keep != pAdventures && pAdventures.gameObject.activeSelf)
		{
			pAdventures.clickMainMenu();
		}
		if (keep != pStoreTop && !keepStore && pStoreTop.gameObject.activeSelf)
		{
			ScreenWithBackButton.removeFromStack(pStoreTop);
			pStoreTop.gameObject.SetActive(false);
		}
		if (keep != pLeaderboard && pLeaderboard.gameObject.activeSelf)
		{
			pLeaderboard.hideDialogue();
		}
		if (pKingdomBuilder.gameObject.activeSelf)
		{
			pKingdomBuilder.hide();
		}
		pSelectAvatar.gameObject.SetActive(false);
	}

	private void showForm(GameObject form)
	{
		closeSubScreens(null);
		form.SetActive(true);
	}

	public void clickCloseForm()
	{
		hideForms();
	}

	/// <summary>
	/// Shown over the current screen; its buttons lead to clickLogin and clickSignUp.
	/// </summary>
	public void setViewPleaseLogin(string reason)
	{
		hideForms();
		if (reason == "requireLogin")
		{
			pPleaseLoginText.text = "Please sign in or sign up to continue.";
		}
		else
		{
			pPleaseLoginText.text = reason;
		}
		pPleaseLoginView.SetActive(true);
	}

	//-- login events -------------------------------------------------------------------------//

	public void loginHandler(Notification notification)
	{
		LoginNotification n = (LoginNotification)notification;
		if (n.resultCode == 0 && n.error == null)
		{
			pLoginView.SetActive(false);
			pSignUpView.SetActive(false);
			pPleaseLoginView.SetActive(false);
			refreshView();
			// The store's screens, the game-over screen's too, read this account's products.
			DomUser.i().sendGetProducts();

			// The map shows what this account owns.
			if (pAdventuresWaitLogin || pAdventures.gameObject.activeSelf)
			{
				pAdventuresWaitLogin = false;
				requestOwnedExpansions();
			}

			if (n.showSubscriptionNotice)
			{
				NotificationUI.showSubscriptionNotice();
			}
		}
		else
		{
			pAdventuresWaitLogin = false;
			refreshView();
			if (!string.IsNullOrEmpty(n.error))
			{
				NotificationUI.ShowNotification("Error Signing In", n.error);
			}
		}
	}

	public void logoutHandler(Notification notification)
	{
		refreshView();
	}

	//-- sign in / sign up / sign out ---------------------------------------------------------//

	public void clickLogin()
	{
		showForm(pLoginView);
		if (pLoginName.text == string.Empty)
		{
			string saved = LoginManager.i().getAutologinUsername();
			pLoginName.text = saved != null ? saved : string.Empty;
		}
		pLoginPassword.text = string.Empty;
	}

	/// <summary>
	/// Submit of the sign-in form.
	/// </summary>
	public void clickLoginButton()
	{
		string name = pLoginName.text.Trim();
		string password = pLoginPassword.text;
		if (name == string.Empty || password == string.Empty)
		{
			NotificationUI.ShowNotification("Sign In", "Please enter your username and password.");
			return;
		}
		LoginManager.i().login(name, password, pLoginRememberMe.isOn);
	}

	public void clickForgotPassword()
	{
		showForm(pForgotPasswordView);
	}

	/// <summary>
	/// Submit of the forgot-password form; the reply comes back through forgotPasswordDone.
	/// </summary>
	public void clickForgotPasswordButton()
	{
		string email = pForgotPasswordEmail.text.Trim();
		if (email == string.Empty)
		{
			NotificationUI.ShowNotification("Forgot Password", "Please enter your e-mail address.");
			return;
		}
		NotificationUI.ShowLoadingIndicatorDefault(false);
		DomClient.i().conn.sendController("{\"message\":\"forgotPassword\", \"email\":\"" + DomUtils.cleanForJSON(email) + "\"}");
	}

	public void forgotPasswordDone(string error)
	{
		NotificationUI.HideLoadingIndicator(true);
		if (error == null)
		{
			pForgotPasswordView.SetActive(false);
			NotificationUI.ShowNotification("Forgot Password", "An e-mail to reset your password has been sent.");
		}
		else
		{
			NotificationUI.ShowNotification("Forgot Password", error);
		}
	}

	public void clickSignUp()
	{
		pEmailAsked = false;
		showForm(pSignUpView);
	}

	/// <summary>
	/// Back to the sign-up form with the e-mail field selected (Add Email in the e-mail popup).
	/// </summary>
	public void clickSignUpAddEmail()
	{
		if (!pSignUpView.activeSelf)
		{
			showForm(pSignUpView);
		}
		pSignUpEmail.Select();
	}

	/// <summary>
	/// Submit of the sign-up form; also Continue in the e-mail popup. On success the new account
	/// signs in.
	/// </summary>
	public void clickSignUpButton()
	{
		string name = pSignUpName.text.Trim();
		string password = pSignUpPassword.text;
		string email = pSignUpEmail.text.Trim();
		if (name == string.Empty || password == string.Empty)
		{
			NotificationUI.ShowNotification("Sign Up", "Please enter a username and a password.");
			return;
		}
		if (email == string.Empty && !pEmailAsked)
		{
			pEmailAsked = true;
			NotificationUI.showNotificationEmailIOS();
			return;
		}

		pSignUpPendingName = name;
		pSignUpPendingPassword = password;
		NotificationUI.ShowLoadingIndicatorDefault(false);
		MessageManager.sendMessage("signUp",
			"\"name\":\"" + DomUtils.cleanForJSON(name) + "\", \"password\":\"" + DomUtils.cleanForJSON(password) +
			"\", \"email\":\"" + DomUtils.cleanForJSON(email) + "\"", signUpResult);
	}

	public void signUpResult(JSONNode data)
	{
		NotificationUI.HideLoadingIndicator(true);
		if (data["result"].Value == "OK")
		{
			pSignUpView.SetActive(false);
			LoginManager.i().login(pSignUpPendingName, pSignUpPendingPassword, true);
		}
		else
		{
			NotificationUI.ShowNotification("Error Signing Up", data["result"].Value);
		}
	}

	public void clickSignOut()
	{
		LoginManager.i().logout();
	}

	/// <summary>
	/// Reply to logout: the user is a guest again and the lobby goes back to its main view.
	/// </summary>
	public void signOutDone()
	{
		DomUser.i().setLoggedOut();
		closeSubScreens(null);
		refreshView();
	}

	//-- profile ------------------------------------------------------------------------------//

	public void clickProfile()
	{
		if (!LoginManager.i().isLoggedInFullUser)
		{
			setViewPleaseLogin("requireLogin");
			return;
		}
		showForm(pProfileView);
		pProfileName.text = DomUser.i().playerName;
		pProfileEmail.text = DomUser.i().playerEmail;
		pProfilePassword.text = string.Empty;
		setProfileAvatar(DomUser.i().pAvatar);
	}

	public void clickChangeAvatar()
	{
		pSelectAvatar.setView(DomUser.i().pAvatar);
	}

	public void setProfileAvatar(string avatarId)
	{
		if (!string.IsNullOrEmpty(avatarId))
		{
			pProfileAvatar.sprite = ResourceHelper.getAvatarHead(avatarId);
		}
	}

	/// <summary>
	/// Submit of the profile form; an empty password field keeps the password.
	/// </summary>
	public void clickSaveProfile()
	{
		string name = pProfileName.text.Trim();
		if (name == string.Empty)
		{
			NotificationUI.ShowNotification("Profile", "Please enter a username.");
			return;
		}
		pProfilePending = true;
		pProfilePendingName = name;
		pProfilePendingEmail = pProfileEmail.text.Trim();
		pProfilePendingPassword = pProfilePassword.text;
		savingProfile = true;
		NotificationUI.ShowLoadingIndicatorDefault(false);
		DomUser.i().updateProfile(pProfilePendingName, pProfilePendingEmail, pProfilePendingPassword);
	}

	/// <summary>
	/// Reply to updateProfile (profile form or avatar): null on success, else the server's text.
	/// </summary>
	public void updateProfileDone(string error)
	{
		savingProfile = false;
		NotificationUI.HideLoadingIndicator(true);
		if (error != null)
		{
			pProfilePending = false;
			NotificationUI.ShowNotification("Error Saving Profile", error);
			return;
		}

		if (pProfilePending)
		{
			pProfilePending = false;
			DomUser.i().playerName = pProfilePendingName;
			DomUser.i().playerEmail = pProfilePendingEmail;
			// The stored sign-in follows the new name and password.
			LoginManager.i().usernameOrPasswordChanged(pProfilePendingName,
				pProfilePendingPassword == string.Empty ? null : pProfilePendingPassword);
			pProfileView.SetActive(false);
		}
		refreshView();
	}

	//-- sub-screens --------------------------------------------------------------------------//

	public void clickPlay()
	{
		if (!LoginManager.i().isLoggedIn)
		{
			setViewPleaseLogin("requireLogin");
			return;
		}
		if (pPlayView.gameObject.activeSelf)
		{
			return;
		}
		closeSubScreens(pPlayView);
		pPlayView.setView();
	}

	public void clickStore()
	{
		closeSubScreens(pStoreTop);
		if (pStoreTop.gameObject.activeSelf)
		{
			return;
		}
		// The store shows the products of this account (a guest's: the prices), so it opens when they arrive.
		MessageManager.sendMessage("getProducts", null, storeProductsResult);
	}

	private void storeProductsResult(JSONNode data)
	{
		DomUser.i().getProductsResult(data);
		if (!DomUser.i().hasProducts() || pStoreTop.gameObject.activeSelf)
		{
			return;
		}
		if (LoginManager.i().isLoggedIn)
		{
			pStoreTop.setView();
		}
		else
		{
			pStoreTop.setViewGuest();
		}
	}

	/// <summary>
	/// Store page of a locked campaign set; its back button returns to the campaign map.
	/// </summary>
	public void campaignInfoSet(string set)
	{
		closeSubScreens(pStoreTop);
		if (!pStoreTop.gameObject.activeSelf)
		{
			pStoreTop.setView();
		}
		pStoreTop.pSetInfo.setViewCampaign(set);
	}

	/// <summary>
	/// Opens the campaign map and asks for the owned expansions. With nobody logged in, a guest
	/// login runs first.
	/// </summary>
	public void clickAdventures()
	{
		closeSubScreens(pAdventures, true);
		if (!pAdventures.gameObject.activeSelf)
		{
			pAdventures.gameObject.SetActive(true);
			ScreenWithBackButton.addToStack(pAdventures);
		}

		LoginManager lm = LoginManager.i();
		if (lm.isLoggedIn)
		{
			requestOwnedExpansions();
		}
		else if (lm.isLoggingIn)
		{
			pAdventuresWaitLogin = true;
		}
		else if (DomConfig.pGuest2Enabled)
		{
			pAdventuresWaitLogin = true;
			lm.loginGuest2();
		}
		else
		{
			setViewPleaseLogin("requireLogin");
		}
	}

	private void requestOwnedExpansions()
	{
		pAdventures.ResetAvailableAreas();
		NotificationUI.ShowLoadingIndicatorDefault(false);
		DomUser.i().getOwnedExpansions();
		// The map's lock icons offer a set by the products' list.
		if (!DomUser.i().hasProducts())
		{
			DomUser.i().sendGetProducts();
		}
	}

	public void getOwnedExpansionsResult(JSONNode data, bool error)
	{
		if (pAdventures.gameObject.activeSelf)
		{
			pAdventures.getOwnedExpansionsResult(data, error);
		}
		else
		{
			NotificationUI.HideLoadingIndicator(true);
		}
	}

	public void clickLeaderboardView(bool show)
	{
		if (show)
		{
			closeSubScreens(pLeaderboard);
			pLeaderboard.showDialogue();
		}
		else
		{
			pLeaderboard.hideDialogue();
		}
	}

	public void clickTerms_of_Services()
	{
		DomUtils.openUrl(DomConfig.getUrlMFP() + pTermsOfServicesPage);
	}

	public ChallengeDialogue getChallengeDialogue()
	{
		if (pChallengeDialogue == null)
		{
			pChallengeDialogue = ChallengeDialogue.create(pChallengeDialogCanvas);
		}
		return pChallengeDialogue;
	}

	/// <summary>
	/// Lobby chat line, written to the play view's chat.
	/// </summary>
	public void addTextChat(string fromRichText, string messageRichText, string from, string avatarId)
	{
		pPlayView.pChatText.addText(fromRichText, messageRichText, false, from, avatarId);
	}

	//-- settings (the options toggles are on when the setting is off) ------------------------//

	public void musicToggle(bool on)
	{
		DomSetting.setMusicEnabled(!on);
	}

	public void soundFXToggle(bool on)
	{
		DomSetting.setSoundFxEnabled(!on);
	}
}
