/*
 * Wraps Facebook login and canvas payment in a scene singleton that is created lazily.
 * loginFacebook registers two callbacks on the DomFacebookUnity singleton and starts its login. On
 * success, LoadFacebookData reads the access token, gives DomClient an authenticator fragment and
 * asks the server to log the player in. The server's reply then starts a Graph API request that
 * fills in the user's id and first name. A failed login, or a live session that still has no name,
 * goes to logout, which clears the cached name, id and token.
 */
using Facebook;
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class DomFacebook : MonoBehaviour
{
    private string pName;
    private string pId;
    private string pToken;
    private DomFacebookUnity pFB;
    /// <summary>
    /// Maps the game's purchase keys to the identifiers that pay appends to pOgPaymentUrl.
    /// setPayIds fills it during Awake.
    /// </summary>
    private Dictionary<string, string> pPayIds;
    /// <summary>
    /// Base address of the payment object endpoint. pay appends one product identifier to it.
    /// </summary>
    private string pOgPaymentUrl = "http://api01.prod.dominion.example:8080/fun/fb/og/";


    #region Variables Members
    /// <summary>
    /// Assigned in Awake, not in i(), so the component that woke last is the instance.
    /// </summary>
    private static DomFacebook _instance = null;
    #endregion


    #region Methods Members
    /// <summary>
    /// Creates the singleton on first use. Later calls return the cached component.
    /// </summary>
    public static DomFacebook i()
    {

        if (_instance == null)
        {
            // Added to an object of its own, so Awake runs and sets _instance and pFB.
            GameObject go = new GameObject("DomFacebook");
            go.AddComponent<DomFacebook>();
        }
        return _instance;

    }
    #endregion

    #region Unity Methods

    private void Awake()
    {
        _instance = this;

        pName = string.Empty;
        pId = string.Empty;
        pToken = string.Empty;

        // Keeps the Facebook SDK component alive across scene loads. FindObjectOfType returns null
        // when the scene holds no AbstractFacebook.
        var facebook = FindObjectOfType(typeof(AbstractFacebook)) as AbstractFacebook;
        DontDestroyOnLoad(facebook);


        // The DomFacebookUnity constructor starts FB.Init, so the first call here begins SDK
        // initialisation. Login does nothing until that finishes.
        pFB = DomFacebookUnity.i();

        setPayIds();
    }

    /// <summary>
    /// Rebuilds the table from scratch. Dictionary.Add throws on a duplicate key, so each purchase
    /// key may appear only once.
    /// </summary>
    public void setPayIds()
    {
        pPayIds = new Dictionary<string, string>();

        pPayIds.Add("buy_gokoins_1", "50ef25d3cacfbf3f5fe3e191");
        pPayIds.Add("buy_gokoins_2", "4f94fd7f39fc9978770c6e22");
        pPayIds.Add("buy_gokoins_3", "4f94fd7f39fc9978770c6e26");
        pPayIds.Add("buy_gokoins_4", "4f94fd7f39fc9978770c6e25");
        pPayIds.Add("buy_gokoins_5", "50ef25e0cacfbf3f5fe3e192");
        pPayIds.Add("buy_gokoins_6", "50ef25e9cacfbf3f5fe3e193");
        pPayIds.Add("buy_coins_1", "50ef0d67514a5bb8b022854e");
        pPayIds.Add("buy_coins_2", "5012af51ffa10640d0225486");
        pPayIds.Add("buy_coins_3", "502b2c3825e7878f9c8e5727");
        pPayIds.Add("buy_coins_4", "502b2ca11c8cda4f46172f03");
        pPayIds.Add("buy_coins_5", "502b2cd356c1ee65c8fda6b3");

    }

    /// <summary>
    /// An id not registered in setPayIds throws KeyNotFoundException. DomFacebookUnity.pay handles
    /// the payment result by reloading the player.
    /// </summary>
    public void pay(string id)
    {

        string vPayId = pPayIds[id];

        string vPayurl = pOgPaymentUrl + vPayId;

        pFB.pay(vPayurl);
    }

    public void loginFacebook()
    {
        // Marks a login as in progress, so readyToLogin reports false until one of the two
        // callbacks clears the flag.
        pFB.isLogging = true;

        // Both callbacks must be set before loginFacebook, because DomFacebookUnity invokes them
        // without a null check.
        pFB.SetserverErrorCallback(onFacebookLoggingError);
        pFB.SetSuccessCallback(onFacebookLoggingSuccess);
        pFB.loginFacebook();
    }

    private void onFacebookLoggingError()
    {
        pFB.isLogging = false;
        logout();
    }

    private void onFacebookLoggingSuccess()
    {
        pFB.isLogging = false;
        LoadFacebookData();
    }

    /// <summary>
    /// Clears local Facebook state. Passing an empty string to setAuthenticator gives DomClient an
    /// empty fragment.
    /// </summary>
    public void logout()
    {
        pFB.logoutFacebook();
        pName = string.Empty;
        pId = string.Empty;
        pToken = string.Empty;

        setAuthenticator(string.Empty);

    }

    /// <summary>
    /// A live Facebook session counts as stale until getMeNative has stored a name. Such a session
    /// is logged out here and reported as not logged in.
    /// </summary>
    public bool isLogin()
    {
        if (pFB.isLoggedFacebook() && getUserName() == string.Empty)
        {
            logout();
            return false;

        }
        return pFB.isLoggedFacebook();
    }

    /// <summary>
    /// Asks the Graph API for id and first name using the cached token. On a network error, or if
    /// parsing gives no node, pId and pName keep their previous values.
    /// </summary>
    private System.Collections.IEnumerator getMeNative()
    {
        
         string vUrl = "https://graph.facebook.com/me?fields=id,first_name&&access_token=" + pToken;
        
        var www = new WWW(vUrl);

        yield return www;

        if (www.error != null)
        {
            yield break;
        }
      
        var vJSONResult = JSON.Parse(www.text);

        if (vJSONResult != null)
        {
            pId = vJSONResult["id"];
            pName = vJSONResult["first_name"];
        }
        
    }

    /// <summary>
    /// Builds a fragment of the form , "fbtoken":"..." from pToken, so callers set pToken first, as
    /// LoadFacebookData does. setAutologin with null credentials deletes any stored username and
    /// password and records facebook as the method.
    /// </summary>
    private void setAuthenticator(string token)
    {
        string vToken = string.Empty;

        if(token != string.Empty)
        {
            vToken = ", \"fbtoken\":\"" + pToken + "\"";
        }

        DomClient.i().setAuthenticator(vToken, false);
        LoginManager.i().setAutologin("facebook", null, null);
    }


    /// <summary>
    /// Order matters: read the token, set the authenticator, then send the server login with the
    /// facebook agent. The reply goes to loginPlayerCallback.
    /// </summary>
    private void LoadFacebookData()
    {
        pToken = DomFacebookUnity.i().getTokenFacebook();
        setAuthenticator(pToken);

        DomClient.i().loginPlayer("\"authorizationAgent\":\"facebook\"", loginPlayerCallback);
    }

    /// <summary>
    /// The player node is not read. The callback only starts the Graph request for name and id, as
    /// a coroutine on this component.
    /// </summary>
    public void loginPlayerCallback(JSONNode aPlayer)
    {
        StartCoroutine(getMeNative());
    }
    public string getUserName()
    {
        return pName;
    }

    public string getUserID()
    {
        return pId;
    }
    public string getToken()
    {
        return pToken;
    }

    #endregion


}
