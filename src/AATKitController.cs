/*
 * Shows full-screen ads at menu actions for the game, using a singleton that persists across
 * scenes. On Start it initialises the ad SDK, creates one auto-reloading fullscreen placement and
 * requests an ad. mInitSession sets the first-play, experienced and paid flags, taken from
 * arguments for full users and from local campaign progress for guests. mCampaign, mPlay, mRematch
 * and mContinue read those flags before calling showInsterstitial, and the On* callbacks track
 * load state and the client's ad pause.
 */
using UnityEngine;
using SimpleJSON;

public class AATKitController : MonoBehaviour
{
	public string version = "unknown";
	
	private const string interstitialId = "FullscreenPlacement";
	
	bool initialized = false;
     
    private static AATKitController _instance;
    public static AATKitController i ()
    {
        return _instance;
    }
    
    /// <summary>
    /// The last instance to run Awake is what i() returns; i() returns null before any Awake.
    /// </summary>
    void Awake ()
    {
        DontDestroyOnLoad (this);
        _instance = this;
    }
    
    private bool _isInterstitialLoaded;
    public bool isInterstitialLoaded
    {
    	get
    	{
    		return _isInterstitialLoaded;
    	}
    	set
    	{
    		_isInterstitialLoaded = value;
    	}
    }
    
    // Use this for initialization
	void Start()
	{
		version = AATKitBinding.GetVersion();
		
		if(!initialized)
		{
			initialized = true;
			
			if(DomConfig.isDebug())
			{
				AATKitBinding.InitWithTestMode(name, 519);
				// Enable debug for dumping logs
				AATKitBinding.SetDebugEnabled();
			}
			else
			{
				AATKitBinding.Init(name);
			}

			// Create the placement for the constant in-game interstitial placement
			AATKitBinding.CreatePlacement(interstitialId, AATKitBinding.PlacementSize.Fullscreen);
			AATKitBinding.StartPlacementAutoReload(interstitialId);
		}

		if(initialized)
		{
			// Request a new Ad
			AATKitBinding.ReloadPlacement(interstitialId);
		}
	}
	
	public bool pExperienced = false;
	private bool pMonetized = false;
	private string pPlayerName;
	
	private bool pFirstPlay = true;
	private bool pNoHouseAdYet = true;
	private bool pInit = false;
	
	public void mInitSession(bool paid, bool experienced, bool firstPlay)
	{
		// State is rebuilt only for a new player name or on the first call. Repeat calls for the
		// same player ignore the arguments but still push the paid flag.
		if(pPlayerName != DomUser.i ().playerName || !pInit)
		{
			pInit = true;
			pNoHouseAdYet = true;
			pPlayerName = DomUser.i ().playerName; 
			
			if (LoginManager.i ().isLoggedInFullUser)
			{
				pFirstPlay = firstPlay;
				pExperienced = experienced;
				pMonetized = paid;
			}
			else
			{
				mUpdateGuest ();
			}
		}
		
		StartupMessageManager.paid = pMonetized;
	}
	
	public void mUpdatePaid(bool value)
	{
		pMonetized = value;
		
		StartupMessageManager.paid = pMonetized;
	}
	
	private void checkInit()
	{
		if (!pInit)
		{
			mInitSession(false, false, false);
		}
	}
    
	public void mUpdateProgress(string currentSet, int currentAct, int currentLevel)
	{		
		// Tutorial levels never count, and neither flag is set back. For example, level 3 of
		// another set clears first play and marks the player experienced.
		if (currentSet != "Tutorial" && currentLevel > 1)
		{
			pFirstPlay = false;
			if (currentLevel > 2)
			{
				pExperienced = true;
			}
		}
	}
	
	private void mUpdateGuest()
	{
		// Entries 1 to 3 each hold a level. With levels 1, 2 and 1, the guest is past first play
		// but not experienced.
		JSONNode node = JSON.Parse(CampaignProgressManager.Instance.getLocalProgressJSON(true));
		int acte0 = node[1]["level"].AsInt;
		int acte1 = node[2]["level"].AsInt;
		int acte2 = node[3]["level"].AsInt;
		
		pFirstPlay = !(acte0 > 1 || acte1 > 1 || acte2 > 1);
		pExperienced = (acte0 > 2 || acte1 > 2 || acte2 > 2);
		
		pMonetized = false;
	}
	
	private void mCampaignOrPlay()
	{
		checkInit ();
		// The first call after session setup only clears the flag, so the earliest campaign or
		// play action shows no ad.
		if (!pFirstPlay)
		{
			if (pNoHouseAdYet)
			{
				pNoHouseAdYet = false;
			}
			else if (!pMonetized)
			{
				mShowAddApptr();
			}
		}
	}
	
	private void mShowAddApptr()
	{
		showInsterstitial();
	}
	
	private void mRematchOrContinue()
	{
		checkInit ();
		// Rematch and continue show an ad on every call for unpaid players, even during first
		// play.
		if (!pMonetized)
		{
			mShowAddApptr();
		}
	}
	
	public void mCampaign()
	{
		mCampaignOrPlay ();
	}
	
	public void mPlay()
	{
		mCampaignOrPlay ();
	}
	
	public void mRematch()
	{
		mRematchOrContinue ();
	}
	
	public void mContinue()
	{
		mRematchOrContinue ();
	}
	
	public void showInsterstitial()
	{		
		if(initialized)
		{
			// Startup ad check
			bool showingStartupMessage = StartupMessageManager.checkSendGetStartupMessage();
			// When a startup message is showing, this call's ad is skipped, not queued.
			if(showingStartupMessage == false)
			{
				AATKitBinding.ShowPlacement(interstitialId);
			}
		}
	}
	
	public void OnHaveAd(string placementName)
	{
		isInterstitialLoaded = true;
	}
	
	public void OnNoAd(string placementName)
	{
		isInterstitialLoaded = false;
	}

	public void OnPauseForAd(string placementName)
	{
		DomClient.i ().pIsAds = true;
	}

	public void OnResumeAfterAd(string placementName)
	{
		DomClient.i ().pIsAds = false;
	}

	public void OnShowingEmpty(string placementName)
	{
		isInterstitialLoaded = false;
	}

	public void OnUserEarnedIncentive(string placementName)
	{
		isInterstitialLoaded = false;
	}

	public void OnOrientationChange(string orientation)
	{
		
	}
}
