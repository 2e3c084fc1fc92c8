/*
 * Plain C# singleton around the Facebook SDK's static FB calls. The constructor starts FB.Init.
 * Login, logout, invitations and feed posts are gated on isInit and do nothing until
 * OnInitComplete has run. Login results go to CallbackLogin, which fires the success or error
 * delegate that DomFacebook registers beforehand. Payments go through FB.Canvas.Pay and finish by
 * asking DomClient to reload the player. isLoggedFacebook combines FB.IsLoggedIn with the local
 * isLogged flag.
 */
using Facebook;
using UnityEngine;
using SimpleJSON;

public class DomFacebookUnity
{
    
    /// <summary>
    /// Every SDK callback overwrites this with an Error or Success prefix followed by the response
    /// text.
    /// </summary>
    private string lastResponseFacebook = string.Empty;
    /// <summary>
    /// When true, login succeeds without calling the SDK and getTokenFacebook returns a fixed
    /// string.
    /// </summary>
    private bool testEditor = false;
    private bool isInit = false;
    private bool _isLogging = false;
    private bool _isLogged = false;

    /// <summary>
    /// DomFacebook sets both delegates before each login, and they are invoked without null checks.
    /// </summary>
    FacebookResponseCallback errorResponseCallback;
    FacebookResponseCallback successResponseCallback;

    public DomFacebookUnity()
    {
        CallFBInit();
    }

	#region Variables Members
    private static DomFacebookUnity _instance = null;
    public bool isLogging { get { return _isLogging; } set { _isLogging = value; } }
    public bool isLogged { get { return _isLogged; } set { _isLogged = value; } }

    
    public delegate void FacebookResponseCallback();

    public void SetserverErrorCallback(FacebookResponseCallback callback)
    {
        errorResponseCallback = callback;
    }

    public void SetSuccessCallback(FacebookResponseCallback callback)
    {
        successResponseCallback = callback;
    }
	#endregion



    /// <summary>
    /// Result handler for the Graph request in CallGetAuthResponse. It only records the response
    /// text.
    /// </summary>
    private void Callback(FBResult result)
    {
        if (result.Error != null)
        {
            lastResponseFacebook = "Error Response:\n" + result.Error;
        }
        else
        {
            lastResponseFacebook = "Success Response:\n" + result.Text;
        }
    }

    /// <summary>
    /// An error result, or a result with no logged-in session, fires the error delegate. On success
    /// the /me request starts before the success delegate runs, but its reply arrives later, so the
    /// success path does not wait for it.
    /// </summary>
    private void CallbackLogin(FBResult result)
    {
        if (result.Error != null)
        {
            lastResponseFacebook = "Error Response:\n" + result.Error;
            errorResponseCallback();
        }
        else
        {
            lastResponseFacebook = "Success Response:\n" + result.Text;
            if (FB.IsLoggedIn)
            {
                CallGetAuthResponse();
                successResponseCallback();
            }else
            {
                errorResponseCallback();
            }
        }
    }

    void CallGetAuthResponse()
    {
        FB.API("/me?fields=id,first_name,friends.limit(100).fields(first_name,id)", HttpMethod.GET, Callback);
    }

    void CallFBLogin()
    {
        
        // Requests the email and publish_actions permissions. The answer arrives in CallbackLogin.
        FB.Login("email,publish_actions", CallbackLogin);
    }

    private void CallFBLogout()
    {
        FB.Logout();
    }

    private void CallFBInit()
    {
        // OnInitComplete sets isInit. The hide handler ignores visibility changes.
        FB.Init(OnInitComplete, OnHideUnity);
    }

    private void OnInitComplete()
    {
        isInit = true;
    }

    private void OnHideUnity(bool isGameShown)
    {

    }


    #region Methods Members
    /// <summary>
    /// The first call constructs the object and so starts FB.Init.
    /// </summary>
    public static DomFacebookUnity i()
    {

        if (_instance == null)
        {
            _instance = new DomFacebookUnity();
        }
        return _instance;

    }

    /// <summary>
    /// Dispose has an empty body, so this only drops the cached instance. The next i() builds a new
    /// object and calls FB.Init again.
    /// </summary>
    public static void DeleteFacebookUnity()
    {
        if (_instance != null)
        {
            _instance.Dispose();
            _instance = null;
        }
    }

    /// <summary>
    /// Before init completes, and outside editor test mode, this does nothing and neither delegate
    /// fires. The caller's isLogging then stays true.
    /// </summary>
    public void loginFacebook()
    {
        if (testEditor)
        {
            
            successResponseCallback();
        }
        else if (isInit)
        {
            CallFBLogin();
        }
    }

    /// <summary>
    /// Clears the local flag even before init. FB.Logout runs only after init.
    /// </summary>
    public void logoutFacebook()
    {
        isLogged = false;
        if (isInit)
        {
            CallFBLogout();
        }
    }

    /// <summary>
    /// True only when init is done, no login is in progress, and neither the SDK nor the local flag
    /// reports a session.
    /// </summary>
    public bool readyToLogin()
    {
        return (isInit && !isLogging && !isLoggedFacebook());
    }

    

    public bool isLoggedFacebook()
    {
        return (FB.IsLoggedIn || isLogged);
    }

    public string getTokenFacebook()
    {
        if (testEditor) { return "YOUR_FACEBOOK_TEST_ACCESS_TOKEN"; }
        return FB.AccessToken;
    }

    #endregion



    #region Facebook
    // Invitacion a amigos en facebook
    public void sendInvitationFacebook()
    {
        if (isInit)
        {
            // The recipient list is null here, while the overload below passes the given user ids.
            FB.AppRequest(
            "Join me on the Dominion!",
            null,
            null,
            null,
            null,
            string.Empty,
            "Invitation",
            null
            );
        }
    }

    // Onvitacion a amigos en facebook con los ids
    public void sendInvitationFacebook(string[] users)
    {
        if (isInit)
        {
            FB.AppRequest(
            "Join me on the Dominion!",
            users,
            null,
            null,
            null,
            string.Empty,
            "Invitation",
            null
            );
        }
    }
    #endregion



    #region Feed
    // Wall post en facebook
    private void postCallback(FBResult result)
    {
    }
    public void postFacebook(string aName, string aDescription, string aImage, string aCaption, string aLink, GameObject objectDelegate)
    {
        if (isInit)
        {
            
            // FB.Feed receives the link, name, caption, description and picture, with the
            // remaining string arguments empty. postCallback ignores the result.
            FB.Feed(
            string.Empty,
            aLink,
            aName,
            aCaption,
            aDescription,
            aImage,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            null,
            postCallback
            );
        }
    }
    #endregion



    public void pay(string url)
    {
        // Uses the purchaseitem action with quantity 1. Whatever the response, the callback asks
        // DomClient to fetch the player again so balances reflect the purchase.
        FB.Canvas.Pay(
            url,
            "purchaseitem",
            1,
            null,
            null,
            null,
            null,
            null,
            delegate (FBResult response)
            {
                DomClient.i().getPlayer(DomClient.i().doneAuthenticatorPlayer);
            }
        );

    }

    public void Dispose()
    {
        
    }
}
