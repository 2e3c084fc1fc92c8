/*
 * Runs the server login sequence and keeps autologin credentials in PlayerPrefs, encrypted with
 * AESGCM. i() builds the singleton and loads the saved method, username and password. Each login
 * variant first passes setupLogin, which refuses while a login is running or a full user is signed
 * in. It then goes through sendLoginMessage, which adds client version and platform, caches the
 * parameters for loginBack and reconnect, and sends the message. internalLoginResult clears
 * isLoggingIn, then either fills DomUser and announces success or handles the error code, clearing
 * credentials for every code except 25.
 */
using SimpleJSON;
using System;
using UnityEngine;
using Encryption;

public class LoginManager
{
    private static LoginManager instance;

    // Current username/password - remain even when autologin is disabled
    public string currentUsername = string.Empty;
    public string currentPassword = string.Empty;

    // Autologin credentials
    private string autologinMethod;
    private string autologinUsername;
    private string autologinPassword;

    // Parameters for the reconnect call (cached after login)
    public string reconnectParameters;
    public string loginBackParameters;

    /// <summary>
    /// True for device-id logins. Such a session sets isLoggedIn but not isLoggedInFullUser, so
    /// setupLogin still allows another login.
    /// </summary>
    public bool isGuest2;

    public bool isLoggingIn;
    public bool isLoggedIn;         // This is the full user logged to server (even as "new user")
    public bool isLoggedInFullUser; // This is the full (not new) user logged to server
	public bool pCheckPlayOnTablets = false;

    public LoginManager()
    {
    }

    public static LoginManager i()
    {
        if (instance == null)
        {
            instance = new LoginManager();
            instance.initialize();
        }

        return instance;
    }

    /// <summary>
    /// Reads the saved values once. After that, setAutologin keeps the fields and PlayerPrefs in
    /// step.
    /// </summary>
    void initialize()
    {
        autologinMethod = PlayerPrefs.GetString("autologin", string.Empty);
        autologinUsername = loadUsername();
        autologinPassword = loadPassword();
    }

    /// <summary>
    /// An empty or missing preference is returned as is. A value whose decryption throws
    /// FormatException or ArgumentException is returned unchanged, so text not in the encrypted
    /// format loads as plain text. Other exception types propagate.
    /// </summary>
    private string loadUsername()
    {
        string encryptedStr = PlayerPrefs.GetString("user_username", string.Empty);
        if (string.IsNullOrEmpty(encryptedStr))
        {
            return encryptedStr;
        }


        string decryptedStr;
        try
        {
            decryptedStr = Encryption.AESGCM.SimpleDecryptWithPassword(encryptedStr, "YOUR_ENCRYPTION_SALT");
        }
        catch (FormatException)
        {   
            decryptedStr = encryptedStr;
        }
        catch (ArgumentException)
        {
            decryptedStr = encryptedStr;
        }

        return decryptedStr;
    }

    /// <summary>
    /// Same scheme as loadUsername, but for the user_password key.
    /// </summary>
    public string loadPassword()
    {
        string encryptedStr = PlayerPrefs.GetString("user_password", string.Empty);
        if (string.IsNullOrEmpty(encryptedStr))
        {
            return encryptedStr;
        }


        string decryptedStr;

        try
        {
            decryptedStr = Encryption.AESGCM.SimpleDecryptWithPassword(encryptedStr, "YOUR_ENCRYPTION_SALT");
        }
        catch (FormatException)
        {
            decryptedStr = encryptedStr;
        }
        catch (ArgumentException)
        {
            decryptedStr = encryptedStr;
        }

        return decryptedStr;
    }

    public string getAutologinMethod()
    {
        return autologinMethod;
    }

    public string getAutologinUsername()
    {
        return autologinUsername;
    }

    public string getAutologinPassword()
    {
        return autologinPassword;
    }

    /// <summary>
    /// Empty strings clear the method and both stored credentials, because the save helpers delete
    /// keys for empty values.
    /// </summary>
    public void resetAutologin()
    {
        setAutologin(string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// Null or empty deletes the key, and anything else is stored as ciphertext. Neither helper
    /// calls PlayerPrefs.Save, so callers must.
    /// </summary>
    private void internalSaveAutologinName(string username)
    {
        if (string.IsNullOrEmpty(username))
        {
            PlayerPrefs.DeleteKey("user_username");
        }
        else
        {
            string salt = "YOUR_ENCRYPTION_SALT";
            string encryptedStr = AESGCM.SimpleEncryptWithPassword(username, salt);

            PlayerPrefs.SetString("user_username", encryptedStr);
        }
    }

    private void internalSaveAutologinPassword(string password)
    {
        if (string.IsNullOrEmpty(password))
        {
            PlayerPrefs.DeleteKey("user_password");
        }
        else
        {
            string salt = "YOUR_ENCRYPTION_SALT";
            string encryptedStr = AESGCM.SimpleEncryptWithPassword(password, salt);

            PlayerPrefs.SetString("user_password", encryptedStr);
        }
    }

    /// <summary>
    /// The stored copy changes only when the autologin method is login, but the in-memory name
    /// always changes. PlayerPrefs is saved in both cases.
    /// </summary>
    public void nameChanged(string username)
    {
        if (autologinMethod == "login")
        {
            internalSaveAutologinName(username);
        }

        currentUsername = username;
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A null argument means that value is unchanged, and an unchanged value causes no write.
    /// PlayerPrefs is saved only for login autologin, the only case in which the helpers may have
    /// written.
    /// </summary>
    public void usernameOrPasswordChanged(string newUsername, string newPassword)
    {
        bool isLoginAutologin = autologinMethod == "login";

        if (newUsername != null && currentUsername != newUsername)
        {
            currentUsername = newUsername;
            if (isLoginAutologin)
            {
                internalSaveAutologinName(currentUsername);
            }
        }

        if (newPassword != null && currentPassword != newPassword)
        {
            currentPassword = newPassword;
            if (isLoginAutologin)
            {
                internalSaveAutologinPassword(currentPassword);
            }
        }

        if (isLoginAutologin)
        {
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Updates memory and PlayerPrefs together. A null or empty username or password deletes the
    /// stored copy, which is how DomFacebook clears credentials when it records facebook.
    /// </summary>
    public void setAutologin(string method, string username, string password)
    {
        autologinMethod = method;
        autologinUsername = username;
        autologinPassword = password;

        if (string.IsNullOrEmpty(method))
        {
            PlayerPrefs.DeleteKey("autologin");
        }
        else
        {
            PlayerPrefs.SetString("autologin", method);
        }

        internalSaveAutologinName(username);
        internalSaveAutologinPassword(password);

        PlayerPrefs.Save();
    }

    // Returns true if an autologin will be attempted
    public bool autologin()
    {
        bool isAutologin = false;

        // Nothing is attempted unless the controller connection is up, no one is logged in and the
        // client is not blocked. When no method is saved, the new-user welcome popup is shown
        // instead.
        if (DomClient.i().conn.isControllerConnected() && !isLoggedIn && !WebSocketConnector.clientBlocked)
        {
            if (!string.IsNullOrEmpty(autologinMethod))
            {

                switch (autologinMethod)
                {
                    case "facebook":
                        isAutologin = true;
                        // The page is asked through ExternalCall to fetch the Facebook login. The
                        // result arrives outside this method, which still returns true.
                        Application.ExternalCall("MF.fetchLogin", string.Empty);
                        break;

                    case "login":
                        string vEmail = LoginManager.i().getAutologinUsername();
                        string vPass = LoginManager.i().getAutologinPassword();
                        // Incomplete saved credentials are wiped instead of tried, and false is
                        // returned.
                        if (!string.IsNullOrEmpty(vEmail) && !string.IsNullOrEmpty(vPass))
                        {
                            isAutologin = true;
                            login(vEmail, vPass, true);
                        }
                        else
                        {
                            setAutologin(string.Empty, string.Empty, string.Empty);
                        }
                        break;

                    default:
                        break;
                }
            }
            else
            {
                NotificationUI.showNewUserWelcomePopup();
            }
        }

        return isAutologin;
    }

    // Returns true if we proceeded to login. False if we are currently logged in or logging in so we did nothing.
    bool setupLogin()
    {
        if (isLoggedInFullUser || isLoggingIn)
        {
            return false;
        }

        // Both logged-in flags are reset before the request, so a failed reply leaves the client
        // logged out.
        isLoggingIn = true;
        isLoggedIn = false;
        isLoggedInFullUser = false;

        NotificationUI.ShowLoadingIndicatorDefault(false);

        return true;
    }

    /// <summary>
    /// authenticationParameters must start with a comma, because it follows the clientVersion
    /// member. With version V, secret S and platform P the result is "clientVersion":"V",
    /// "secret":"S", "platform":"P".
    /// </summary>
    void sendLoginMessage(string authenticationParameters)
    {
        // Append the near platform.
        string platform = DomUtils.getPlatform();
        if (string.IsNullOrEmpty(platform))
        {
            platform = "Unknown";
        }

        var nearPlatformParameter = ", \"platform\":\"" + platform + "\"";

        var loginParameters =
            "\"clientVersion\":\"" + DomConfig.getVersion() + "\"" +
            authenticationParameters +
            nearPlatformParameter;

        
        
        // loginBack resends these parameters exactly, and reconnect adds the reconnect member.
        // Later retries therefore reuse the last login's credentials without the caller supplying
        // them.
        loginBackParameters = loginParameters;
        reconnectParameters = loginParameters + ", \"reconnect\":true";
        MessageManager.sendMessage("login", loginParameters, internalLoginResult);
    }

    public void login(string username, string password, bool rememberMe)
    {
        
        if (setupLogin())
        {
            // The raw username and password are saved. The cleaned copies below go only into the
            // message and the current fields.
            if (rememberMe)
            {
                setAutologin("login", username, password);
            }

            this.currentUsername = DomUtils.cleanForJSON(username);
            this.currentPassword = DomUtils.cleanForJSON(password);

            isGuest2 = false;

            pCheckPlayOnTablets = true;
            sendLoginMessage(", \"name\":\"" + currentUsername + "\", \"password\":\"" + currentPassword + "\"");
            
        }
    }

    public void loginGuest2()
    {
        if (setupLogin())
        {
            isGuest2 = true;
            // Uses the device's unique identifier as the appleId member, which makes this a guest
            // session.
            sendLoginMessage(", \"appleId\":\"" + SystemInfo.deviceUniqueIdentifier + "\"");
        }
    }

    public void loginSecret(string secret)
    {
        if (setupLogin())
        {
            isGuest2 = false;
            sendLoginMessage(", \"secret\":\"" + DomUtils.cleanForJSON(secret) + "\"");
        }
    }

    public bool loginBack()
    {
        if (!string.IsNullOrEmpty(loginBackParameters))
        {
            MessageManager.sendMessage("login", loginBackParameters, internalLoginResult);
            return true;
        }
        else
        {
            return false;
        }
    }

    // Returns true if parameters were available to attempt a relogin with
    public bool reconnect()
    {
        if (!string.IsNullOrEmpty(reconnectParameters))
        {
            MessageManager.sendMessage("login", reconnectParameters, internalLoginResult);
            return true;
        }
        else
        {
            return false;
        }
    }

    void loginSuccess(JSONNode data)
    {
        isLoggedIn = true;
        isLoggedInFullUser = !isGuest2;

        // Balances start at 0 here. The ducat balance is filled later through setProducts.
        DomUser.i().setupLoggedIn(data["name"].Value, data["avatarId"].Value, data["playerId"].Value,
            0, 0, 0);

        DomUser.i().pToken = data["token"].Value;
        DomUser.i().pCrossDevicePlayerPref = data["crossDevicePlayerPref"];

        // On the facebookWebGL platform the header is left as it is, instead of being replaced
        // with the local token.
        if (DomConfig.getWebGLPlatform() != "facebookWebGL")
        {
            string vAuth = ", \"authAgent\":\"local\",\"token\":\"" + DomUser.i().pToken + "\"";
            DomClient.i().setHeader(vAuth);
        }

        // User signed in, must tell analytics server about this game!
        DomClient.i().sendGameStartedEvent();

        DomSetting.reinitialize();

        DomClient.i().pAATKitController.mInitSession(data["paid"].AsBool, data["experienced"].AsBool, data["firstPlay"].AsBool);

        NotificationUI.HideLoadingIndicator(true);

        bool showSubscriptionNotice = false;
        // A missing showSubscriptionNotice leaves the notice off.
        if (data["showSubscriptionNotice"] != null)
        {
            showSubscriptionNotice = data["showSubscriptionNotice"].AsBool;
        }

        NotificationManager.dispatch(new LoginNotification(showSubscriptionNotice));
    }

    public void internalLoginResult(JSONNode data)
    {
        // Cleared first, so any result, including an error, allows a new attempt.
        isLoggingIn = false;
        string vResult = data["result"].Value;

        if (vResult == "OK")
        {
            loginSuccess(data);
        }
        else
        {
            NotificationUI.HideLoadingIndicator(true);
            int resultCode = data["resultCode"].AsInt;

            // Code 25 leaves login state and credentials untouched. It shows the reconnect-failed
            // panel only when a gameplay HUD exists.
            if (resultCode == 25)
            {
                if (GamePlayHud.i() != null)
                {
                    GamePlayHud.i().pReconnectFailed.show(true);
                }
            }
            else
            {
                isLoggedIn = false;
                isLoggedInFullUser = false;
                currentUsername = string.Empty;
                currentPassword = string.Empty;
                i().resetAutologin();

                if(resultCode == 16)
                {
                    // Code 16 returns without dispatching a notification. The dialog's button
                    // opens the social-to-local page.
                    string errorCode16Text = "Your account needs a password before you can sign in. You can add a password by clicking the button below";

                    NotificationUI.ShowNotification("Error Signing In", errorCode16Text,
                        "Add Password", errorCode16CloseHandler);

                    return;
                }
                else if (resultCode == 35)
                {
                    // Code 35 also resets DomUser to a guest and fails the connection's reconnect
                    // before dispatching the failure.
                    resetAutologin();
                    DomUser.i().setLoggedOut();

                    DomClient.i().conn.failReconnect();
                    NotificationManager.dispatch(new LoginNotification(resultCode, vResult));
                }
                else if(resultCode == 37)
                {
                    // Code 37 dispatches nothing. It clears the guest flag and requests products.
                    isGuest2 = false;
                    DomUser.i().sendGetProducts();
                }
                else
                {
                    NotificationManager.dispatch(new LoginNotification(resultCode, vResult));
                }
            }
        }
    }

    public void openLinkToSocialSignIn()
    {
        // The page path sits under DomConfig's base URL and carries the platform as a query value.
        DomUtils.openUrl(DomConfig.getUrlMFP() + "fun/dominion/socialToLocal?platform=" + DomConfig.getDeltaDNAPlatform());
    }
    public void errorCode16CloseHandler()
    {
        NotificationUI.closeInstance();
        openLinkToSocialSignIn();
    }

    public void signedOutByAnotherClient(string text)
    {
        // logout is called with false, so it sends the logout message to the server. setLoggedOut
        // then resets DomUser.
        logout(false);
        DomUser.i().setLoggedOut();
        NotificationUI.ShowLogoutIndicator(text);
    }

    /// <summary>
    /// Always clears autologin and both logged-in flags, and leaves isLoggingIn unchanged. The
    /// server logout message is skipped only when signedOutByAnotherClient is true.
    /// </summary>
    public void logout(bool signedOutByAnotherClient = false)
    {
        NotificationUI.ShowLoadingIndicatorDefault(false);

        isLoggedIn = false;
        isLoggedInFullUser = false;

        if (!signedOutByAnotherClient)
        {
            DomClient.i().conn.sendController("{\"message\":\"logout\"}");
        }

        resetAutologin();

        NotificationManager.dispatch(new LogoutNotification(signedOutByAnotherClient));
    }
}
