/*
 * Loads a scene by build index. It either loads at once or first tells the scene's ScreenFader to
 * fade out and waits for its fadeTime.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class loadLevel : MonoBehaviour
{
    public bool fadeOut = true;
    ScreenFader sf;
    float waitTime;
    bool fadingOut;
    int nextLevel;

    void Start()
    {
        sf = FindObjectOfType<ScreenFader>();
    }

    public void NextLevelButton(int index)
    {
        if(fadeOut)
        {
            sf.fadeIn = false;
            fadingOut = true;
            waitTime = sf.fadeTime;
            nextLevel = index;
        }
        else
        {
            SceneManager.LoadScene(index);
        }
    }

    void Update()
    {
        if(fadingOut)
        {
            // Counts down in Update; once the time drops below zero, the queued index loads.
            waitTime -= Time.deltaTime;
            if(waitTime < 0)
            {
                SceneManager.LoadScene(nextLevel);
            }
        }
    }
}
