// Stand-in for the Facebook SDK sign-in service (FB, FB.Canvas, FBResult, namespace Facebook): there is
// no Facebook here. Init calls back at once and puts an AbstractFacebook component object in the scene;
// Login answers "cancelled" (not logged in) unless a test has set a user with FB.SetTestLogin; Graph
// calls, app requests, feed posts and Canvas payments answer with an error result.
using System.Collections.Generic;
using Facebook;
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	// The SDK's component object; FB.Init creates one if the scene has none.
	public class AbstractFacebook : MonoBehaviour
	{
	}
}

public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	private const string NoService = "Facebook is not available";
	private static string pTestToken;

	public static bool IsLoggedIn { get; private set; }
	public static string AccessToken { get; private set; } = string.Empty;

	// For tests: the next Login succeeds with this token (null: Login is cancelled again).
	public static void SetTestLogin(string accessToken)
	{
		pTestToken = accessToken;
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		if (Object.FindObjectOfType(typeof(AbstractFacebook)) == null)
		{
			GameObject go = new GameObject("UnityFacebookSDKPlugin");
			go.AddComponent<AbstractFacebook>();
			Object.DontDestroyOnLoad(go);
		}
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		FBResult result;
		if (pTestToken != null)
		{
			IsLoggedIn = true;
			AccessToken = pTestToken;
			result = new FBResult("{\"access_token\":\"" + pTestToken + "\"}");
		}
		else
		{
			IsLoggedIn = false;
			AccessToken = string.Empty;
			result = new FBResult("{\"is_logged_in\":false,\"cancelled\":true}");
		}
		if (callback != null) callback(result);
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		AccessToken = string.Empty;
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		answerError(callback);
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		answerError(callback);
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
		string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
		Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		answerError(callback);
	}

	private static void answerError(FacebookDelegate callback)
	{
		if (callback != null) callback(new FBResult(string.Empty, NoService));
	}

	public static class Canvas
	{
		public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null,
			int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null,
			FacebookDelegate callback = null)
		{
			answerError(callback);
		}
	}
}
