// Stand-in for the Unity engine: the UI components that the scripts and the host use, nothing drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Text : Component
{
    public string text;

    /// <summary>
    /// The alpha that a screen reads; 0 hides the text.
    /// </summary>
    public float alpha = 1;

    public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => this.alpha = alpha;
}

public class Slider : Component
{
    private float current;

    public float minValue;
    public float maxValue = 1;

    public float value
    {
        get => current;
        set => current = Math.Max(minValue, Math.Min(maxValue, value));
    }
}

public class Button : Component
{
    public bool interactable = true;
    public ButtonClickedEvent onClick = new ButtonClickedEvent();

    public class ButtonClickedEvent : UnityEvent
    {
    }
}
