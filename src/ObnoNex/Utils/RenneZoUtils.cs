/*
 * A Unity singleton that bundles helpers for the match-3 game: pausing and resuming time, locking
 * board input, preloading audio packs per scene, timing callbacks, searching the transform
 * hierarchy, converting points between cameras, blending one camera toward another, and formatting
 * countdowns. Its largest flow animates a tile to a target. A temporary copy of the tile is built
 * from the tile's sprite or mesh, and the destination is mapped into that tile's camera. DOTween
 * then scales the copy up, moves it along a curved path and destroys it. Level goal summaries are
 * built by loading each level's board objects, reading targets from them and pairing the counts
 * with objective thumbnails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Json.Levels;
using Core.Json.Levels.WinConditionsSerializer;
using DG.Tweening;
using ElmeNex.Core.Utils;
using LevelLayoutEditor.Data;
using ObnoNex.AppManager;
using ObnoNex.Audio;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Game.WorldRepresentation.Layout;
using ObnoNex.Menu.Loading;
using ObnoNex.RewardsSystem;
using UnityEngine;

namespace ObnoNex.Utils {

	/// <summary>
	/// Gets other parts of the program through singletons, and calls its own methods through
	/// Singleton&lt;RenneZoUtils&gt;.Instance. The time, input-lock and camera-blend helpers keep
	/// state in instance fields, so each pair of calls in those groups works only on this one
	/// object.
	/// </summary>
	public class RenneZoUtils : PersistentSingleton <RenneZoUtils> {

		#region Private properties
        /// <summary>
        /// Settings for the fake-tile flight in MoveTileTo. The speeds are passed to DOTween, and
        /// when speed-based they are units per second rather than durations.
        /// </summary>
        [Serializable]
		public class TweenMoveProperties {
			public float moveSpeed = 10.0f;
			public float moveDelay = 0.1f;
			/// <summary>
			/// Added to the start Y position to get the point the tile first rises to before the
			/// scale-up; the default -0.5 moves that point down half a unit.
			/// </summary>
			public float scaleUpOffsetPos = -0.5f;
			public float scaleSpeed = 1.25f;
			/// <summary>
			/// Factor applied to the tile's starting scale during the first leg, then eased back to
			/// 1x during the path leg.
			/// </summary>
			public float scaleMultiplier = 1.3f;
			/// <summary>
			/// Only the first DOMove leg reads this flag; the scale tweens and the path tween are
			/// always speed-based.
			/// </summary>
			public bool speedBased = true;

			public TweenMoveProperties() { }
			
			public TweenMoveProperties(float _moveSpeed, float _moveDealay, float _scaleUpOffsetPos, float _scaleSpeed, float _scaleMultiplier, bool _speedBased) {

				moveSpeed = _moveSpeed;
				moveDelay = _moveDealay;
				scaleUpOffsetPos = _scaleUpOffsetPos;
				scaleSpeed = _scaleSpeed;
				scaleMultiplier = _scaleMultiplier;
				speedBased = _speedBased;
			}			
		}
		#endregion

		#region Public variables

		/// <summary>
		/// Maps normalized blend progress (blendTime / smoothTime, 0 to 1) to the interpolation
		/// factor BlendCameraProperties uses for position, rotation and field of view.
		/// </summary>
		[SerializeField]
		[Header ("Normalized Curve for defining camera speed")]
		private AnimationCurve easeInOut;
		/// <summary>
		/// Holds the single backup camera made by CreateBackupIfNotExists; once set, later calls do
		/// nothing.
		/// </summary>
		private Transform transformBackup;
		private Camera cameraBackup;

		/// <summary>
		/// Seconds elapsed in the current blend; ResetBlend returns it to 0 and
		/// BlendCameraProperties adds Time.deltaTime after each step.
		/// </summary>
		private float blendTime;
		/// <summary>
		/// Length of a camera blend in seconds; a blend ends on the first step where blendTime has
		/// reached this value.
		/// </summary>
		private float smoothTime = 2;

		/// <summary>
		/// Must be true before BlendCameraProperties will move the camera; InitBlending sets it.
		/// </summary>
		private bool isBlending;
		/// <summary>
		/// Pose and field of view captured by InitBlending, used as the fixed start of every
		/// interpolation step, so the blend follows the curve rather than compounding from the
		/// current pose.
		/// </summary>
		private Vector3 initialPosition;
		private Quaternion initialRotation;
		private float initialFov;

		/// <summary>
		/// Raised once each time BlendCameraProperties reaches the end of a blend, after the camera
		/// has been snapped to the final pose.
		/// </summary>
		public static Action OnFinishedBlending;

		// Internal use
		private const string GOAL_TYPE_SINGLE = "single";
		/// <summary>
		/// Goal layout ids written into GoalWinConditionData.id by GetLevelGoals: "single" only
		/// when a board has one objective with exactly one thumbnail.
		/// </summary>
		private const string GOAL_TYPE_MULTI = "multi";

		/// <summary>
		/// -1 is the "nothing saved" marker; any real time scale is zero or above.
		/// </summary>
		private float savedTimeScale = -1.0f;

		/// <summary>
		/// Makes LockInput and UnlockInput act only on a state change, so ShuffleBlock is raised
		/// once per lock and lowered once per unlock.
		/// </summary>
		private bool inputLocked;
		#endregion


		#region Public methods

		/// <summary>
		/// Overwrites any earlier saved value, so calls do not nest: calling this twice saves 0 the
		/// second time, and ResumeTime then restores 0.
		/// </summary>
		public void SaveAndStopTime () {
			savedTimeScale = Time.timeScale;
			Time.timeScale = 0.0f;
		}

		public void ResumeTime () {
			// Without a prior save the method logs an error and falls back to normal speed 1. The
			// marker is reset afterwards so a second resume also falls back.
			if (savedTimeScale < 0.0f) {
				Debug.LogError ("No time scale previously saved");
				savedTimeScale = 1.0f;
			}
			Time.timeScale = savedTimeScale;
			savedTimeScale = -1.0f;
		}

		/// <summary>
		/// Recursively flush children objects into new layer
		/// </summary>
		public void ChangeLayerToChildren(Transform obj, int newlayer){
			// Depth-first: sets the node's own layer, then recurses into each child, so every
			// descendant, active or not, gets the new layer.
			obj.gameObject.layer = newlayer;
			for (int i = 0; i < obj.transform.childCount; i++) {
				ChangeLayerToChildren (obj.GetChild(i), newlayer);
			}
		}
		
		/// <summary>
		/// Starts the preload as a coroutine on this persistent object, so it keeps running after
		/// the caller is gone.
		/// </summary>
		public void PreLoadSoundsForScene(string scene) {

			StartCoroutine (PreLoadSoundsForSceneRoutine (scene));
		}
			
		/// <summary>
		/// Chooses the audio pack names from the scene name and waits for the sound manager to
		/// finish loading them.
		/// </summary>
		public IEnumerator PreLoadSoundsForSceneRoutine(string scene) {
			List<string> audioPacks = new List<string>();
			// The main scene and any unknown scene add no packs, so an empty array is still passed
			// to the sound manager.
			if (scene == "1_Main") {
			} else if (scene == "2_DroidBay") {
				audioPacks.Add("DroidBay");
			} else if (scene == "3_Game") {
				audioPacks.Add("Board");
				audioPacks.Add("Music");
				// Chapter-specific packs are the BlackBoard chapter name with "Board" or "Layout"
				// appended; they depend on chapterName being set before the game scene loads.
				audioPacks.Add (Singleton<BlackBoard>.Instance.chapterName + "Board");
				audioPacks.Add (Singleton<BlackBoard>.Instance.chapterName + "Layout");
			}
			yield return Singleton<MasterSoundManager>.Instance.PreLoadSoundEventLists (audioPacks.ToArray());
		}		

		/// <summary>
		/// Runs the action right away when at least one life is left or infinite lives are active,
		/// and returns true. Otherwise it opens the virtual store on the "MoreLives" section and
		/// returns false without running the action.
		/// </summary>
		public bool ExecuteIfHasLives (Action DoAction) {
			if (Singleton<DordaTo>.Instance.healthController.GetLivesLeft() > 0 
				|| Singleton<DordaTo>.Instance.healthController.IsInfiniteLivesActive) {
				DoAction ();
				return true;
			} else {
				Singleton<DordaTo>.Instance.paymentsManager.ShowVirtualStore ("MoreLives");
				return false;
			}
		}

		IEnumerator WaitUntilWindowReadyAndNavigate(WindowId _nextWindow, WindowViewConfiguration _conf = null, bool checkCurrentPopup = true) {
			// Waits until the window manager is ready and, when checkCurrentPopup is true, until
			// no popup is open. Navigation uses ExecuteIfReady priority.
			yield return new WaitUntil (() => Singleton<WindowManager>.Instance.IsReady && (!checkCurrentPopup || (checkCurrentPopup && Singleton<WindowManager>.Instance.CurrentPopup == null)));
			Singleton<WindowManager>.Instance.NavigateTo (_nextWindow, _conf, NavigationActionPriority.ExecuteIfReady);
		}

		/// <summary>
		/// Gets the available cage destroyer.
		/// </summary>
		/// <returns>The available cage destroyer or null if all are busy or none are spawned</returns>
		public CageDestroyer GetAvailableCageDestroyer() {
			// FindObjectOfType returns a single active instance, and only that one is checked. The
			// result is null whenever that instance is not idle, even if another instance is.
			CageDestroyer c = GameObject.FindObjectOfType<CageDestroyer>();
			if (c == null) {
				return null;
			}
			if (c.IsIdle ()) {
				return c;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Builds the temporary copy that flies in place of the tile. It returns null for a null
		/// tile, and MoveTileTo then only calls OnFinish.
		/// </summary>
		GameObject CreateFakeTileAndInit(AbstractTile tile) {
			GameObject fakeTile = null;

			if (tile != null) {
				// Create the fake tile (the tile with pieces to start the anim)
				fakeTile = (GameObject)Instantiate(Resources.Load<GameObject>("FakeTilePrefab"));
				// Parented under the match-3 FX pool and placed at the tile's world position, so
				// the copy starts exactly where the tile is drawn.
				fakeTile.transform.SetParent (Singleton<Match3Manager>.Instance.fxPool);
				fakeTile.transform.position = tile.transform.position;
				SpriteRenderer fakeTileSpriteRenderer = fakeTile.GetComponent<SpriteRenderer> ();

				// Looks on the tile first, then in its children including inactive ones, for a
				// renderer to copy the sprite from.
				SpriteRenderer spRenderer = tile.GetComponent<SpriteRenderer>();
				if (spRenderer == null) {
					spRenderer = tile.GetComponentInChildren<SpriteRenderer>(true);
				}
				if (spRenderer != null && spRenderer.sprite != null) {
					fakeTileSpriteRenderer.sprite = spRenderer.sprite;

				} else {
					// A renderer without a sprite is treated as none so the mesh fallback below is
					// tried.
					spRenderer = null;
				}

				// For mesh-based tiles, the tile's MeshRenderer object itself is reparented onto
				// the copy and keeps its local rotation. It is doubled in scale, takes the copy's
				// layer, and the copy's empty sprite is hidden. The mesh therefore leaves the tile
				// and is destroyed with the copy.
				if (spRenderer == null) {
					MeshRenderer meshRenderer = tile.GetComponentInChildren<MeshRenderer> ();
					if (meshRenderer != null) {
						Quaternion r = meshRenderer.transform.localRotation;
						meshRenderer.transform.SetParent (fakeTile.transform);
						meshRenderer.transform.localScale = Vector3.one * 2;
						meshRenderer.transform.localPosition = Vector3.zero;
						meshRenderer.transform.localRotation = r;
						meshRenderer.gameObject.layer = fakeTile.gameObject.layer;
						fakeTileSpriteRenderer.enabled = false;
					}
				}
			}
			return fakeTile;
		}

		/// <summary>
		/// Disables board swipes and blocks shuffling while locked. The early return means a second
		/// lock call is ignored, including its lockEventSystem request.
		/// </summary>
		public void LockInput(bool lockEventSystem = false) {
			if (inputLocked) {
				return;
			}
			inputLocked = true;
			if (Match3Manager.IsInstanceValid) {
				Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput (this);
				// ShuffleBlock is a counter, so other code can hold its own blocks; this class
				// adds exactly one per lock.
				Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock++;
			}

			if (lockEventSystem) {
				if (BlackBoard.IsInstanceValid) {
					BlackBoard.Instance.LockEventSystem ();
				}
			}
		}

		/// <summary>
		/// Mirror of LockInput. The event system is only unlocked when asked for here, separately
		/// from whether it was locked.
		/// </summary>
		public void UnlockInput(bool unlockEventSystem = false) {
			if (!inputLocked) {
				return;
			}
			inputLocked = false;
			if (Match3Manager.IsInstanceValid) {
				Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput (this);
				Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock--;
			}

			if (unlockEventSystem) {
				if (BlackBoard.IsInstanceValid) {
					BlackBoard.Instance.UnlockEventSystem ();
				}
			}
		}

		public void CreateFakeTileAndMoveBetweenCameras(AbstractTile origTile, Transform other, RenneZoUtils.TweenMoveProperties sendProperties, Action<GameObject> OnStart, Action<GameObject> OnFinish) {
			
			// Get camera from other, the one where we will start animation's movement
			Camera fromCamera = Singleton<RenneZoUtils>.Instance.GetCameraLayer(other.gameObject.layer);
			// Get camera from origTile, the one where the tween will start moving
			Camera toCamera = Singleton<RenneZoUtils>.Instance.GetCameraLayer(origTile.gameObject.layer);

			// Convert the world position in "from" camera to a viewport relative position
			Vector3 viewPortPos = fromCamera.WorldToViewportPoint(other.transform.position);
			// Convert back the world position from "Viewport relative position" to "to" camera space to get the exact position from the other camera
			Vector3 destPos = toCamera.ViewportToWorldPoint(viewPortPos);

			CreateFakeTileAndMoveTo(origTile, destPos, sendProperties, OnStart, OnFinish);
		}


		public void CreateFakeTileAndMoveBetweenCameras(AbstractTile origTile, Vector3 destPos, RenneZoUtils.TweenMoveProperties sendProperties, Action<GameObject> OnStart, Action<GameObject> OnFinish) {
			// Treats destPos as a world point seen by Camera.main and maps it through viewport
			// coordinates into the camera that draws the tile's layer. The fake tile then lands
			// where that point appears on screen.
			Camera toCamera = Singleton<RenneZoUtils>.Instance.GetCameraLayer(origTile.gameObject.layer);

			Vector3 viewPortPos = Camera.main.WorldToViewportPoint(destPos);
			Vector3 worldPos = toCamera.ViewportToWorldPoint(viewPortPos);
			CreateFakeTileAndMoveTo(origTile, worldPos, sendProperties, OnStart, OnFinish);
		}

		/// <summary>
		/// Spawns the copy of origTile and flies it to destPos, which must already be in the tile
		/// camera's world space. The wrapped callbacks set the tile's pending-action flag true at
		/// start and false at finish.
		/// </summary>
		public void CreateFakeTileAndMoveTo(AbstractTile origTile, Vector3 destPos, RenneZoUtils.TweenMoveProperties sendProperties, Action<GameObject> OnStart, Action<GameObject> OnFinish) {
			
			// Create the fake tile (the tile with pieces to start the anim)
			GameObject fakeTile = CreateFakeTileAndInit(origTile);

			// This is needed because we want the pooled tile to have enough time to get changed at least once before it is re-used again. 
			// Otherwise the sprite in the listener callback in the pool is going to change when the destination sprite for this fake tile changes.
			Action<GameObject> _OnStart = delegate(GameObject go) {
				origTile.SetPendingAction(true);
				if (OnStart != null) {
					OnStart(go);
				}
			};
			Action<GameObject> _OnFinish = delegate(GameObject go) {
				origTile.SetPendingAction(false);
				if (OnFinish != null) {
					OnFinish(go);
				}
			};
			// Move the fake tile
			MoveTileTo(fakeTile, destPos, sendProperties, _OnStart, _OnFinish);
		}

		/// <summary>
		/// Runs the two-leg flight. First it scales up and moves to orig, then it scales back and
		/// follows a Catmull-Rom path through mid to dest. By default the object is destroyed at
		/// the end, before OnFinish runs. Unity defers Destroy to the end of the frame, so the
		/// callback can still read the object.
		/// </summary>
		void MoveTileTo(GameObject go, Vector3 destPos, RenneZoUtils.TweenMoveProperties sendProperties, Action<GameObject> OnStart, Action<GameObject> OnFinish, bool destroyOnFinish=true) {
			if (go != null) {
				// Store original scale since we're going to scale up later
				// Start position as well for the "scale up" part of the animation
				Vector3 originalScale = go.transform.localScale;
				Vector3 orig;
				Vector3 mid;
				Vector3 dest;
				
                // One fifth of the horizontal distance, used as the X of the path's bend point.
                float middleDestFactor = (destPos.x - go.transform.position.x) / 5;
				// Example: tile at (0,0), destPos (10,5), default offset -0.5. Then
				// middleDestFactor is 2, orig is (0,-0.5,0), mid is (2,1,0) and dest is (10,5,0).
				// Every point is flattened to z = 0.
				orig = new Vector3(go.transform.position.x, go.transform.position.y + sendProperties.scaleUpOffsetPos, 0);
				mid = new Vector3(Vector3.LerpUnclamped (go.transform.position, destPos, 0.2f).x, Vector3.LerpUnclamped (go.transform.position, destPos, 0.2f).y, 0);
				mid = new Vector3(go.transform.position.x + middleDestFactor, mid.y, 0);
				// Move to final destination
				dest = new Vector3(destPos.x, destPos.y, 0); 

                // Tiles on the FirstLayer layer are drawn by the UI camera during the flight. The
                // copy is set to half scale, and its position and all three path points are mapped
                // from game-camera screen space into UI-camera world space. originalScale is
                // re-read so the scale-up starts from 0.5.
                if (go.layer == LayerMask.NameToLayer("FirstLayer")) {
                    go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                    go.transform.position = SWGame.Instance.UI.uiCamera.ScreenToWorldPoint(Match3Manager.Instance.gameCamera.WorldToScreenPoint(
                        go.transform.position));
                    go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, 0);
                    originalScale = go.transform.localScale;

                    orig = SWGame.Instance.UI.uiCamera.ScreenToWorldPoint(Match3Manager.Instance.gameCamera.WorldToScreenPoint(orig));
                    orig = new Vector3(orig.x, orig.y, 0);

                    mid = SWGame.Instance.UI.uiCamera.ScreenToWorldPoint(Match3Manager.Instance.gameCamera.WorldToScreenPoint(mid));
                    mid = new Vector3(mid.x, mid.y, 0);

                    dest = SWGame.Instance.UI.uiCamera.ScreenToWorldPoint(Match3Manager.Instance.gameCamera.WorldToScreenPoint(dest));
                    dest = new Vector3(dest.x, dest.y, 0);
                }
				// OnStart runs after the positions are final and before any tween starts.
				if (OnStart != null) {
					OnStart (go);
				}	
                
               		// The path is captured now, so later changes to the local points do not affect
               		// the second leg.
               		Vector3[] path = { mid, dest };

				// The scale-up and the move to orig run in parallel. The path leg is chained in
				// the move's OnComplete, so it cannot start before the object reaches orig.
				go.transform.DOScale (originalScale * sendProperties.scaleMultiplier, sendProperties.scaleSpeed).SetEase(Ease.OutQuad).SetSpeedBased ();
				// Start going to the center of the tile
				go.transform.DOMove(orig, sendProperties.scaleSpeed).SetEase(Ease.OutQuad).SetSpeedBased (sendProperties.speedBased) .OnComplete (() => 
				{
					// Reduce the scale
					go.transform.DOScale (originalScale, sendProperties.scaleSpeed).SetEase(Ease.InQuad).SetSpeedBased ();
					// Move to the tile! YEAH!
					go.transform.DOPath(path, sendProperties.moveSpeed, PathType.CatmullRom, PathMode.Full3D, 10, Color.green)
						.SetDelay (sendProperties.moveDelay)
						.SetEase(Ease.InQuad)
						.SetSpeedBased ()
						.OnComplete (() => 
						{ 	
							if (destroyOnFinish)
								UnityEngine.Object.Destroy(go);

							if (OnFinish != null) {
								OnFinish(go);
							}	
						});
				});
                
                
            } else {
				// With no object to move, OnFinish is called right away with null so callers still
				// get their completion callback.
				if (OnFinish != null) {
					OnFinish(go);
				}	
			}
		}

		/// <summary>
		/// Returns the camera that renders the given layer, looked up by the layer's name, so
		/// points can be converted through its viewport.
		/// </summary>
		public Camera GetCameraLayer(int layer) {
			// To animate we need the "from" camera to be able to convert coordinates to viewport relative
			Camera c = null;
			switch (LayerMask.LayerToName(layer)) {
			case "Perspective Background VFX":
				c = SWGame.Instance.perspectiveCamera;
				break;
			case "Perspective Background VFX Front":
				c = SWGame.Instance.perspectiveFrontLayoutCamera;
				break;
			case "BoardTile":
				c = Match3Manager.Instance.gameCamera;
				break;
			case "Foreground":
				c = SWGame.Instance.worldMiddleGroundCamera;
				break;
			case "FirstLayer":
				// FirstLayer's camera belongs to the active layout; with no BaseLayout in the
				// scene the result is null.
				BaseLayout l = FindObjectOfType<BaseLayout>();
				if (l != null) {
					c = l.firstPlaneCamera;
				}
				break;
			case "UI":
				c = SWGame.Instance.UI.uiCamera;
				break;
			// Any layer not listed, including unnamed layers, falls back to the world
			// middle-ground camera.
			default :
				c = SWGame.Instance.worldMiddleGroundCamera;
				break;
			}
			return c;
		}

		/// <summary>
		/// Gets the tiles on board.
		/// </summary>
		/// <returns>The tiles on board.</returns>
		/// <param name="tileInfo">Tile info.</param>
		/// <param name="excludeZones">Exclude close tiles for sigle target actions</param>
		public List<AbstractTile> GetTilesOnBoard(AbstractAction.AbstractActionData.TileSpawnInfo tileInfo, List<BoardZone> excludeZones = null) {
			// Walks the board row by row and keeps tiles that match tileInfo and are not flagged
			// cantBeTarget. Tiles outside the exclude zones are put at the front. Tiles inside a
			// zone are inserted one place before the end, so they tend to sit behind the others.
			List<AbstractTile> filteredTiles = new List<AbstractTile>();
			BoardData boardData = Match3Manager.Instance.boardData;
			// With no board data the result is an empty list.
			if (boardData != null) {
				for (int ite_row = 0; ite_row < boardData.numRows; ite_row++) {
					for (int ite_col = 0; ite_col < boardData.numColumns; ite_col++) {
						AbstractBoardPiece piece = boardData [ite_row, ite_col];
						if (piece != null) {
							AbstractTile tile = piece.Tile;
							if (tile != null && !tile.cantBeTarget && tileInfo.IsSameTile(tile)) {
								if (IsInExcludeZone(piece.BoardPosition.row, piece.BoardPosition.col, excludeZones)) {
									// Example: list [A,B] and an excluded tile C gives index 1 and
									// [A,C,B]. On an empty list the index is 0.
									int index = (filteredTiles.Count > 0) ? filteredTiles.Count - 1 : 0; //Secure
									filteredTiles.Insert(index, tile);
								} else {
									filteredTiles.Insert(0,tile);
								}
							}
						}
					}
				}	
			}
			return filteredTiles;
		}

		/// <summary>
		/// True when (row, col) lies inside any zone's inclusive range. Zones with -1 as origin row
		/// or column are ignored, and a null or empty list gives false.
		/// </summary>
		private bool IsInExcludeZone(int row, int col, List<BoardZone> excludeZones) {
			bool response = false;
			if (excludeZones != null && excludeZones.Count > 0) {
				foreach (BoardZone zone in excludeZones) {
					if (zone.rangeOriginRow != -1 && zone.rangeOriginCol != -1) {
						response = row >= zone.rangeOriginRow && row <= zone.rangeEndRow && col >= zone.rangeOriginCol && col <= zone.rangeEndCol;
						if (response) {
							break;
						}
					}
				}
			}
			return response;
		}

		public Vector3 GetBoardPosition(float row, float col) {
			// The casts truncate toward zero, so 2.9 becomes 2 and -0.5 becomes 0.
			return GetBoardPosition((int)row, (int)col);
		}

		public Vector3 GetBoardPosition(int row, int col) {
			// The (row, col) pair itself is the fallback result when either index is negative, the
			// board is missing, or the cell has no piece.
			Vector2 v = new Vector2(row,col);
			if (v.x > -1 && v.y > -1) {
				if (Match3Manager.Instance.boardData != null) {					
					AbstractBoardPiece boardPiece = Match3Manager.Instance.boardData[row,col];
					if (boardPiece != null) {
						// Only X and Y of the piece's world position survive: the Vector2
						// assignment drops Z, and the returned Vector3 has z = 0.
						v = boardPiece.transform.position;
					}
				}
			}
			return v;
		}

		/// <summary>
		/// Runs callback after the given number of frames. With 0 it runs inside StartCoroutine
		/// before this method returns.
		/// </summary>
		public void DoAfterFrames(int framesToDelay, Action callback) {
			StartCoroutine(DoAfterFramesAsync(framesToDelay, callback));
		}

		private IEnumerator DoAfterFramesAsync(int framesToDelay, Action callback) {
			for (int ite = 0; ite < framesToDelay; ite++) {
				yield return null;
			}
			if(callback != null)
				callback();
		}

		/// <summary>
		/// Uses WaitForSeconds, which counts scaled time, so with Time.timeScale at 0 the callback
		/// waits until time resumes.
		/// </summary>
		public void DoAfterSeconds(float delay, Action callback) {
			StartCoroutine(DoAfterSecondsAsync(delay, callback));
		}

		private IEnumerator DoAfterSecondsAsync(float delay, Action callback) {
			yield return new WaitForSeconds(delay);
			if(callback != null)
				callback();
		}



        /// <summary>
        /// Gets the available dropperDestroyer.
        /// </summary>
        /// <returns>The available dropperDestroyer or null if all are busy or none are spawned</returns>
        public DropperDestroyer GetAvailableDropperDestroyer() {
            // Same single-instance check as GetAvailableCageDestroyer: only the one object
            // FindObjectOfType returns is tested for idleness.
            DropperDestroyer c = GameObject.FindObjectOfType<DropperDestroyer>();
			if (c == null) {
				return null;
			}
			if (c.IsIdle ()) {
				return c;
			} else {
				return null;
			}
		}
	

		public void GoToDroidBayFromGame() {
            // Flags are set before loading so the droid bay scene can tell it was reached from a
            // game and not from a restart.
            Singleton<BlackBoard>.Instance.cameFromGame = true;
            Singleton<BlackBoard>.Instance.isRestart = false;
            LoadingScreen.Instance.LoadScene("2_DroidBay", ScreenOrientation.Portrait, -1, true);
		}

		/// <summary>
		/// Set a new GameObject instance as the child of the specified parent
		/// </summary>
		/// <param name="newChild">New child.</param>
		/// <param name="parent">Parent.</param>
		/// <param name="newName">New name.</param>
		public GameObject SetAsChild(GameObject newChild, Transform parent, string newName = null) {
			// Instantiates a copy of newChild and leaves the passed object untouched. The copy is
			// placed at the parent's origin with no local rotation, and its local scale is set to
			// the parent's own local scale.
			GameObject goChild = GameObject.Instantiate(newChild) as GameObject;
			if (!string.IsNullOrEmpty(newName))
				goChild.name = newName;
			goChild.transform.SetParent(parent);
			goChild.transform.localPosition = Vector3.zero;
			goChild.transform.localRotation = Quaternion.identity;
			goChild.transform.localScale = parent.localScale;

			return goChild;
		}

		/// <summary>
		/// Schedules by method name on this singleton, not on caller, so the named method must
		/// exist on this object. The caller is only checked for null.
		/// </summary>
		public void Invoke(StateMachineBehaviour caller, Task task, float delay) {
			if (caller != null) {
				Invoke(task.Method.Name, delay);
			}
		}

		/// <summary>
		/// Cancels by method name on this singleton, matching the StateMachineBehaviour overload of
		/// Invoke.
		/// </summary>
		public void CancelInvoke(StateMachineBehaviour caller, Task task) {
			CancelInvoke(task.Method.Name);
		}

		/// <summary>
		/// Schedules the task's method by name on caller, so the method must belong to caller's
		/// component.
		/// </summary>
		public void InvokeRepeating(MonoBehaviour caller, Task task, float delay, float rate) {
			if (caller != null) {
				caller.InvokeRepeating(task.Method.Name, delay, rate);
			}
		}

		/// <summary>
		/// Uses MonoBehaviour.Invoke by name while time runs. When timeScale is 0, or when forced,
		/// it runs a coroutine on caller that counts unscaled time instead, because Invoke would
		/// not fire while time is stopped.
		/// </summary>
		public void Invoke(MonoBehaviour caller, Task task, float time, bool forceTimeScaleZero = false) {
			if (caller != null) {
				if (Time.timeScale > 0 && !forceTimeScaleZero) {
					caller.Invoke(task.Method.Name, time);
				} else {
					caller.StartCoroutine(InvokeCoroutine(task, time));
				}
			}
		}

		/// <summary>
		/// Adds unscaled frame time once per frame until the delay is reached, then calls the task
		/// directly. A delay of 0 calls it at once.
		/// </summary>
		IEnumerator InvokeCoroutine(Task task, float time) {
			float delayedTime = 0.0f;
			while (delayedTime < time) {
				delayedTime += Time.unscaledDeltaTime;
				yield return new WaitForEndOfFrame ();
			}
			task.Invoke ();
		}

		/// <summary>
		/// Only cancels name-based invokes; a run started through InvokeCoroutine is not stopped by
		/// this.
		/// </summary>
		public void CancelInvoke(MonoBehaviour caller, Task task) {
			if (caller != null) {
				caller.CancelInvoke(task.Method.Name);
			}
		}
			
		/// <summary>
		/// Gets the children of a given Transform.
		/// </summary>
		public Transform[] GetChildrenOf(Transform t) {
			// Direct children only, in sibling order, including inactive ones.
			Transform[] children = new Transform[t.childCount];
			for (int ite = 0; ite < t.childCount; ite++) { children[ite] = t.GetChild(ite); }
			return children;
		}

		/// <summary>
		/// Pre-order depth-first list of every descendant, each child followed by its own subtree;
		/// the root is not included.
		/// </summary>
		public List<Transform> GetAllDescendantsOf(Transform t) {
			List<Transform> descendants = new List<Transform>();
			Transform[] children = GetChildrenOf(t);
			for (int i = 0; i < children.Length; i++) {
				descendants.Add(children[i]);
				descendants.AddRange (GetAllDescendantsOf(children[i]));
			}
			return descendants;
		}

		/// <summary>
		/// Checks descendants in pre-order and returns the first match. Inactive objects are
		/// included because the walk uses transforms, and the parent itself is skipped.
		/// </summary>
		public T GetComponentInChildrenInactive<T>(Transform parent) {
			List<Transform> descendants = GetAllDescendantsOf(parent);
			foreach (Transform t in descendants) {
				T thisT = t.GetComponent<T>();
				if (thisT != null) {
					return thisT;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Collects every component of type T from all descendants, in pre-order, excluding the
		/// parent.
		/// </summary>
		public T[] GetComponentsInChildrenInactive<T>(Transform parent) {
			List<T> desiredComponents = new List<T>();
			T[] arrayToAdd;
			List<Transform> descendants = GetAllDescendantsOf(parent);
			foreach (Transform t in descendants) {
				arrayToAdd = t.GetComponents<T>();
				foreach (T desiredComponent in arrayToAdd) {
					desiredComponents.Add(desiredComponent);
				}
			}
			return desiredComponents.ToArray();
		}

		/// <summary>
		/// Logs an error with obj as context when the component is missing, but still returns null,
		/// so callers must handle it.
		/// </summary>
		public T GetSafeComponent<T>(GameObject obj) where T : MonoBehaviour {

			T t = obj.GetComponent<T>();
			if (t == null) {
				Debug.LogError("Expected to find component of type " + typeof(T) + " but found none", obj);
			}

			return t;
		}

		// NOTE: obj is the parent. Returns all children objects with the specified tag
		public GameObject[] GetChildrenWithTag(GameObject obj, string _tag) {
			// Recursive pre-order search of all descendants, active or not, for the tag; obj
			// itself is never included.
			List<GameObject> goInside = new List<GameObject>();

			for (int i = 0; i < obj.transform.childCount; i++) {
				if (obj.transform.GetChild(i).gameObject.CompareTag(_tag))
					goInside.Add(obj.transform.GetChild(i).gameObject);

				if (obj.transform.GetChild(i).childCount > 0) {
					GameObject[] gos = GetChildrenWithTag(obj.transform.GetChild(i).gameObject, _tag);

					foreach(GameObject go in gos)
						goInside.Add(go);
				}
			}

			return goInside.ToArray();
		}

		/// <summary>
		/// Only direct children are checked, and at most one component per child is taken.
		/// </summary>
		public T[] GetComponentsInChildrenButNotParent<T> (Transform t) where T : Component {
			int i = 0;
			List<T> theComponents = new List<T>();

			if (t != null) {
				for (; i < t.childCount; i++) {
					T child = t.GetChild(i).GetComponent<T>();
					if (child != null) {
						theComponents.Add(child);
					}
				}
			} else {
				Debug.LogError("Transform null");
			}

			return theComponents.ToArray();
		}

		/// <summary>
		/// Returns the first direct child that has T. It logs "Child not found" and returns null
		/// otherwise, including after a null transform.
		/// </summary>
		public T GetComponentInChildrenButNotParent<T> (Transform t) where T : Component {
			int i = 0;

			if (t != null) {
				for (; i < t.childCount; i++) {
					T child = t.GetChild(i).GetComponent<T>();
					if (child != null) {
						return child;
					}
				}
			} else {
				Debug.LogError("Transform null");
			}

			Debug.LogError("Child not found");
			return null;
		}

		/// <summary>
		/// Maps a point through screen space: the orthographic camera's screen point, depth
		/// included, is read back by the perspective camera.
		/// </summary>
		public Vector3 OrtographicToPerspective(Vector3 position) {
			Camera cdo = SWGame.Instance.ortographicCamera;
			Camera cdp = SWGame.Instance.perspectiveCamera;
			return cdp.ScreenToWorldPoint(cdo.WorldToScreenPoint(position));
		}

		/// <summary>
		/// Inverse of OrtographicToPerspective, going from the perspective camera's screen point to
		/// the orthographic camera's world.
		/// </summary>
		public Vector3 PerspectiveToOrtographic(Vector3 position) {
			Camera cdo = SWGame.Instance.ortographicCamera;
			Camera cdp = SWGame.Instance.perspectiveCamera;
			return cdo.ScreenToWorldPoint(cdp.WorldToScreenPoint(position));
		}

		/// <summary>
		/// Moves items one at a time from random positions into a new list, so inputList is empty
		/// when this returns and the shuffled items are only in the result.
		/// </summary>
		public List<T> ShuffleList<T> (List<T> inputList) {
			List<T> randomList = new List<T>();
			// Seeded from the current tick count cast to int, so two calls within the same tick
			// give the same order.
			System.Random r = new System.Random(Mathf.FloorToInt((int)DateTime.UtcNow.Ticks));
			int randomIndex = 0;
			while (inputList.Count > 0) {
				//Choose a random object in the list
				randomIndex = r.Next(0, inputList.Count);
				//add it to the new, random list
				randomList.Add(inputList[randomIndex]);
				//remove to avoid duplicates
				inputList.RemoveAt(randomIndex);
			}

			return randomList;
		}

		/// <summary>
		/// Linear scan using each element's Equals.
		/// </summary>
		public bool Contains<T>(T[] array, T obj) {	
			for (int i = 0; i < array.Length; i++) {
				if (array [i].Equals (obj))
					return true;
			}
			return false;
		}


		#region Cytera

		/// <summary>
		/// Each of these opens the address stored under a localization key, so the link can differ
		/// per language.
		/// </summary>
		public void OpenCyteraWebsite() {
			Application.OpenURL(Singleton<DordaTo>.Instance.localization.Get("cytera_website"));
		}
		public void OpenCyteraTermsOfUse() {
			Application.OpenURL(Singleton<DordaTo>.Instance.localization.Get("cytera_terms_use"));
		}
		public void OpenCyteraPrivacyPolicy() {
			Application.OpenURL(Singleton<DordaTo>.Instance.localization.Get("cytera_privacy_policy"));
		}
		public void OpenCyteraCostumerSupport() {
			Application.OpenURL(Singleton<DordaTo>.Instance.localization.Get("cytera_costumer_support"));
		}
		#endregion


		#region Handle lerps between two cameras
		/// <summary>
		/// Returns the camera made by CreateBackupIfNotExists, or logs and returns null if none was
		/// made.
		/// </summary>
		public Camera GetBackup() {
			if (cameraBackup != null) {
				return cameraBackup;
			}

			Debug.LogError("No backup camera to load from");
			return null;
		}

		/// <summary>
		/// Creates the backup once. It is an inactive object placed beside fromCamera under the
		/// same parent, with the same local pose, and a Camera whose settings are copied from
		/// fromCamera. Later calls return early, even for a different camera.
		/// </summary>
		public void CreateBackupIfNotExists(Camera fromCamera) {
			if (transformBackup != null) {
				return;
			}
			// The object is inactive so its camera never renders; it only stores a pose and
			// settings.
			transformBackup = new GameObject("Camera Backup").transform;
			transformBackup.gameObject.SetActive(false);
			transformBackup.SetParent(fromCamera.transform.parent);
			transformBackup.localPosition = fromCamera.transform.localPosition;
			transformBackup.localRotation = fromCamera.transform.localRotation;
			cameraBackup = transformBackup.gameObject.AddComponent<Camera>();
			CopyCameraProperties(fromCamera, cameraBackup);
		}

        /// <summary>
        /// Snaps child to the new parent's origin with no local rotation; local scale is left as it
        /// is.
        /// </summary>
        public void SetParentOf(Transform child, Transform newParent) {
			child.SetParent(newParent);
			child.localPosition = Vector3.zero;
			child.localRotation = Quaternion.identity;
		}

		/// <summary>
		/// SetParent(null) keeps the world position by default, so the object stays where it is
		/// while leaving the hierarchy.
		/// </summary>
		public void QuitParentOf(Transform child) {
			child.SetParent(null);
		}

		#region Camera blending
		/// <summary>
		/// Must run before BlendCameraProperties. It captures the start pose and field of view and
		/// restarts the elapsed time.
		/// </summary>
		public void InitBlending(Camera _initialCamera) {
			isBlending = true;
			initialPosition = _initialCamera.transform.position;
			initialRotation = _initialCamera.transform.rotation;
			initialFov = _initialCamera.fieldOfView;
			ResetBlend();
		}

		/// <summary>
		/// Call once per frame after InitBlending. It returns true on the frame the blend completes
		/// and false otherwise.
		/// </summary>
		public bool BlendCameraProperties(Camera originalCamera, Camera finalCamera) {
			if (!isBlending) {
				Debug.LogError("You must initialize the blending first");
				return false;
			}

			// Each property is interpolated from the captured start, not the current pose.
			// Example: after 1 s with smoothTime 2, the curve is evaluated at 0.5.
			originalCamera.transform.position = Vector3.Lerp (initialPosition, finalCamera.transform.position, easeInOut.Evaluate (blendTime / smoothTime));
			originalCamera.transform.rotation = Quaternion.Slerp (initialRotation, finalCamera.transform.rotation, easeInOut.Evaluate (blendTime / smoothTime));
			originalCamera.fieldOfView = Mathf.Lerp (initialFov, finalCamera.fieldOfView, easeInOut.Evaluate (blendTime / smoothTime));
			
			// Checked after the interpolation, so the last step snaps exactly to the target. The
			// time is reset and OnFinishedBlending is raised before returning true.
			if (IsCloseEnough()) {
				originalCamera.transform.position = finalCamera.transform.position;
				originalCamera.transform.rotation = finalCamera.transform.rotation;
				originalCamera.fieldOfView = finalCamera.fieldOfView;
				ResetBlend();
				if (OnFinishedBlending != null) {
					OnFinishedBlending();
				}
				return true;
			}
			// Time is added after the check, so completion is seen one step after blendTime
			// reaches smoothTime.
			blendTime += Time.deltaTime;
			return false;
		}

		bool IsCloseEnough() {
			return blendTime >= smoothTime;
		}

		/// <summary>
		/// Copies rendering settings only; position and rotation are set by the caller.
		/// </summary>
		void CopyCameraProperties(Camera fromCamera, Camera toCamera) {
			toCamera.aspect = fromCamera.aspect;
			toCamera.backgroundColor = fromCamera.backgroundColor;
			toCamera.clearFlags = fromCamera.clearFlags;
			toCamera.cullingMask = fromCamera.cullingMask;
			toCamera.depth = fromCamera.depth;
			toCamera.farClipPlane = fromCamera.farClipPlane;
			toCamera.nearClipPlane = fromCamera.nearClipPlane;
            toCamera.fieldOfView = fromCamera.fieldOfView;
		}

		void ResetBlend() {
			blendTime = 0;
		}
		#endregion
		#endregion

		#region Loading from json
		/// <summary>
		/// Reads key from a parsed JSON dictionary. It returns defaultValue when the key is
		/// missing, and also when the conversion throws, after logging the key.
		/// </summary>
		public static T TryGetValue<T>(Dictionary<string, object> obj, string key, T defaultValue) {		
			try {
				if(obj.ContainsKey(key)) {
					// Floats are parsed from the value's text so any stored number type works;
					// parsing follows the current culture.
					if(typeof(T) == typeof(float)) {
						return (T)Convert.ChangeType(float.Parse(obj[key].ToString()),typeof(T));
					} else if(typeof(T) == typeof(DateTime)) {
						// Dates must be stored as strings; the parsed time is converted to UTC.
						return (T)Convert.ChangeType(DateTime.Parse(obj[key] as String).ToUniversalTime(),typeof(T));
					}
					// Every other type is a direct cast. A boxed value type must match T exactly,
					// so for example a stored long read as int throws and returns the default.
					return (T)obj[key];
				}
				return defaultValue;
			} catch (Exception) {
				Debug.LogError("Error Loading " + key + " from Levels, returning default value: " + defaultValue);
				return defaultValue;
			}

		}
		#endregion

		/// <summary>
		/// boardPos.x is the column and boardPos.y the row; the board is indexed [row, column].
		/// Out-of-range positions and a missing board give null.
		/// </summary>
		public AbstractBoardPiece GetBoardPiece(Vector2 boardPos) {
			AbstractBoardPiece boardPiece = null;
			BoardData data = Match3Manager.Instance.boardData;
			if(data != null && boardPos.x >= 0 && boardPos.x < data.numColumns &&
				boardPos.y >= 0 && boardPos.y < data.numRows) {
					boardPiece = Match3Manager.Instance.boardData[(int)boardPos.y, (int)boardPos.x];
				}
				return boardPiece;
		}

        /// <summary>
        /// Collects the pieces in a rectangle from boardPos (x = column, y = row) of sizeOnBoard
        /// cells, skipping cells outside the board. The default size is the whole board, so the
        /// default call returns everything from boardPos to the far edges.
        /// </summary>
        public List<AbstractBoardPiece> GetBoardPieces(Vector2 boardPos, Vector2 sizeOnBoard = default(Vector2)) {
			List<AbstractBoardPiece> pieces = new List<AbstractBoardPiece>();
			BoardData data = Match3Manager.Instance.boardData;
			if (data != null) {
				if (sizeOnBoard == default(Vector2)) {
					sizeOnBoard = new Vector2(data.numColumns, data.numRows);
				}
				Vector2 endPos = new Vector2(boardPos.x + sizeOnBoard.x, boardPos.y + sizeOnBoard.y);
				for (int ite_row = (int)boardPos.y; ite_row < endPos.y; ite_row++) {
					for (int ite_col = (int)boardPos.x; ite_col < endPos.x; ite_col++) {
						if (ite_col >= 0 && ite_col < data.numColumns && 
							ite_row >= 0 && ite_row < data.numRows) {
								// The cast is 'as', so a piece that is not a Match3BoardPiece is
								// added as null.
								pieces.Add(data[ite_row, ite_col] as Match3BoardPiece);
						}
					}
				}
			}
			return pieces;
		}

        #region Time
	    /// <summary>
	    /// Builds a text like "&lt;days&gt; &lt;hours&gt; &lt;minutes&gt;" from a minute count.
	    /// Example: 1500 gives 1 day with 60 minutes left, so hours is 1 and minutes is 0, and the
	    /// result is the one-day text plus the hours text. For 90 the result is the hours text for
	    /// 1 followed by " 30".
	    /// </summary>
	    public string GetPeriodStringFromMinutes( int quantity) {
            string remainTimeF=string.Empty;
	        TimeSpan remainTime = new TimeSpan(0, quantity,0);
	        string days = string.Empty;
	        // Days come from the TimeSpan, so 1440 minutes or more counts as at least one day.
	        int ndays = remainTime.Days;
	        if (ndays > 0) {
	            if (ndays == 1) {
	                days = Singleton<DordaTo>.Instance.localization.GetFormatted("remaining_day", ndays);
	            } else {
	                days = Singleton<DordaTo>.Instance.localization.GetFormatted("remaining_days", ndays);
	            }
	        }
	        // Minutes left after whole days, below 1440.
	        int remainDays = quantity - (ndays * 24 * 60);
	        remainTime = new TimeSpan(0, remainDays,0);

	        int hours = remainTime.Hours;
	        // Formatted even when hours is 0; it is only appended when hours or minutes remain.
	        string hoursF = Singleton<DordaTo>.Instance.localization.GetFormatted("unlimited_lives_period", hours);
	        int remainHours = remainDays - (hours* 60);
	        string minutes = string.Empty;
	        // Leftover minutes are appended as a bare number with no unit.
	        if (remainHours > 0) {
	            minutes = remainHours.ToString();
	        }
	        if (!string.IsNullOrEmpty(days)) {
	            remainTimeF = days;
	        }
	        if (hours > 0 || remainHours> 0) {
	            if (!string.IsNullOrEmpty(hoursF)) {
	                if (!string.IsNullOrEmpty(remainTimeF)) {
	                    remainTimeF += " ";
	                }
	                remainTimeF += hoursF;
	            }
	            if (!string.IsNullOrEmpty(minutes)) {
	                if (!string.IsNullOrEmpty(remainTimeF)) {
	                    remainTimeF += " ";
	                }
	                remainTimeF += minutes;
	            }
	        }
            
	        return remainTimeF;
		}

        /// <summary>
        /// Zero or negative gives "00:00:00". Under a day the result is HH:MM:SS, so 3725 gives
        /// "01:02:05". From one day up, only the localized day count is shown, padded to two
        /// digits.
        /// </summary>
        public string GetStringFromSeconds(int seconds) {
            string remainTimeF = string.Empty;
            if (seconds <= 0)
                remainTimeF = "00:00:00";
            else {

                TimeSpan remainTime = new TimeSpan(0, 0, seconds);
                if (remainTime.Days > 0) {
                    if (remainTime.Days == 1) {
                        remainTimeF = String.Format("{0}", String.Format(Singleton<DordaTo>.Instance.localization.Get("remaining_day"), remainTime.Days.ToString("00")));
                    } else {
                        remainTimeF = String.Format("{0}", String.Format(Singleton<DordaTo>.Instance.localization.Get("remaining_days"), remainTime.Days.ToString("00")));
                    }
                } else {
                    remainTimeF = String.Format("{0}:{1}:{2}", remainTime.Hours.ToString("00"), remainTime.Minutes.ToString("00"), remainTime.Seconds.ToString("00"));
                }
            }
            return remainTimeF;
        }

        /// <summary>
        /// Like GetStringFromSeconds, but with a day count the HH:MM:SS of the rest is shown after
        /// it. Example: 90061 gives the day text for "01" followed by " 01:01:01".
        /// </summary>
        public string GetPromotionStringFromSeconds(int seconds) {
            string remainTimeF = string.Empty;

            if (seconds <= 0)
                remainTimeF = "00:00:00";
            else {

                TimeSpan remainTime = new TimeSpan(0, 0, seconds);
                if (remainTime.Days > 0) {
                    if (remainTime.Days == 1) {
                        remainTimeF = String.Format("{0} {1}:{2}:{3}",
                            String.Format(Singleton<DordaTo>.Instance.localization.Get("remaining_day"), remainTime.Days.ToString("00")),
                            remainTime.Hours.ToString("00"), remainTime.Minutes.ToString("00"), remainTime.Seconds.ToString("00"));
                    } else {
                        remainTimeF = String.Format("{0} {1}:{2}:{3}",
                            String.Format(Singleton<DordaTo>.Instance.localization.Get("remaining_days"), remainTime.Days.ToString("00")),
                            remainTime.Hours.ToString("00"), remainTime.Minutes.ToString("00"), remainTime.Seconds.ToString("00"));
                    }
                } else {
                    remainTimeF = String.Format("{0}:{1}:{2}", remainTime.Hours.ToString("00"), remainTime.Minutes.ToString("00"), remainTime.Seconds.ToString("00"));
                }
            }
            return remainTimeF;

        }


        /// <summary>
        /// Formats the time left until the given moment, measured against UnbiasedTime's current
        /// time.
        /// </summary>
        public string GetPromotionStringFromTime(DateTime time) {
            return GetPromotionStringFromSeconds(GetSeconds(time));
        }

        public string GetStringFromTime(DateTime time) {
            return GetStringFromSeconds(GetSeconds(time));
        }

        /// <summary>
        /// Seconds from the unbiased current time to the given moment. It is capped at 1800 when
        /// larger than int.MaxValue, 0 when already past, and otherwise rounded by Convert.ToInt32.
        /// </summary>
        public int GetSeconds(DateTime time) {
            double diferenceInSeconds = (time - UnbiasedTime.Instance.Now()).TotalSeconds;
            if (diferenceInSeconds > int.MaxValue)
                return 1800;//preventing timer from exploding
            if (diferenceInSeconds <= 0)
                return 0;//dont want negative seconds
            return Convert.ToInt32(diferenceInSeconds);
        }
        #endregion

        /// <summary>
        /// Returns the sprite's whole texture when the sprite spans the full texture width.
        /// Otherwise it copies the sprite's rectangle into a new texture, which requires the source
        /// texture to be readable.
        /// </summary>
        public static Texture2D GetTextureFromSprite(Sprite sprite) {
			if (sprite.rect.width != sprite.texture.width) {
				Texture2D newText = new Texture2D((int)sprite.rect.width,
					(int)sprite.rect.height);
				Color[] newColors = newText.GetPixels();
				Color[] oldColors = sprite.texture.GetPixels((int)System.Math.Ceiling(sprite.rect.x),
					(int)System.Math.Ceiling(sprite.rect.y),
					(int)System.Math.Ceiling(sprite.rect.width),
					(int)System.Math.Ceiling(sprite.rect.height));
				Debug.Log (newColors.Length + "_" + oldColors.Length);
				newText.SetPixels(oldColors);
				newText.Apply();
				return newText;
			} else
				return sprite.texture;
		}

        #region Asset bundle loading
        /// <summary>
        /// Loads only when the PlayerPrefs int stored under the bundle name equals 1; otherwise it
        /// returns null.
        /// </summary>
        public T GetAssetFromBundleSync<T>(string bundle, string name) where T:UnityEngine.Object {
			if (PlayerPrefs.GetInt(bundle, 0) == 1) {
				return Singleton<GalsaTec>.Instance.LoadAsset<T>(bundle, name);
			}
			return null;
		}

		/// <summary>
		/// Runs the load as a coroutine on this object. If the bundle's PlayerPrefs flag is not 1,
		/// callback is never called.
		/// </summary>
		public void GetAssetFromBundleAsync<T>(string bundle, string name, Action<T> callback) where T:UnityEngine.Object {
			StartCoroutine(WaitGetAssetFromBundleAsync<T>(bundle, name, callback));
		}

		public IEnumerator WaitGetAssetFromBundleAsync<T>(string bundle, string name, Action<T> callback) where T:UnityEngine.Object {
			if (PlayerPrefs.GetInt(bundle, 0) == 1) {
				yield return StartCoroutine(Singleton<GalsaTec>.Instance.LoadAssetAsync<T>(bundle, name, callback));
			}
		}
        #endregion

        /// <summary>
        /// For each puzzle board of the level, returns that board's goals. Counts read from the
        /// level's board objects are paired in order with each objective's thumbnails. One
        /// QuantitySprite is made per thumbnail, and each pair consumes the next count from a list
        /// shared by all objectives of that board. The temporary boards are destroyed at the end.
        /// </summary>
        public static Dictionary<int, List<GoalWinConditionData>> GetLevelGoals(string chapterName, Level level) {

			Dictionary<int, List<GoalWinConditionData>> dictionaryOfGoals = new Dictionary<int, List<GoalWinConditionData>>();
			GoalWinConditionData boardGoals;
			List<int> quantities;
			int targetsIndex = 0;
			List<QuantitySprite> goalQuantityAndSprites;
			Dictionary<AbstractWinConditionSerializer, List<QuantitySprite>> dictionaryQuantityAndSpritesPerGoal;
			WinConditionData winConditionData;
			Sprite[] thumbs;

			// The boards are loaded with the BlackBoard's current chapter name, not the
			// chapterName argument.
			GameObject goBoards = GetBoards(level, Singleton<BlackBoard>.Instance.chapterName, out Board[] boardsToEvaluate);
			for (int boardIndex = 0; boardIndex < level.puzzle.Count; boardIndex++) {
				quantities = new List<int>();
				targetsIndex = 0;
				dictionaryOfGoals.Add (boardIndex, new List<GoalWinConditionData>());
				dictionaryQuantityAndSpritesPerGoal = new Dictionary<AbstractWinConditionSerializer, List<QuantitySprite>>();
				// Targets are read once per board index from the loaded board objects, one list
				// per target type; null lists are skipped when flattening.
				List<List<int>> idsCollected = GetLevelTargets(boardsToEvaluate, level, boardIndex);

				for (int i = 0; i < idsCollected.Count; i++) {
					List<int> quantityCollected = idsCollected[i];
					if (quantityCollected == null ) {
						continue;
					}
					quantities.AddRange (quantityCollected);
				}
				// Every objective is put in the dictionary before its data is checked, so
				// objectives with no data or no thumbnails still count toward the single/multi
				// choice.
				foreach (AbstractWinConditionSerializer winCondition in level.puzzle [boardIndex].objectives.Values) {
					goalQuantityAndSprites = new List<QuantitySprite>();					
					dictionaryQuantityAndSpritesPerGoal.Add (winCondition, goalQuantityAndSprites);
					winConditionData = winCondition.GetData();
					if (winConditionData == null) {
						continue;
					}
					thumbs = winConditionData.thumbnails;
					if (thumbs == null) {
						continue;
					}
					// targetsIndex is passed by ref and advances across all objectives of this
					// board. When counts run out, GetQuantity returns 0.
					for (int i = 0; i < (thumbs).Length; i++) {
						goalQuantityAndSprites.Add(
							new QuantitySprite() {
								quantity = GetQuantity(winCondition, quantities, ref targetsIndex).ToString(), 
								sprite = thumbs[i]});
					}
				}
				// Example: one objective with two thumbnails gives "multi"; two objectives give
				// "multi" even if one has no thumbnails.
				string id = GOAL_TYPE_SINGLE;
				if  (dictionaryQuantityAndSpritesPerGoal.Keys.Count == 1) {
					goalQuantityAndSprites = dictionaryQuantityAndSpritesPerGoal.First().Value;
					if (goalQuantityAndSprites.Count == 1) {
						id = GOAL_TYPE_SINGLE;
					} else {
						id = GOAL_TYPE_MULTI;
					}
				} else {
					id = GOAL_TYPE_MULTI;
				}
				foreach (AbstractWinConditionSerializer winCondition in dictionaryQuantityAndSpritesPerGoal.Keys) {
					// GetData is called again; an objective whose data is null is skipped here.
					winConditionData = winCondition.GetData ( );
					if (winConditionData == null) {
						continue;
					}
					boardGoals = new GoalWinConditionData();
					boardGoals.title = winConditionData.title;
					boardGoals.id = id;
					boardGoals.goals = dictionaryQuantityAndSpritesPerGoal[winCondition];
					dictionaryOfGoals[boardIndex].Add(boardGoals);
				}
			}
			// Only a board object built from JSON is non-null here, so only an instance created by
			// GetBoards is destroyed.
			if (goBoards != null) {
				UnityEngine.Object.DestroyImmediate(goBoards);
			}
			
			return dictionaryOfGoals;
		}

		/// <summary>
		/// Loads the level's board object and returns every Board under it. It first tries the JSON
		/// file under the persistent levels path for the chapter, building the object from its
		/// required prefabs. If the file is empty or missing it falls back to the Resources prefab.
		/// </summary>
		private static GameObject GetBoards(Level level, string chapterName, out Board[] boards) {
			GameObject goBoards = null;
			string levelPath = string.Format("{0}{1}",
				ObnoNex.AppManager.DordaTo.LEVELS_PERSISTENT_FULL_PATH,
				chapterName);
			string json = ExternalDataController.LoadDataInPath(
				levelPath + Path.AltDirectorySeparatorChar,
				level.description + ".json");
			// No JSON means the built-in level prefab is used; it is the loaded asset, not an
			// instance.
			if (string.IsNullOrEmpty (json)) {
				levelPath = string.Format(
					"Game/Puzzles/Levels/{0}/{1}", 
					chapterName,
					level.description);
				goBoards = Resources.Load (levelPath) as GameObject;
			} else {
				// A failure while building the prefabs or the object is logged, and goBoards stays
				// null.
				LevelLayoutEditor.Data.LevelInfo li = LevelLayoutEditor.Data.LevelInfo.CreateLevelFromString (json);
				try {
					Dictionary<string, GameObject> prefabs = LevelLayoutEditor.Data.Utils.CreatePrefabsFromNames (li.GetRequiredPrefabs ());
					goBoards = li.ToGameObject (level.description, prefabs);
				} catch(Exception e) {
					Debug.LogError(e.Message);
				}
			}
			boards = goBoards.GetComponentsInChildren<Board>();
			// The Resources asset is not returned, so the caller's DestroyImmediate only ever
			// receives the instance built from JSON.
			if (!string.IsNullOrEmpty (json)) {
				return goBoards;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Battle-mode objectives use their own first configured quantity and do not advance the
		/// index. Other objectives take the next count from quantities and advance quantityIndex,
		/// getting 0 once the list is used up.
		/// </summary>
		private static int GetQuantity(AbstractWinConditionSerializer winCondition,
			List<int> quantities, ref int quantityIndex) {
			if (winCondition is SWBattleModeWinSerializer) {
				WinConditionData data = winCondition.GetData();
				return data.quantity[0];
			} else {
				if (quantities == null || (quantityIndex) >= quantities.Count) {
					return 0;
				}
				int quantity = quantities [quantityIndex];
				quantityIndex++;
				return quantity;
			}
		}

		/// <summary>
		/// Reads the targets for puzzle board boardIndex from the first board whose name contains
		/// "1"; if none does, from the first board.
		/// </summary>
		private static List<List<int>> GetLevelTargets(Board[] boards, Level level, int boardIndex) {
			bool isSecondBoard = false;
			List<List<int>> intCollected = new List<List<int>> ();
			for (int board = 0; board < boards.Length; board++) {
				if (boards[board].name.Contains("1")) {
					isSecondBoard = true;
					intCollected = SWBoardObjectiveFinder.CheckValues(boards [board], level.puzzle [boardIndex] );
					break;
				}
			}
			// Without a matching name, boards[0] is used, so at least one Board must have been
			// found.
			if (!isSecondBoard) {
				intCollected = SWBoardObjectiveFinder.CheckValues(boards [0], level.puzzle [boardIndex] );
			}
			return intCollected;
		}
		#endregion
	}
}
