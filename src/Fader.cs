/*
 * Drives the screen-fade alpha: Hide snaps to black, while FadeIn and FadeOut cancel any running
 * fade and move Alpha linearly from its current value to 0 or 1 over the given time, then call
 * done.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Screen fade on the platform camera: Alpha 1 is black, 0 is clear. The screen starts black.
/// </summary>
public class Fader : MonoBehaviour
{
    public float Alpha = 1f;

    public void Hide()
    {
        StopAllCoroutines();
        Alpha = 1f;
    }

    public void FadeIn(float time, Action done)
    {
        StopAllCoroutines();
        StartCoroutine(Fade(0f, time, done));
    }

    public void FadeOut(float time, Action done)
    {
        StopAllCoroutines();
        StartCoroutine(Fade(1f, time, done));
    }

    IEnumerator Fade(float target, float time, Action done)
    {
        var start = Alpha;
        var cur = 0f;
        // A time of zero or less skips the loop, and the target is set at once.
        while (cur < time)
        {
            Alpha = Mathf.Lerp(start, target, cur / time);
            cur += Time.deltaTime;
            yield return null;
        }
        Alpha = target;
        if (done != null)
            done();
    }
}
