/*
 * Update lowers a float by each frame's time and redraws Display; nothing counts until SetTime,
 * which draws at once, and Pause freezes the count and the text alike.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Counts down from SetTime while not paused, shows the time left, and calls OnTimeUp once at zero.
/// </summary>
public class Timer : MonoBehaviour
{
    public Text Display;
    public Action OnTimeUp;

    float remaining;
    bool running;

    public bool Paused { get; private set; }

    public void SetTime(float seconds)
    {
        remaining = seconds;
        running = true;
        Show();
    }

    public void Pause()
    {
        Paused = true;
    }

    public void Resume()
    {
        Paused = false;
    }

    void Update()
    {
        if (running && !Paused)
        {
            remaining -= Time.deltaTime;
            if (remaining <= 0f)
            {
                remaining = 0f;
                running = false;
                if (OnTimeUp != null)
                    OnTimeUp();
            }
            Show();
        }
    }

    void Show()
    {
        // Rounding up keeps 0:00 for the moment time runs out: 59.2 seconds gives 60 and shows
        // 1:00, while 0.3 gives 1 and shows 0:01.
        var seconds = Mathf.CeilToInt(remaining);
        Display.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }
}
