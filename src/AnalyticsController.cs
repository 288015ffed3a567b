/*
 * Sends named custom events to Unity Analytics. Each TRACK_EVENT value becomes its enum name,
 * which is used both as the event name and as the only key of the event's parameter dictionary.
 * That key holds either a count or a string. Both overloads are static, so callers need no
 * component instance, and each logs the AnalyticsResult that the service returns.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsController : MonoBehaviour
{
    /// <summary>
    /// Event identifiers. Renaming a member changes the event name that gets reported, because
    /// GetEventName uses ToString.
    /// </summary>
    public enum TRACK_EVENT
    {
		// Parental Gate Events
		OPEN_PARENTAL_GATE,
		CLOSE_PARENTAL_GATE,
		FAST_CLOSE_PARENTAL_GATE,

		// Main Menu Events
		CATEGORY,

		// Header Events
		BUTTON_SEARCH,
		BUTTON_LANGUAGES,
		SELECT_LANGUAGE,
		BUTTON_TIMER,
		BUTTON_TIMER_START,
		BUTTON_RATE_US,
		BUTTON_SUBSCRIBE,
		BUTTON_MORE_APPS,
		BUTTON_DIGITAL_LIBRARY,

		// Tip controller
		INIT_BEHAVIOUR_SWIPE,
		INIT_BEHAVIOUR_CATEGORY
    }

    public void Start()
    {
    }
        
    private void InitCallback()
    {
    }
        
    public static void TrackEvent(TRACK_EVENT trackEvent, int value = 1)
    {
        string eventName = GetEventName(trackEvent);
        var eventValue = new Dictionary<string, object>() { { eventName, value } };
        AnalyticsResult customEvent = Analytics.CustomEvent(eventName, eventValue);
            
        Debug.Log("Unity Analytics info sent: " + customEvent.ToString());
    }

    public static void TrackEvent(TRACK_EVENT trackEvent, string value)
    {
        string eventName = GetEventName(trackEvent);
        var eventValue = new Dictionary<string, object>() { { eventName, value } };
        AnalyticsResult customEvent = Analytics.CustomEvent(eventName, eventValue);

        Debug.Log("Unity Analytics info sent: " + customEvent.ToString());
    }

    private static string GetEventName( AnalyticsController.TRACK_EVENT trackEvent )
    {
        return trackEvent.ToString();
    }
}
