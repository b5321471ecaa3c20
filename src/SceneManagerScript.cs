/*
 * Provides scene navigation by build index. MenuScene loads 0, MainScene and SelectionScene load
 * 1, and InfoScene loads GameManager.courseNumber + 1. Awake keeps one persistent instance in the
 * static slot and destroys later copies. The two coroutines load scene 0 or 2 asynchronously and
 * hold activation until loading reaches 0.9 progress.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManagerScript : MonoBehaviour
{
    public static SceneManagerScript instance;
    public GameObject menu;
    public GameObject loadingScreen;
    public GameObject auth;
    private bool logged;
    private void Awake()
    {
        // The first instance claims the static slot, and any later instance destroys its own
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }
    
    public void InfoScene()
    {
        // For example, courseNumber 1 loads build index 2.
        SceneManager.LoadScene(GameManager.courseNumber + 1);
    }
    public void MainScene()
    {
        SceneManager.LoadScene(1);
    }

    public static void LoadSceneWithNumber(int number)
    {
        SceneManager.LoadScene(number);
    }

    IEnumerator LoadAsync0(int sceneIndex)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(0);
        asyncLoad.allowSceneActivation = false;
        while (!asyncLoad.isDone)
        {
            // Unity's progress stops at 0.9 while activation is held, so dividing by 0.9 maps it
            // to 0 to 100. A progress of 0.45 logs 50.
            Debug.Log(Mathf.Clamp01(asyncLoad.progress / 0.9f) * 100f);
            // Activation is allowed only once loading reaches 0.9. After that isDone can become
            // true and end the loop.
            if (asyncLoad.progress >= 0.9f)
            {
                asyncLoad.allowSceneActivation = true;
            }
            yield return null;
        }
    }

    IEnumerator LoadAsync2(int sceneIndex)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(2);
        asyncLoad.allowSceneActivation = false;
        while (!asyncLoad.isDone)
        {
            Debug.Log(Mathf.Clamp01(asyncLoad.progress / 0.9f) * 100f);
            if (asyncLoad.progress >= 0.9f)
            {
                // Same activation gate as in LoadAsync0, here for scene 2.
                asyncLoad.allowSceneActivation = true;
            }
            yield return null;
        }
    }

    public void ExitApp()
    {
        Application.Quit();
    }
    public void SelectionScene()
    {
        SceneManager.LoadScene(1);
    }
    public void MenuScene()
    {
        SceneManager.LoadScene(0);
    }
}
