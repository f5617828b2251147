// Stand-ins for the analytics services Mixpanel (mixpanel), Tenjin and GameAnalytics
// (GameAnalyticsSDK), not rebuilt: each call prints one line with what it was given.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace mixpanel
{
    public class Value : Dictionary<string, object>
    {
        public override string ToString()
        {
            return "{" + string.Join(", ", this.Select(p => p.Key + ": " + p.Value)) + "}";
        }
    }

    public class People
    {
        public void Set(string property, object value)
        {
            Debug.Log("Mixpanel people.Set " + property + " = " + value);
        }

        public void Increment(string property, double by)
        {
            Debug.Log("Mixpanel people.Increment " + property + " by " + by);
        }
    }

    public static class Mixpanel
    {
        public static People people = new People();

        public static void Track(string eventName)
        {
            // Only logs a line; the real Mixpanel SDK queues the event and sends it to its
            // servers.
            Debug.Log("Mixpanel Track " + eventName);
        }

        public static void Track(string eventName, Value properties)
        {
            Debug.Log("Mixpanel Track " + eventName + " " + properties);
        }

        public static void Register(string key, object value)
        {
            Debug.Log("Mixpanel Register " + key + " = " + value);
        }
    }
}

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("GameAnalytics design event " + eventName + " = " + eventValue);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Debug.Log("GameAnalytics progression " + progressionStatus + " " + progression01 + " " + progression02 + " " + progression03 + " score " + score);
        }
    }
}

public class Tenjin
{
    readonly string apiKey;

    Tenjin(string apiKey)
    {
        this.apiKey = apiKey;
    }

    public static Tenjin getInstance(string apiKey)
    {
        return new Tenjin(apiKey);
    }

    public void Connect()
    {
        Debug.Log("Tenjin Connect " + apiKey);
    }

    public void SendEvent(string eventName)
    {
        Debug.Log("Tenjin event " + eventName);
    }
}
