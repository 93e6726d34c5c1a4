using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// One board of a level (a MultiBoardLevel holds one or more). It knows its renderer (which builds
/// the grid and the tiles), its goals and move limit, and the board controllers below it.
/// </summary>
public class Board : MonoBehaviour
{
	#region Inspector Fields
	[Header("Board")]
	public Match3BoardRenderer boardRenderer;
	public AbstractWinCondition winCondition;
	public AbstractLoseCondition loseCondition;
	[Tooltip("Index of this board among the boards of the level.")]
	public int levelPosition;
	public List<AbstractBoardController> abstractBoardControllers = new List<AbstractBoardController>();
	#endregion

	bool initialized;

	#region Unity Methods
	void Awake()
	{
		FindReferences();
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Starts the board once its renderer has built the grid: the controllers first get their
	/// pre-level call, then the goals and move limit, then the controllers' InitComponent.
	/// </summary>
	public void Initialize()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		FindReferences();

		foreach (AbstractBoardController controller in abstractBoardControllers)
		{
			if (controller != null)
			{
				controller.InitComponentPreLevel();
			}
		}

		if (winCondition != null)
		{
			winCondition.InitComponent();
		}
		if (loseCondition != null)
		{
			loseCondition.InitComponent();
		}

		foreach (AbstractBoardController controller in abstractBoardControllers)
		{
			if (controller != null)
			{
				controller.InitComponent();
			}
		}
	}

	/// <summary>
	/// Fits the game camera to this board: through the AspectRatioData of the grid when there is
	/// one, else by the grid size.
	/// </summary>
	public void LockBoardCamera()
	{
		if (!Match3Manager.IsInstanceValid || Match3Manager.Instance.resizeCamera == null || boardRenderer == null || boardRenderer.boardData == null)
		{
			return;
		}

		AspectRatioData aspectRatioData = boardRenderer.boardData.GetComponent<AspectRatioData>();
		if (aspectRatioData != null)
		{
			aspectRatioData.Init();
			return;
		}

		ResizeCamera resizeCamera = Match3Manager.Instance.resizeCamera;
		resizeCamera.rows = boardRenderer.boardData.numRows;
		resizeCamera.columns = boardRenderer.boardData.numColumns;
		resizeCamera.boardCenter = boardRenderer.GetBoardCenter();
		resizeCamera.Resize();
	}

	/// <summary>
	/// Starts the board's music.
	/// </summary>
	public void LaunchBoardAudios()
	{
		BoardAudioLibrary audioLibrary = GetComponentInChildren<BoardAudioLibrary>(true);
		if (audioLibrary != null)
		{
			audioLibrary.ReproduceMusicClip();
		}
	}

	/// <summary>
	/// Gives every piece a copy of the background renderer in place of its own background.
	/// </summary>
	public void OverrideBoardPieceBackgrounds(GameObject background)
	{
		if (background == null)
		{
			return;
		}

		foreach (Match3BoardPiece piece in GetComponentsInChildren<Match3BoardPiece>(true))
		{
			PieceRenderer oldBackground = piece.PieceBackgroundRenderer;
			if (oldBackground != null)
			{
				Destroy(oldBackground.gameObject);
			}

			GameObject newBackground = Instantiate(background);
			newBackground.name = background.name;
			newBackground.transform.SetParent(piece.transform, false);
			newBackground.transform.localPosition = Vector3.zero;
		}
	}
	#endregion

	#region Private Methods
	void FindReferences()
	{
		if (boardRenderer == null)
		{
			boardRenderer = GetComponentInChildren<Match3BoardRenderer>(true);
		}
		if (winCondition == null)
		{
			winCondition = GetComponentInChildren<MultipleWinConditions>(true);
			if (winCondition == null)
			{
				winCondition = GetComponentInChildren<AbstractWinCondition>(true);
			}
		}
		if (loseCondition == null)
		{
			loseCondition = GetComponentInChildren<AbstractLoseCondition>(true);
		}
		if (abstractBoardControllers == null || abstractBoardControllers.Count == 0)
		{
			abstractBoardControllers = new List<AbstractBoardController>(GetComponentsInChildren<AbstractBoardController>(true));
		}
	}
	#endregion
}
