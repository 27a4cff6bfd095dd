using UnityEngine;

namespace NordeTix.Logic
{
    /// <summary>
    /// Writes the game's analytics events to the log; no analytics service is called.
    /// </summary>
    public class AnalyticsManager : JuicyManager<AnalyticsManager>
    {
        public void LogLifeLost(string bucketId)
        {
            Debug.Log("Analytics: life_lost bucket_id=" + bucketId);
        }
    }
}
