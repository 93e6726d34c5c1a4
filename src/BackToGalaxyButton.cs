/*
 * Starts loading the configured scene in portrait through the shared loading screen, and ignores
 * any further presses once a load has begun.
 */
using UnityEngine;

public class BackToGalaxyButton : MonoBehaviour {

	public string scene;
    private bool isLoading;

    public void BackToScene()
    {
        if (!isLoading)
        {
            ObnoNex.Menu.Loading.LoadingScreen.Instance.LoadScene(this.scene, ScreenOrientation.Portrait, -1, true);
            isLoading = true;
        }
    }
}
