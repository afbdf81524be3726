using UnityEngine;
using UnityEngine.EventSystems;

namespace GazeSystem
{
    /// <summary>
    /// While GazeClickEnabled, dwelling DwellTime seconds on an object clicks it once; the gaze
    /// must move away before the same object is clicked again.
    /// </summary>
    public class GazeClick : MonoBehaviour
    {
        public static bool GazeClickEnabled = true;
        public float DwellTime = 2f;

        GameObject gazed;
        float dwell;

        void Update()
        {
            var current = EventSystem.Gazed;
            if (current != gazed)
            {
                gazed = current;
                dwell = 0f;
            }
            if (!GazeClickEnabled || gazed == null || dwell >= DwellTime)
                return;
            dwell += Time.deltaTime;
            if (dwell >= DwellTime)
                EventSystem.Click();
        }
    }
}
