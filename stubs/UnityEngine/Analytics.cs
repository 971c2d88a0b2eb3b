// Stand-in for Unity Analytics: each custom event is kept with its values and printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			Debug.Log("analytics " + customEventName + " {" + string.Join(", ", eventData.Select(v => v.Key + "=" + v.Value)) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
