/*
 * Loads scenes by name: directly, or asynchronously with activation held until LoadComplete is
 * called.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Nova.Manager;

public class LoadingManager : Singleton<LoadingManager>
{
    public string nextSceneName = "";
    public string curSceneName = "";
    AsyncOperation async;
    Action OnLoadCompleted;

    public void LoadNextScene(string nextSceneName)
    {
        this.curSceneName = nextSceneName;
        SceneManager.LoadScene(nextSceneName);
    }

    /// <summary>
    /// Reads the nextSceneName field, not an argument, so set it first; LoadComplete needs this
    /// call first, since it uses async.
    /// </summary>
    public AsyncOperation LoadNextSceneSync()
    {
        curSceneName = nextSceneName;
        async = SceneManager.LoadSceneAsync(nextSceneName);
        async.allowSceneActivation = false;
        return async;
    }

    public void LoadComplete()
    {
        async.allowSceneActivation = true;
        async = null;
        if (OnLoadCompleted != null)
        {
            OnLoadCompleted();
        }
    }

    
}
