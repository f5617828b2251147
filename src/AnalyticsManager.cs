/*
 * Forwards game events to GameAnalytics, Mixpanel and Tenjin through static methods, so callers
 * need no instance. Only the Tenjin connection, made in Start and again on resume, needs the
 * component in a scene. Several methods read GameManager.instance and need it to exist.
 */
using System;
using UnityEngine;
using mixpanel;

public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Every Tenjin.getInstance call in this class passes this key.
    /// </summary>
    public static string tenjinAPIKey = "YOUR_TENJIN_API_KEY";

    private void Start()
    {
        Tenjin instance = Tenjin.getInstance(tenjinAPIKey);
        instance.Connect();
    }

    public static void SetAppLaunchFirst()
    {
        Mixpanel.Track("First time app launched");

        DateTime now = System.DateTime.UtcNow;
        // UTC time down to seconds, with no zone offset.
        Mixpanel.people.Set("created", now.ToString("yyyy-MM-dd'T'HH:mm:ss"));
    }

    public static void MixPanelInitPlayerDatas()
    {
        Mixpanel.people.Set("App version", Application.version);
        Mixpanel.people.Set("Highscore", GameManager.instance.bestScore);
        Mixpanel.people.Set("OS Type", "Android");


        // Register makes "OS Type" a super property, sent with each later Mixpanel event as well
        // as set on the profile.
        Mixpanel.Register("OS Type", "Android");
    }

    public static void LogGamePlayed(int score, int nbparties, float duree)
    {
        Value value = new Value();
        value["Score"] = score;
        value["Game number"] = nbparties;
        value["Duree"] = duree;
        Mixpanel.Track("Game played", value);

        Mixpanel.people.Increment("Games played", 1);
        Mixpanel.people.Set("first_name", GameManager.instance.savedNickname);
           
    }

    /// <summary>
    /// The value reaches only GameAnalytics; Mixpanel gets the bare event name.
    /// </summary>
    public static void LogGAetMX(string eventName, float value)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName,value);

        Mixpanel.Track(eventName);
    }

    public static void LogCustomEvent(string eventName, float eventValue)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName, eventValue);
    }

    public static void LogNbPartiesTenjin(int nbParties)
    {
        Tenjin instance = Tenjin.getInstance(tenjinAPIKey);
        // The count is part of the event name, so 5 becomes "Played 5 games" and each count is a
        // separate event.
        instance.SendEvent("Played "+ Convert.ToString(nbParties) +" games");
    }

    public static void LogProgression(GameAnalyticsSDK.GAProgressionStatus status, string progressionName, string progressionName2 = "", string progressionName3 = "", int score = 0)
    {
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(status, progressionName, progressionName2, progressionName3, score);
    }



    void OnApplicationPause(bool pauseStatus)
    {
        // Reconnects only when the app resumes; pausing does nothing.
        if (pauseStatus)
        {
        }
        else
        {
             Tenjin instance = Tenjin.getInstance(tenjinAPIKey);
             instance.Connect();
        }
    } 
}
