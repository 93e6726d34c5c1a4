/*
 * Tracks the last scene that loaded as a non-ignored, non-additive scene. Sends once when a
 * loading screen starts, if sceneFrom is empty or equals that scene.
 */
using ObnoNex.Menu.Loading;
using UnityEngine.SceneManagement;

public class LoadingScreenStartFTUEAnalyticsSender : AbstractFTUEAnalyticsEventSender
{
    private const string IGONED_SCENE = "9_Empty";
    
    public string sceneFrom;

    /// <summary>
    /// Stays null until a qualifying scene loads, so a non-empty sceneFrom cannot match before
    /// then.
    /// </summary>
    private string lastLoadedSceneName;
    public bool ignoreAdditiveScenes = true;
    
	private void Awake ()
	{
		SceneManager.sceneLoaded += HandleSceneLoaded;
		LoadingScreen.OnStart += HandleOnStart;
	}

	private void OnDestroy ()
	{
		LoadingScreen.OnStart -= HandleOnStart;
		SceneManager.sceneLoaded -= HandleSceneLoaded;
	}

	private void HandleOnStart ()
	{
        if (string.IsNullOrEmpty(sceneFrom)
            || sceneFrom == lastLoadedSceneName)
        {
            LoadingScreen.OnStart -= HandleOnStart;
            Send();
        }
    }

	private void HandleSceneLoaded (Scene scene, LoadSceneMode mode)
	{
	    string name = scene.name;
	    // && binds tighter than ||, so the scene is skipped if it is the ignored scene, or if it
	    // is additive while ignoreAdditiveScenes is set.
	    if (name == IGONED_SCENE
	        || ignoreAdditiveScenes && mode == LoadSceneMode.Additive)
	    {
	        return;
	    }
	    lastLoadedSceneName = name;
	}

}
