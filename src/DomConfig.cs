/*
 * Static configuration shared across the client: the version string, server addresses, feature
 * flags, a platform label and screen-size checks. The server hosts start from built-in values, and
 * setServers or setServersFromController can replace them at runtime, which changes what
 * getHostWSController and getUrlMFP return afterwards. Phone detection works out the physical
 * screen diagonal from pixel size and dpi, and the side-log setting depends on it.
 */
using UnityEngine;

public class DomConfig {
    private static string pVersion = "2.1.7.5";
    private static bool pConsole = false;
    private static bool pRelease = true;
    private static string pUrlMFP = "https://web.gameportal.example/";
    private static string pHostWS = "api01.gameserver.example";
    private static bool pIsWSS = true;
    
    /// <summary>
    /// When true, getHostWSController ignores the configured host and returns a fixed loopback
    /// address.
    /// </summary>
    private static bool pConnectToLocalController = false;

    public static bool expandablePiles = true;
    public static bool supplys12_4_3 = true;
    public static bool ruinsKingdom;

    private static string webglPlatform = "webGL"; //webGL/webGLPhone/facebook/Null/viewing
    private static bool pSideLogEnabled = true;

    private static bool pParticlesEnabled = true;

    private static string pUrlForum = "http://forum.gameportal.example/forumdisplay.php?78-Dominion-Online";

	private static string pUrlBundles = "https://cdn.gameportal.example/dominion/dominion-assets";

	public static bool pGuest2Enabled = true;

	public static bool getParticlesEnabled() {
		return pParticlesEnabled;
	}
	
    public static string prefixWS() {
        if (pIsWSS) {
            return "wss://";
        } else {
            return "ws://";
        }
    }
    
    /// <summary>
    /// Returns the hostname unchanged; no lookup is done.
    /// </summary>
    public static string getIP(string hostname) {
        return hostname;
    }
    
    public static string getHostWSController() {
        if (pConnectToLocalController){
            return "ws://127.0.0.1:8893/";
        } else {
            return prefixWS() + getIP(getHostWS()) + "/Controller/";
        }
    }

    public static string getUrlForum() {
    	return pUrlForum;
    }
    
    public static string getVersion() {
        return pVersion;
    }
    
    /// <summary>
    /// Builds the same string that getVersion returns.
    /// </summary>
    public static string getDestinationAndVersion() {
        string version = string.Empty;
        version += pVersion;
        return version;
    }

    public static bool isConsole() {
        return pConsole;
    }

    public static bool isDebug() {
        return !pRelease;
    }

    public static string getHostWS() {
        return pHostWS;
    }

    public static string getUrlMFP() {
        return pUrlMFP;
    }

    public static bool isSideLogEnabled() {
        // The side log is off on any screen isPhone treats as under 7 inches, whatever
        // pSideLogEnabled holds.
        return pSideLogEnabled && !isPhone();
    }

	public static string getBundlesUrl() {
		return pUrlBundles;
	}

	public static void setBundlesUrl(string url) {
		pUrlBundles = url;
	}

    public static bool setServersFromController(string url) {
        if (pHostWS != url) {
            pUrlMFP = "https://" + url + "/";
            pHostWS = url;
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Unlike setServersFromController, this replaces both values without comparing or reformatting
    /// them.
    /// </summary>
    public static void setServers(string urlMFP, string hostWS) {
        pUrlMFP = urlMFP;
        pHostWS = hostWS;
    }

    public static void setWebGLPlatform(string platform) {
        webglPlatform = platform;
    }

    public static string getWebGLPlatform() {
        return webglPlatform;
    }

    /// <summary>
    /// Stores the current version string in PlayerPrefs and saves at once.
    /// </summary>
    public static void migrate() {
        PlayerPrefs.SetString("Current_Version", pVersion);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the same fixed label whatever webglPlatform holds.
    /// </summary>
    public static string getDeltaDNAPlatform() {
        return "mobileANDROID";
    }

    public static bool getZoomCard() { return getZoom();  }

    public static bool getZoom() {
        return true;
    }

    public static bool getSubscriptions() {
        return true;
    }

    public static bool getZoomWideScreen() {
        // A 16:9 screen gives about 1.78 and counts as wide; a 4:3 screen gives 1.33 and does not.
        return Camera.main.aspect >= 1.5f;
    }

    public static bool isPhone() {
        return getInch() < 7f;
    }

    public static float getInch() {
        float diagonal;
        float dpi;

        // A 1920x1080 screen has a diagonal of about 2203 pixels; at 400 dpi that is about 5.5
        // inches, so isPhone returns true.
        diagonal = Mathf.Sqrt(UnityEngine.Screen.width * UnityEngine.Screen.width + UnityEngine.Screen.height * UnityEngine.Screen.height);
        dpi = UnityEngine.Screen.dpi;
        diagonal /= dpi;

        return diagonal;
    }
}
