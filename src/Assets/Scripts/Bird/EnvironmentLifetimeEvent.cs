/*
 * Reports how long an environment was played by timing this component from Awake to OnDestroy and
 * posting that span, in seconds, with m_EnvironmentName.
 */
using UnityEngine;

namespace Bird
{
    public class EnvironmentLifetimeEvent : MonoBehaviour
    {
        public string m_EnvironmentName;

        float m_AwakeTime;

        void Awake()
        {
            m_AwakeTime = UnityEngine.Time.time;
        }

        void OnDestroy()
        {
            float duration = UnityEngine.Time.time - m_AwakeTime;

            Analytics.PostPlayedEnvironment(m_EnvironmentName, duration);
        }
    }
}
