/*
 * Decides whether to request a startup announcement and shows the reply as a notification. State
 * is static and loaded lazily by ensureInit from PlayerPrefs. checkSendGetStartupMessage requests
 * a message when the stored midnight date is at least two days old and then stores today, and
 * getStartupMessageResult displays the answer. Setting paid suppresses both the request and the
 * display.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class StartupMessageManager {

    private static bool initialized = false;
    private static DateTime lastDate;
    /// <summary>
    /// Stays true for the rest of the session once set, until setMustInitialize makes ensureInit
    /// reread PlayerPrefs, which by then holds 1.
    /// </summary>
    private static bool firstRun;

    public static bool paid = false;

    private static void ensureInit() {
        if (!initialized) {
            lastDate = getLastDate();
            // The very first launch only sets the flag and the date, so no announcement is
            // requested on install day.
            firstRun = PlayerPrefs.GetInt("firstRun", -1) < 0;
            if (firstRun) {
                lastDate = getCurrentDateAt00();
                saveLastDate();
                PlayerPrefs.SetInt("firstRun", 1);
                PlayerPrefs.Save();
            }
            initialized = true;
        }
    }

    public static void setMustInitialize() {
        initialized = false;
    }

    private static void saveLastDate() {
        // Truncates to midnight so day differences are whole numbers; ToBinary keeps the date kind
        // through the stored round trip.
        lastDate = new DateTime(lastDate.Year, lastDate.Month, lastDate.Day, 0, 0, 0);
        string str = lastDate.ToBinary().ToString();
        PlayerPrefs.SetString("startupManager.lastDate", str);
        PlayerPrefs.Save();
    }

    private static DateTime getLastDate() {
        try {
            string str = PlayerPrefs.GetString("startupManager.lastDate", null);
            if (str!=null && str.Length>0) {
                long bin = System.Convert.ToInt64(str);
                DateTime v = DateTime.FromBinary(bin);
                return v;
            }
        }
        catch (System.Exception exc) {
            Debug.LogError("Error getting last startup message date: " + exc.Message);
        }
        // A missing or unparsable value yields MinValue, so on a later launch the day check passes
        // at once.
        return DateTime.MinValue;
    }

    private static DateTime getCurrentDateAt00() {
        DateTime now = DateTime.Now;
        return new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
    }

    public static void getStartupMessageResult(JSONNode json) {
        if (paid) return;
        string title = json["title"];
        string text = json["text"];
        if (title != null && text != null) {
            NotificationUI.ShowNotification(title, text, null, null);
        }
    }

    public static bool checkSendGetStartupMessage() {
        if (paid) return false;
        ensureInit();
        if (!firstRun) {
            DateTime currentDate = getCurrentDateAt00();
            // Both dates are midnights, so the gap is whole days: last date the 10th and today the
            // 12th gives 2.0 and sends; today the 11th gives 1.0 and waits.
            if ((currentDate - lastDate).TotalDays >= 1.95) { //si paso 48 horas del ultimo login desde que instalaron la app, mostrar mensaje de inicio
                lastDate = getCurrentDateAt00();
                saveLastDate();
                DomClient.i().getStartupMessage(firstRun);
                return true;
            }
        }
        return false;
    }

}
