using System;
using UnityEngine;

/// <summary>
/// Fades the screen in while fadeIn is set and out when loadLevel clears it, through the material
/// that the ScreenFadeControl on this object draws.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    public float fadeTime = 2.0f;
    public bool fadeIn = true;
    Material fadeMaterial;

    void Start()
    {
        fadeMaterial = GetComponent<ScreenFadeControl>().fadeMaterial;
    }

    void Update()
    {
        // Alpha 0 is a clear screen and 1 a dark one; a whole fade takes fadeTime seconds.
        Color color = fadeMaterial.color;
        float step = Time.deltaTime / fadeTime;
        color.a = fadeIn ? Math.Max(0, color.a - step) : Math.Min(1, color.a + step);
        fadeMaterial.color = color;
    }
}
