/*
 * A component kept across scene loads that takes single-string calls and forwards them to
 * DomClient to drive login, sign-out button visibility and the auth header.
 */
using UnityEngine;
using SimpleJSON;

public class JavascriptLogin : MonoBehaviour {
	
	#region Unity Methods
	void Start () {
	
	}
	
	void Awake()
    {
        DontDestroyOnLoad(this);
        
    }
	
	void Update () {
	
	}


	/// <summary>
	/// The string is ignored. The flag is set on DomClient, and any MainMenu already in the scene
	/// hides its sign-out button at once.
	/// </summary>
	public void hideSignOut(string str)
	{
		DomClient.i().pHideSignOut = true;

        MainMenu vMenu = FindObjectOfType(typeof(MainMenu)) as MainMenu;
        if (vMenu != null)
        {
            vMenu.pBtnSignOut.SetActive(!DomClient.i().pHideSignOut);
        }
	}

    public void setAuthenticator(string auth)
    {
		// Passes true as the second argument, whereas DomFacebook passes false.
		DomClient.i().setAuthenticator (auth, true);
    }

    public void setPassword(string pass)
    {

    }

    public void updatePlayer(string msg)
    {
        DomClient.i().updatePlayer();
    }

	public void showLogin(string auth)
	{
	}

	public void setAuthToken(string auth)
	{
		DomClient.i().setHeader(auth);
	}
	
	#endregion
	
}
