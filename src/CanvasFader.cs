using UnityEngine;
using UnityEngine.UI;
using System;

public interface ICanvasEnable
{
    bool Enabled { get; set; }
}

/// <summary>
/// Moves the CanvasGroup's alpha toward Target at Rate per second; OnFadeDone runs once when it
/// gets there. As a glow, Enabled fades it in or out.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CanvasFader : MonoBehaviour, ICanvasEnable
{
    public float Target = 1f;
    public float Rate = 1f;
    public Action OnFadeDone;

    public bool Enabled
    {
        get { return Target > 0f; }
        set
        {
            Target = value ? 1f : 0f;
            enabled = true;
        }
    }

    void Update()
    {
        var group = GetComponent<CanvasGroup>();
        group.alpha = Mathf.MoveTowards(group.alpha, Target, Rate * Time.deltaTime);
        if (group.alpha == Target && OnFadeDone != null)
        {
            var done = OnFadeDone;
            OnFadeDone = null;
            done();
        }
    }
}
