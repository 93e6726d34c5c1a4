/*
 * Starts a portrait scene load through LoadingScreen, either the configured game scene for
 * levelIndex or the Trophy Viewer scene. BlackBoard.isLoadingLevel guards both calls, so repeated
 * presses during a load start nothing new.
 */
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.blackBoard;
using ObnoNex.Menu.Loading;
using ObnoNex.Game.WorldRepresentation.Characters;

public class LoadLevelButton : MonoBehaviour {
	public string sceneToLoad = "Game";

	[Space(5)]
	[Header("Board Settings")]
	public int levelIndex;
	[Space(5)]
	[Header("Movie Settings")]
	[Space(5)]
	[Header("Cinematic Settings")]
	public int levelCharacter;

	[Space(5)]
	[Header("UI")]
	public bool canShowButton;
	public Image imageButton;
	public Text textButton;
	public float fadeButtonTime;
	

	public void GotoGame()
	{
		if (!BlackBoard.isLoadingLevel)
		{
			BlackBoard.Instance.LevelNumber = levelIndex;

			// LoadScene's return value becomes the loading flag, so a load that is refused leaves
			// the button usable for another try.
			BlackBoard.isLoadingLevel = LoadingScreen.Instance.LoadScene(sceneToLoad, ScreenOrientation.Portrait, -1, true);
		}
	}

	public void GotoModels()
	{
		if(!BlackBoard.isLoadingLevel)
			BlackBoard.isLoadingLevel = LoadingScreen.Instance.LoadScene("Trophy Viewer", ScreenOrientation.Portrait, -1, true);
	}
}
