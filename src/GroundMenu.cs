using UnityEngine;
using System;

/// <summary>
/// Menu on the floor of a level; its pause button calls TogglePause and its quit button Quit.
/// </summary>
public class GroundMenu : MonoBehaviour
{
    public Action OnQuit;
    public Action<bool> OnPause;

    bool paused;

    public void TogglePause()
    {
        paused = !paused;
        if (OnPause != null)
            OnPause(paused);
    }

    public void Quit()
    {
        if (OnQuit != null)
            OnQuit();
    }
}
