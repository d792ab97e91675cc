using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game analytics events. Each event is written to the log with its parameters.
/// </summary>
public static class EvoAnalytics
{
    public static void LogCustomEvent(string eventName, Dictionary<string, object> parameters = null)
    {
        string message = "Analytics event: " + eventName;
        if (parameters != null)
        {
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                message += " " + parameter.Key + "=" + parameter.Value;
            }
        }
        Debug.Log(message);
    }
}
