/*
 * Fades this object's renderer material colour between fully transparent and opaque fadeColour
 * over fadeTime seconds. Opacity here means the scene's opacity, so the material alpha is its
 * inverse: FadeIn drives alpha to 0 and then hides the renderer, while FadeOut drives alpha to 1.
 * A new fade stops any running one and starts from the current colour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fader : MonoBehaviour
{
    public float fadeTime;
    public Color fadeColour;
    public float initialSceneOpacity = 1;

    Renderer renderer;
    Coroutine fadeRoutine;

    void Start()
    {
        renderer = GetComponent<Renderer>();

        if(renderer == null)
        {
            Debug.LogError("No renderer assigned, fader won't work.");
            gameObject.SetActive(false);
            return;
        }

        Color targetColor = fadeColour;
        // An initialSceneOpacity of 1 gives alpha 0, a clear overlay; a value of 0 gives an opaque
        // cover.
        targetColor.a = 1 - initialSceneOpacity;

        renderer.material.color = targetColor;
    }

    public void FadeIn()
    {
        FadeTo(1.0f);
    }

    public void FadeOut()
    {
        FadeTo(0.0f);
    }

    public void FadeTo(float targetOpacity)
    {
        if( fadeRoutine != null )
            StopCoroutine(fadeRoutine);
        fadeRoutine = StartCoroutine(DoFade(1 - targetOpacity));
    }
        
    IEnumerator DoFade(float targetOpacity)
    {
        renderer.enabled = true;

        Color targetColor = fadeColour;
        targetColor.a = targetOpacity;
        Color currentColor = renderer.material.color;

        for (float time = 0; time < fadeTime; time += Time.deltaTime)
        {
            renderer.material.color = Color.Lerp(currentColor,targetColor,time / fadeTime);
            yield return null;
        }
        renderer.material.color = targetColor;

        // The renderer is hidden only when the fade ends fully clear.
        if(targetOpacity == 0)
            renderer.enabled = false;

        fadeRoutine = null;
    }
}
