/*
 * Sends named custom events to Unity Analytics through static methods. Environment selection and
 * play time carry a small dictionary of parameters, while recording completion and sharing carry
 * none. Callers need no instance or setup: each call builds its event name and values and forwards
 * them straight to UnityEngine.Analytics.Analytics.CustomEvent.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;


namespace Bird
{
    public class Analytics
    {

        public static void PostEnvironmentSelected(string name)
        {
            string eventName = "Environment Selected";
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                {"Name", name},
            };

            // The fully qualified name is required because this class is itself called Analytics
            // inside the Bird namespace, so a bare Analytics would resolve to this class.
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, values);
        }

        public static void PostRecordingCompleted()
        {
            string eventName = "Recording Completed";

            UnityEngine.Analytics.Analytics.CustomEvent(eventName);
        }

        public static void PostRecordingShared()
        {
            string eventName = "Recording Shared";

            UnityEngine.Analytics.Analytics.CustomEvent(eventName);
        }

        public static void PostPlayedEnvironment (string name, float duration)
        {
            string eventName = "Environment Played";
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                {"Name", name},
                {"Duration", duration},
            };

            // EnvironmentLifetimeEvent passes the seconds between its Awake and OnDestroy as
            // Duration.
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, values);
        }
    }
}
