/*
 * Keeps a hidden symbol under a block of layered board pieces and releases it once the number of
 * covering pieces seen reaching zero layers matches how many cover it. InitComponent takes the
 * symbol's cell block, records the covering pieces, and shows either a sprite chosen by block
 * ratio or, for wide blocks, the light-saber animators. At release, a droid flies and shrinks into
 * the find-symbols goal frame, or a light saber shows at screen center and then plays its exit
 * animation. The goal frame's position comes from the goal-frame-ready event. Input stays disabled
 * during the animation; the end re-enables it and raises OnBurriedDroidReleased.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ElmeNex.Core.Utils;

public class BurriedSymbol : MonoBehaviour
{
	/// <summary>
	/// GetRendererByRatio matches ratio.x / ratio.y to rows / cols; Rescale sizes the sprite from
	/// widthSize and ratio.y.
	/// </summary>
	public RendererRatio[] rendererRatios;
	public Transform pivot;
	public SpriteRenderer spriteRenderer;
	public Transform droidFinishPosition;
	/// <summary>
	/// An empty value skips the release sound.
	/// </summary>
	public string droidAudioOnRelease = string.Empty;
	public float delayToPlayDroidReleaseAudio;

	[Header("Light Saber parameters")]
	public GameObject lightSaberOrto;
	public GameObject lightSaberPers;
	public ParticleSystem lightSaberParticles;
	public float timeTravelToCenter = 1.5f;
	/// <summary>
	/// Seconds the light saber stays at screen center before its exit animation is triggered.
	/// </summary>
	public float timeInCenter = 3.0f;
	public string lightSaberAudioOnRelease = "Tile_LightsaberMatched";
	public float delayToPlayLightsaberReleaseAudio = 2.0f;
	/// <summary>
	/// Only its length is read, as the wait after the animators are triggered.
	/// </summary>
	public AnimationClip gotoUIAnimation;
	public Animator boardAnimator;
	public Animator overBoardAnimator;

	[Header("Animations")]
	public AnimationSymbol scaleOnBoard = new AnimationSymbol(0.0f, 0.8f, Ease.Linear);    
	public AnimationSymbol moveToUI = new AnimationSymbol(0.5f, 0.7f, Ease.Linear);   

	public int rowCoord{ get; set; }
	public int colCoord{ get; set;}

	List<LayeredBoardPiece> piecesCoveredBy;
	/// <summary>
	/// Release happens when this equals piecesCoveredBy.Count.
	/// </summary>
	int piecesUncovered;

	public static event Action<BurriedSymbol> OnBurriedDroidReleased;

	SymbolCreation symbolData;

	/// <summary>
	/// Handlers are attached here, before InitComponent. Both animators start hidden and are shown
	/// only for light sabers.
	/// </summary>
	void Awake()
	{
		piecesCoveredBy = new List<LayeredBoardPiece>();
		piecesUncovered = 0;
		LayeredBoardPiece.OnLayeredBoardPieceHit += HandleOnLayeredBoardPieceHit;
		Match3Logic.OnEndBoard += HandleOnEndBoard;
		Match3Logic.OnFreeFall += HandleOnFreeFall;
		GoalFrame.OnGoalFrameReady += HandleOnGoalFrameReady;
		boardAnimator.gameObject.SetActive(false);
		overBoardAnimator.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		StopAllCoroutines();
		LayeredBoardPiece.OnLayeredBoardPieceHit -= HandleOnLayeredBoardPieceHit;
		Match3Logic.OnEndBoard -= HandleOnEndBoard;
		Match3Logic.OnFreeFall -= HandleOnFreeFall;
		GoalFrame.OnGoalFrameReady -= HandleOnGoalFrameReady;
	}

	/// <summary>
	/// The handler is detached before release so the animation starts only once.
	/// </summary>
	void HandleOnLayeredBoardPieceHit(AbstractBoardPiece piece)
	{
		if(piece is LayeredBoardPiece)
		{
			if((piece as LayeredBoardPiece).NumLayers == 0 && piecesCoveredBy.Contains(piece as LayeredBoardPiece))
			{
				piecesUncovered++;
				if(piecesUncovered == piecesCoveredBy.Count)
				{
					LayeredBoardPiece.OnLayeredBoardPieceHit -= HandleOnLayeredBoardPieceHit;
					if(isLightSaber())
					{
						ReleaseLightSaber();
					}
					else
					{
						ReleaseDroid();
					}
				}
			}
		}
	}

	/// <summary>
	/// After board end or free fall, hits are no longer counted, so a symbol still covered then is
	/// never released.
	/// </summary>
	void HandleOnEndBoard()
	{
		LayeredBoardPiece.OnLayeredBoardPieceHit -= HandleOnLayeredBoardPieceHit;
	}

	void HandleOnFreeFall()
	{
		LayeredBoardPiece.OnLayeredBoardPieceHit -= HandleOnLayeredBoardPieceHit;
	}

	/// <summary>
	/// Uses the last goal frame found with a WinFindSymbols condition, copying its position with no
	/// camera conversion.
	/// </summary>
	void HandleOnSWUiInitialized()
	{
		foreach(GameObject go in Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.UI.goalFrames)
		{
			GoalFrame frame = go.GetComponent<GoalFrame>();
			if(frame != null)
			{
				if(frame.winCondition is WinFindSymbols)
				{
					droidFinishPosition.position = go.transform.position;
				}
			}
		}
	}

	/// <summary>
	/// Converts the frame's UI-camera position to screen space and back through the game camera,
	/// keeping the finish point's z, so the flight ends on the frame as drawn.
	/// </summary>
	void HandleOnGoalFrameReady(GoalFrame frame)
	{
		if(frame.winCondition is WinFindSymbols && Singleton<Match3Manager>.IsInstanceValid)
		{
			Vector3 pos = Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.UI.uiCamera.WorldToScreenPoint(frame.transform.position);
			droidFinishPosition.position = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, droidFinishPosition.position.z));
			// Only the first find-symbols goal frame ready event is handled.
			GoalFrame.OnGoalFrameReady -= HandleOnGoalFrameReady;
		}
	}

	public void InitComponent(SymbolCreation symbolData)
	{
		this.symbolData = symbolData;
		SetDroid(symbolData);
	}
		
	/// <summary>
	/// Height works out to widthSize, since it is initialWidth / (initialWidth / widthSize), so
	/// both axes get widthSize times cellRatio. For example, widthSize 2, ratio.y 2 and 4 columns
	/// give cellRatio 2 and a scale of 4 by 4. A sprite with no entry keeps its scale.
	/// </summary>
	void Rescale(Sprite _sprite, Transform _spriteRendererTransform, int rows, int cols)
	{
		float initialWidth = _spriteRendererTransform.localScale.x;
		foreach(RendererRatio r in rendererRatios)
		{
			if(r.sprite == _sprite)
			{
				float ratio = initialWidth / r.widthSize;
				float height = initialWidth / ratio;

				float cellRatio = 1.0f;
				if(!Mathf.Approximately(r.ratio.y, cols))
				{
					cellRatio = ((float)cols / r.ratio.y);
				}
				_spriteRendererTransform.transform.localScale = new Vector3(r.widthSize * cellRatio, height * cellRatio, _spriteRendererTransform.transform.localScale.z);
				return;
			}
		}

		return;
	}

	Sprite GetRendererByRatio(int rows, int cols)
	{
		// 2 rows by 4 columns gives 0.5, matching an entry with ratio (1, 2) or (2, 4). The first
		// match wins; no match logs an error and returns null.
		float ratio = ((float)rows / (float)cols);
		foreach(RendererRatio r in rendererRatios)
		{
			if(Mathf.Approximately(r.ratio.x / r.ratio.y , ratio))
			{
				return r.sprite;
			}
		}
		Debug.LogError("[BurriedSymbol] Renderer not defined for [" + rows + "," + cols + "] piece");
		return null;
	}

	void SetDroid(SymbolCreation symbolData)
	{
		// Only the origin cell is checked here. Block cells that are missing or not layered are
		// logged and skipped, so they never count toward release.
		if(!Singleton<Match3Manager>.IsInstanceValid || Singleton<Match3Manager>.Instance.boardData[symbolData.row, symbolData.col] == null)
		{
			Debug.LogError("This BurriedDroid can't be placed here!");
			return;
		}
		int minRow = symbolData.row;
		int minCol = symbolData.col;
		// End bounds are exclusive: row 3 with rowSize 2 covers rows 3 and 4.
		int endRow = minRow + symbolData.rowSize;
		int endCol = minCol + symbolData.colSize;
		BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
		for(int i = minRow; i < endRow; i++)
		{
			for(int j = minCol; j < endCol; j++)
			{
				AbstractBoardPiece piece = boardData[i,j];
				if(piece != null && piece is LayeredBoardPiece)
				{
					LayeredBoardPiece lp = (piece as LayeredBoardPiece);
					piecesCoveredBy.Add(lp);
				}else{

					Debug.LogError("This BurriedDroid can't be placed here!");
				}
			}
		}
		AbstractBoardPiece initPiece = boardData[symbolData.row, symbolData.col];
		transform.position = initPiece.transform.position;
		// Shifted half a tile left and half a tile up from the origin piece's position.
		transform.position = new Vector3(transform.position.x - Match3BoardRenderer.halfHorizTileDistance, transform.position.y + Match3BoardRenderer.halfVertTileDistance, transform.position.z);


		if(!isLightSaber())
		{
			spriteRenderer.sprite = GetRendererByRatio(symbolData.rowSize, symbolData.colSize);
			Rescale(spriteRenderer.sprite, spriteRenderer.transform, symbolData.rowSize, symbolData.colSize);
		}
		else 
		{
			spriteRenderer.enabled = false;
			boardAnimator.gameObject.SetActive(true);
			overBoardAnimator.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Columns over rows of at least 3.5 mark a light saber: 4 by 1 gives 4, and 3 by 2 gives 1.5.
	/// </summary>
	bool isLightSaber()
	{
		return ((float)symbolData.colSize / (float)symbolData.rowSize) >= 3.5f;
	}

	void ReleaseDroid()
	{

		if(!string.IsNullOrEmpty(droidAudioOnRelease))
		{
			AudioEventsBroadcaster.SendAudioEvent(droidAudioOnRelease, delayToPlayDroidReleaseAudio, MasterSoundManager.EventOption.PLAY);
		}
		// The pivot moves onto the sprite and the sprite resets to its local origin, so scaling
		// grows the sprite in place, to 1.5 times the pivot's scale.
		Vector3 rescaledVector = pivot.transform.localScale * 1.5f;
		pivot.position = spriteRenderer.transform.position;
		spriteRenderer.transform.localPosition = Vector3.zero;
		spriteRenderer.sortingLayerName = "TileFront";
		spriteRenderer.sortingOrder = 12;
		if(Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.tileSwitchInput != null)
		{
			Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
		}
		// After the on-board growth, the move and the shrink share one time and delay, so the
		// shrink's completion ends the release.
		pivot.transform.DOScale(rescaledVector, scaleOnBoard.time).SetEase(scaleOnBoard.curve).SetDelay(scaleOnBoard.delay).OnComplete(()=>
			{
				Vector3 posToFly = new Vector3(droidFinishPosition.position.x, droidFinishPosition.position.y, 0.0f);
				pivot.transform.DOMove(posToFly, moveToUI.time).SetEase(moveToUI.curve).SetDelay(moveToUI.delay);
				pivot.transform.DOScale(Vector3.zero, moveToUI.time).SetEase(moveToUI.curve).SetDelay(moveToUI.delay).OnComplete(()=>
					{
						EndFlyAwayAndResumeGame();
					});
			});
	}

	/// <summary>
	/// Keeps the current distance from the perspective camera and places the animator at the
	/// viewport center at that distance.
	/// </summary>
	void LightsaberPositionOnCameraCenter()
	{
		float distanceToCenter = Vector3.Distance(Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.perspectiveCamera.transform.position, overBoardAnimator.gameObject.transform.position);
		overBoardAnimator.gameObject.transform.position = Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.perspectiveCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, distanceToCenter));
	}

	void ReleaseLightSaber()
	{
		Debug.Log("ReleaseLightSaber");
		if(!string.IsNullOrEmpty(lightSaberAudioOnRelease))
		{
			AudioEventsBroadcaster.SendAudioEvent(lightSaberAudioOnRelease, delayToPlayLightsaberReleaseAudio, MasterSoundManager.EventOption.PLAY);
		}
		// The target equals the current scale, so the tween changes nothing visible and only waits
		// timeTravelToCenter before the exit coroutine.
		Vector3 rescaledVector = overBoardAnimator.transform.localScale * 1.0f;

		Renderer rendererChild = overBoardAnimator.GetComponentInChildren<Renderer>();

		LightsaberPositionOnCameraCenter();

		lightSaberOrto.SetActive(false);
		lightSaberPers.SetActive(true);
		lightSaberParticles.gameObject.SetActive(true);
		if(Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.tileSwitchInput != null)
		{
			Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
		}
		overBoardAnimator.transform.DOScale(rescaledVector, timeTravelToCenter).SetEase(Ease.Linear).OnComplete(()=>
			{
				StartCoroutine(FlyAwayLightSaberToUI(overBoardAnimator.transform));
			}); 
	}

	void FlyAwayToUI(Transform _transform)
	{
		float animationTime = 1.0f;

		// Move, turn and shrink each take one second after a half-second delay; the shrink's
		// completion ends the release.
		_transform.DOMove(droidFinishPosition.position, animationTime).SetEase(Ease.Linear).SetDelay(0.5f);
		_transform.DORotateQuaternion(Quaternion.Euler(0.0f, 0.0f,-45.0f), animationTime).SetEase(Ease.Linear).SetDelay(0.5f);
		_transform.DOScale(Vector3.zero, animationTime).SetEase(Ease.Linear).SetDelay(0.5f).OnComplete(()=>{
			EndFlyAwayAndResumeGame();
		});
	}

	IEnumerator FlyAwayLightSaberToUI(Transform _transform)
	{
		Debug.Log("FlyAwayLightSaberToUI TIME IN CENTER");
		yield return new WaitForSeconds(timeInCenter);

		Debug.Log("FlyAwayLightSaberToUI GO OUT" );
		// Both animators get the show trigger, then the wait lasts the clip's length before the
		// game resumes.
		boardAnimator.SetTrigger("show");
		overBoardAnimator.SetTrigger("show");

		yield return new WaitForSeconds(gotoUIAnimation.length);
		Debug.Log("EndFlyAwayAndResumeGame" );

		EndFlyAwayAndResumeGame();
	}

	void EndFlyAwayAndResumeGame()
	{
		spriteRenderer.enabled = false;
		boardAnimator.gameObject.SetActive(false);

		if(Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.tileSwitchInput != null)
		{
			// Re-enabled with the same owner object that disabled input, then the release is
			// reported.
			Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
		}

		if(OnBurriedDroidReleased != null)
		{
			OnBurriedDroidReleased.Invoke(this);
		}
	}

	[Serializable]
	public class RendererRatio
	{
		public Vector2 ratio;
		public Sprite sprite;
		public float widthSize;
	}

	[Serializable]
	public class AnimationSymbol
	{
		public float delay;
		public float time = 0.8f;
		public Ease curve = Ease.Linear;

		public AnimationSymbol(float _delay, float _time, Ease _curve)
		{
			delay = _delay;
			time = _time;
			curve = _curve;
		}
	}
}
