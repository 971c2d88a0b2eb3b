/*
 * Sends custom gameplay events to Unity Analytics from one object that persists across scenes.
 * Each public method builds a fresh dictionary of its parameters and forwards it under a fixed
 * event name, so keys from an earlier event never carry over. Later copies of this object are
 * destroyed, so callers reach the first one through instance.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class AnalyticsIntegration : MonoBehaviour {

	public static AnalyticsIntegration instance;
	
	/// <summary>
	/// Shared by all events but replaced on every call, so it only ever holds the current event's
	/// fields.
	/// </summary>
	static Dictionary<string, object> dict = new Dictionary<string, object>();

	void Awake () {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		} else {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	public void EventRunStarted(string character, string location){
		// A new dictionary is created for each event rather than cleared, so the previous
		// dictionary handed to Analytics is left unchanged.
		dict = new Dictionary<string, object>();
		dict["character"] = character;
		dict["location"] = location;
		CustomEvent("RunStarted", dict);
	}
	
	public void EventRunFinished(float distance,int score,int closeCalls,int cash){
		dict = new Dictionary<string, object>(); 
		dict["distance"] = distance;
		dict["score"] = score;
		dict["closeCalls"] = closeCalls;
		dict["cash"] = cash;
		CustomEvent ("RunFinished", dict);
	}

	public void EventCarPurchased(string car){
		dict = new Dictionary<string, object>();
		dict["car"] = car;
		CustomEvent ("CarPurchased", dict);
	}
	
	public void EventLocationPurchased(string location){
		dict = new Dictionary<string, object>();
		dict["location"] = location;
		CustomEvent ("LocationPurchased", dict);
	}

	public void EventGetCashRewardedVideoPushed(bool pushed){
		dict = new Dictionary<string, object>();
		dict["pushed"] = pushed;
		CustomEvent ("GetCashRewardedVideoPushed", dict);
	}
	
	public void EventMoreGamesPushed(bool pushed){
		dict = new Dictionary<string, object>();
		dict["pushed"] = pushed;
		CustomEvent ("MoreGamesPushed", dict);
	}

	void CustomEvent(string eventName, Dictionary<string, object> eventData){
		Analytics.CustomEvent (eventName, eventData);
	}
}
