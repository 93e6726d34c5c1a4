/*
 * Builds a match-3 level's scene layout. Initialize parents the layout under the game world, wires
 * the layout camera, registers a camera move to run after each board ends, applies per-level
 * settings and raises OnLayoutLoaded. InstantiateCharacters loads each puzzle step's characters
 * from asset bundles or Resources onto indexed anchor transforms. Renderers of each loaded
 * character or actor are recorded with a target layer; selecting a power-up moves them to those
 * layers and cancelling moves them back. When the camera stops moving, the finished after-board
 * action is reported and the camera move is queued again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Utils;
using System.Linq;
using System;
using Core.Json.Levels;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using ObnoNex.PowerUps.Abstract;
using ObnoNex.blackBoard;
using ObnoNex.AppManager;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
	/// <summary>
	/// This class fires the 'OnLayoutLoaded' event.
	/// The event is defined as OnLayoutLoaded when the layout is finished loading everything in the beginning of the scene.
	/// you can subscribe to it if you want to do something after the layout loaded
	/// </summary>
	public class BaseLayout : MonoBehaviour
	{
		/// <summary>
		/// Both events are static, so listeners hear every layout. OnLayoutLoaded passes the
		/// foreground camera. OnCharacterLoaded is also handled by this class, to record the
		/// character's renderers.
		/// </summary>
		public static event System.Action<Camera> OnLayoutLoaded;
		public static event Action<CharacterBehaviour> OnCharacterLoaded;
		
		[Space(5)]
		[Header("References")]
		public Camera foregroundCamera;

		[Header("First Layer Over Board")]
		public Camera firstPlaneCamera;

		[Header("Second Layer Over Board")]
		public Camera secondPlaneCamera;

		[Space(5)]
		public Camera backgroundCamera;

		[Space(5)]
		public Camera middlegroundCamera;

		[Space(5)]
		public Camera[] otherCameras;

		[Header("Number of Boards")]
		[Space(5)]
		public int boardSteps;
		
		[Header("Characters Position List")]
		[Space(5)]
		public Transform[] characterTransforms;
		
		[Header("Custom Level Settings")]
		[Space(5)]
		public CustomLevelSetting[] customLevelSettings;

		/// <summary>
		/// Stays null when the foreground camera has no LayoutCamera, and then no after-board
		/// camera move is registered.
		/// </summary>
		protected LayoutCamera layoutCamera;
		/// <summary>
		/// Index of the after-board action that is reported as finished next. CallAfterBoardAction
		/// advances it and keeps it within 0..boardSteps.
		/// </summary>
		int currentAfterBoardAction;
		/// <summary>
		/// Bundle names used for characters, each added once, so that OnDestroy can unload them.
		/// </summary>
		List<string> charactersBundlesLoaded;
		#region Classes
		
		[System.Serializable]
		class RendererLayerPair
		{
			public Renderer renderer;
			public string originalLayer;
			public string customLayer = "Foreground";

			/// <summary>
			/// Records the renderer's current layer name at construction time. A pair must
			/// therefore be built before any override; otherwise the override layer would be saved
			/// as the original.
			/// </summary>
			public RendererLayerPair(Renderer _renderer, string _customLayer)
			{
				renderer = _renderer;
				originalLayer = LayerMask.LayerToName(_renderer.gameObject.layer);
				customLayer = _customLayer;
			}

			public void OverrideLayer()
			{
				// The Unity null check skips renderers destroyed since they were recorded. Nothing
				// in this class removes pairs from the list.
				if(renderer != null)
				{
					renderer.gameObject.layer=LayerMask.NameToLayer(customLayer);
				}
			}

			public void RestoreOriginalLayer()
			{
				if(renderer != null)
				{
					renderer.gameObject.layer=LayerMask.NameToLayer(originalLayer);
				}
			}
		}

		/// <summary>
		/// New class for optionally define a setting
		/// when layout is ready to start.
		/// </summary>
		[Serializable]
		public class CustomLevelSetting
		{
			public string chapter;
			public int levelNumber;
			public CustomAction action;
			public string data;

			public GameObject[] layoutObjects;

			public enum CustomAction
			{
				None,
				SetActiveObject
			}
		}
		#endregion

		#region BASE LAYOUT METHODS

		/// <summary>
		/// Awake runs before Start, so characters and actors that load early are still recorded.
		/// Each of these static subscriptions is removed in OnDestroy.
		/// </summary>
		void Awake()
		{
			OnCharacterLoaded += HandleOnCharacterLoaded;
			ActorLoader.OnLoadedActorStatic += HandleOnLoadedActor;
			AbstractPowerUp.OnCancelPowerUp += HandleOnCancelPowerUp;
			AbstractPowerUp.OnSelectedPowerUp += HandleOnSelectedPowerUp;
		}

		void Start()
		{
			OrderCameras();
			charactersBundlesLoaded = new System.Collections.Generic.List<string>();
			LayoutCamera.OnCameraEndedMoving += HandleOnCameraEndedMoving;
		}
		void OnDestroy()
		{
			OnCharacterLoaded -= HandleOnCharacterLoaded;
			ActorLoader.OnLoadedActorStatic -= HandleOnLoadedActor;
			AbstractPowerUp.OnCancelPowerUp -= HandleOnCancelPowerUp;
			AbstractPowerUp.OnSelectedPowerUp -= HandleOnSelectedPowerUp;
			LayoutCamera.OnCameraEndedMoving -= HandleOnCameraEndedMoving;
			Match3Logic.OnStartGame-=Match3Logic_OnStartGame;

			// Bundles stay loaded when the blackboard marks a restart. This matches
			// GetCharacterGameObject, which loads synchronously on restart.
			if (Singleton<BlackBoard>.IsInstanceValid && !Singleton<BlackBoard>.Instance.isRestart)
			{
				foreach(var item in charactersBundlesLoaded)
					AssetBundles.AssetBundleDownloadManager.UnloadAssetBundle(item);      
			}		
		}

		/// <summary>
		/// Default target layer for renderers that have no RendererRules, or whose rules give an
		/// empty customLayer.
		/// </summary>
		static string overrideLayer = "Foreground";

		[Header("Always include into this list every renderer over board")]
		[SerializeField]
		List<RendererLayerPair> pairsRenderersLayers;

		/// <summary>
		/// With this method we save all those renderers particles or any other that we know would go on top of the board.
		/// Add only renderers and let them be included in the pairsRenderersLayers" list.
		/// After all pairs are properly setted we can override layers.
		/// Finally we can restore original layers.
		/// </summary>
		/// <param name="obj">Object.</param>
		void SavePairRenderersLayers(GameObject obj)
		{
			// A null object is logged and ignored rather than allowed to throw inside the load
			// event handlers that call this method.
			if(obj == null)
			{
				Debug.LogError(" [BASELAYOUT] Given object is null");
				return;
			}

			Renderer[] allRenderers = Singleton<RenneZoUtils>.Instance.GetComponentsInChildrenInactive<Renderer>(obj.transform);

			for (int i = 0; i < allRenderers.Length; i++) 
			{
				// Worked cases: a renderer without RendererRules goes to Foreground. One with
				// keepInCurrentLayer set is never recorded or moved. One whose customLayer is
				// empty goes to Foreground. One with a customLayer name goes to that layer.
				RendererRules rendererRules = allRenderers[i].GetComponent<RendererRules>();

				if(rendererRules == null)
				{
					//It's not included in the list, then keep it in the override layer. 
					AddToPairs(allRenderers[i], overrideLayer);
				}
				else
				{
					if(!rendererRules.keepInCurrentLayer)
					{
						AddToPairs(allRenderers[i], string.IsNullOrEmpty(rendererRules.customLayer) ? overrideLayer : rendererRules.customLayer);
					}
				}
				rendererRules = null;
			}
		}

		void AddToPairs(Renderer r, string customLayer)
		{
			pairsRenderersLayers.Add(new RendererLayerPair(r, customLayer));
		}

		/// <summary>
		/// Puts the correct renderer's gameobject layer.
		/// </summary>
		void OverrideAllLayers()
		{
			foreach(RendererLayerPair pair in pairsRenderersLayers)
			{
				if(pair != null)
					pair.OverrideLayer();
			}
		}

		void RestoreAllOriginalLayers()
		{
			foreach(RendererLayerPair pair in pairsRenderersLayers)
			{
				if(pair != null)
					pair.RestoreOriginalLayer();
			}
		}

		void ApplyCustomLevelSettings()
		{
			// Each setting that matches the running level is applied, so several settings can act
			// on one level. A matching setting with action None does nothing.
			foreach(CustomLevelSetting setting in customLevelSettings)
			{
				if(setting == null)
				{
					Debug.LogError("[BaseLayout] setting is null");
					continue;
				}

				bool shouldApply = EvaluateSetting(setting);

				if(!shouldApply) continue;

				if(setting.action == CustomLevelSetting.CustomAction.None) 
					continue; // We can skip this setting

				if(setting.action == CustomLevelSetting.CustomAction.SetActiveObject)
				{
					foreach(GameObject o in setting.layoutObjects)
					{
						if(o == null) continue;

						o.SetActive(true);
					}
				}

				Debug.Log("<color=orange>Applied custom level settings for level " + setting.chapter + "-" + setting.levelNumber +"</color>");
			}
		}

		/// <summary>
		/// A setting matches when the chapter names are equal and levelNumber equals LevelNumber
		/// plus LevelNumberToStart. For example, LevelNumber 2 with LevelNumberToStart 1 matches a
		/// setting with levelNumber 3. Without a valid blackboard, no setting applies.
		/// </summary>
		bool EvaluateSetting(CustomLevelSetting setting)
		{
			if(Singleton<BlackBoard>.IsInstanceValid)
			{
				return setting.chapter == ElmeNex.Core.Utils.Singleton<BlackBoard>.Instance.chapterName && 
				setting.levelNumber == ElmeNex.Core.Utils.Singleton<BlackBoard>.Instance.LevelNumber+ElmeNex.Core.Utils.Singleton<BlackBoard>.Instance.LevelNumberToStart;
			}
			return false;
		}

		#region Event Handlers

		/// <summary>
		/// Cancelling a power-up puts every recorded renderer back on the layer it had when
		/// recorded; selecting one moves them to their target layers.
		/// </summary>
		void HandleOnCancelPowerUp(AbstractPowerUp powerup)
		{
			RestoreAllOriginalLayers();
		}

		void HandleOnSelectedPowerUp(AbstractPowerUp powerup)
		{
			OverrideAllLayers();
		}

		void HandleOnCharacterLoaded(CharacterBehaviour character)
		{
			SavePairRenderersLayers(character.gameObject);
		}

		void HandleOnLoadedActor(GameObject actor, ActorLoader loader)
		{
			SavePairRenderersLayers(actor);
		}
		#endregion

		#endregion

		#region LAYOUT AWAKE METHODS

		/// <summary>
		/// The foreground camera is published to Match3Manager and the LayoutCamera is initialized
		/// before settings are applied. OnLayoutLoaded is raised last, so listeners see the
		/// finished layout.
		/// </summary>
		public void Initialize()
		{
			transform.SetParent(Singleton<SWGame>.Instance.worldRepresentation);
			transform.localPosition=Vector3.zero;
			layoutCamera = foregroundCamera.GetComponent<LayoutCamera>();
			Singleton<Match3Manager>.Instance.layoutCamera = foregroundCamera;
			if (layoutCamera != null)
			{
				layoutCamera.Initialize(this);
				// Registered only when a LayoutCamera exists, because MoveCameraToNextPosition
				// uses it without a null check.
				AddAfterBoardActions();
			}			

			ApplyCustomLevelSettings();

			Match3Logic.OnStartGame += Match3Logic_OnStartGame;
			
			if (OnLayoutLoaded != null)
				OnLayoutLoaded(foregroundCamera);
		}

		/// <summary>
		/// Registers each assigned camera with the scene's RenderTextureBuilder: background first,
		/// then the other cameras in array order. Null entries in otherCameras are logged and
		/// skipped. A missing builder stops the whole method.
		/// </summary>
		void AddCameras()
		{
			RenderTextureBuilder builder= FindObjectOfType<RenderTextureBuilder>();
			if(builder==null)
			{
				Debug.LogError("NO RENDER TEXTURE BUILDER FOUND");
				return;
			}
			if(backgroundCamera!=null)
				builder.AddCamera(backgroundCamera);
			if (middlegroundCamera != null)
				builder.AddCamera(middlegroundCamera);
			if (foregroundCamera != null)
				builder.AddCamera(foregroundCamera);
			if (firstPlaneCamera != null)
				builder.AddCamera(firstPlaneCamera);
			if (secondPlaneCamera != null)
				builder.AddCamera(secondPlaneCamera);
			for (int i=0;i<otherCameras.Length;i++) 
			{
				if(otherCameras[i]!=null)
					builder.AddCamera(otherCameras[i]);
				else
					Debug.LogError("[BaseLayout] NullCamera");
			}
		}

		private void Match3Logic_OnStartGame(int obj)
		{
		}

		/// <summary>
		/// Runs the puzzle steps in order and waits for each load to finish, so step 0's characters
		/// are placed before step 1's. A step may carry both formats, and both are loaded.
		/// </summary>
		public IEnumerator InstantiateCharacters(Level level)
		{
			for (int i=0;i<level.puzzle.Count;i++)
			{
				if(level.puzzle[i].characters!=null && level.puzzle[i].characters.Count>0)
				{
					yield return StartCoroutine(LoadCharacters(level, i));
				}
				if(level.puzzle[i].charactersTemplate!=null && level.puzzle[i].charactersTemplate.Count>0)
				{
					yield return StartCoroutine(LoadCharactersV2(level, i));
				}
			}
		}

		/// <summary>
		/// Characters marked excluded in the configuration skip bundles and load from Resources by
		/// model name. Otherwise the coroutine polls every 0.1 seconds until the manifest is
		/// downloaded, unless editor simulation is on. The callback is invoked with the instance
		/// once loading finishes.
		/// </summary>
		IEnumerator GetCharacterGameObject(string bundle, string model, Action<GameObject> character)
		{
			GameObject go = null;
			if (!Singleton<DordaTo>.Instance.configuration.assetBundles.IsCharacterExcluded(bundle))
			{
				while (!Singleton<GalsaTec>.Instance.ManifestDownloaded && !GalsaTec.SimulateAssetBundleInEditor)
				{
					yield return new WaitForSeconds(0.1f);
				}

				if(Singleton<BlackBoard>.Instance.isRestart){
					go = Instantiate(Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle, model, null)) as GameObject;
				}
				else{
					yield return Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, model, (GameObject obj) =>
					{
						go = Instantiate(obj) as GameObject;
					});
				}
					
				// Guards against the list not existing yet, since Start creates it and loading may
				// run first.
				if (charactersBundlesLoaded == null) {
					charactersBundlesLoaded = new List<string> ();
				}
				
				if (!charactersBundlesLoaded.Contains (bundle))
					charactersBundlesLoaded.Add (bundle);	

			} else {
				go = Instantiate (Resources.Load (model)) as GameObject;
			}
			if (character != null)
				character.Invoke (go);
		}

		IEnumerator LoadCharacters(Level level, int index)
		{
			string bundle = string.Empty;
			string model = string.Empty;
			for (int j=0;j<level.puzzle[index].characters.Count;j++)
			{
				// "0_None" marks an empty slot and loads nothing. Names are lowercased: a prefab
				// "Guard" gives bundle "characters/guard" and model "guard-character".
				if(level.puzzle[index].characters[j].prefab != "0_None")
				{
					bundle = string.Format("{0}{1}", "characters/", level.puzzle[index].characters[j].prefab.ToLower());
					model = string.Format("{0}{1}", level.puzzle[index].characters[j].prefab.ToLower(), "-character");
					// The callback reads the loop variable j. Waiting on the coroutine inside the
					// loop keeps j unchanged until the callback has run.
					yield return StartCoroutine(GetCharacterGameObject(bundle, model, (GameObject character) =>
					{
						if (character != null)
						{
							character.name = model;
							// The character's position value indexes characterTransforms, so it
							// must lie within that array.
							character.transform.SetParent(characterTransforms[level.puzzle[index].characters[j].position]);
							character.transform.localScale=Vector3.one;
							character.transform.localRotation=Quaternion.identity;
							character.transform.localPosition=Vector3.zero;
							
							AbstractBaseBehaviour[] initComponents = character.GetComponentsInChildren<AbstractBaseBehaviour>();
							foreach (var item in initComponents)
							{
								item.InitComponent(level.puzzle[index].characters[j], index);
							}
							
							// Each character is bound to its own puzzle step's board through
							// multiLevels[index]. OnCharacterLoaded then lets this class, among
							// others, record its renderers.
							character.GetComponent<CharacterBehaviour>().SetBoard(Singleton<Match3Manager>.Instance.logic.multiLevels[index].GetComponent<Board>());
							
							if (OnCharacterLoaded != null)
							{
								OnCharacterLoaded(character.GetComponent<CharacterBehaviour>());
							}
						}
					}));
				}
			}
			yield break;
		}

		IEnumerator LoadCharactersV2(Level level, int index)
		{
			string bundle = string.Empty;
			string model = string.Empty;
			for (int j=0;j<level.puzzle[index].charactersTemplate.Count;j++)
			{
				bundle = string.Format("{0}{1}", "characters/", level.puzzle[index].charactersTemplate[j].name.Split('-')[0].ToLower());
				model = level.puzzle[index].charactersTemplate[j].model;

				// Template characters start from the shared "Character" prefab in Resources. They
				// are named after the template's model and configured by InitComponent.
				Character character = Instantiate(Resources.Load<GameObject>("Character")).GetComponent<Character>();
				character.gameObject.name = model;
				character.transform.SetParent(characterTransforms[level.puzzle[index].charactersTemplate[j].position]);
				character.transform.localScale=Vector3.one;
				character.transform.localRotation=Quaternion.identity;
				character.transform.localPosition=Vector3.zero;
				character.characterName = level.puzzle[index].charactersTemplate[j].name;

				character.InitComponent(level.puzzle[index].charactersTemplate[j]);
			}
			yield break;
		}

		#endregion

		#region LAYOUT UPDATE METHODS

		/// <summary>
		/// Queues MoveCameraToNextPosition for the AfterEndBoard moment. HandleOnCameraEndedMoving
		/// queues it again after every finished camera move.
		/// </summary>
		protected void AddAfterBoardActions()
		{
			Singleton<SWGame>.Instance.Logic.AddActionSpecified(ActionMoments.AfterEndBoard, MoveCameraToNextPosition);
		}

		/// <summary>
		/// Reports the current action index as finished, then advances it, clamped to boardSteps.
		/// With boardSteps 3, the index goes 0, 1, 2, 3 and then stays at 3.
		/// </summary>
		public void CallAfterBoardAction()
		{
			Singleton<SWGame>.Instance.Logic.FinishOneActionAfterEndBoard(currentAfterBoardAction);
			currentAfterBoardAction=Mathf.Clamp(++currentAfterBoardAction,0,boardSteps);
		}

		/// <summary>
		/// Starts the camera move and returns false at once. The end of the move is signalled
		/// separately through LayoutCamera.OnCameraEndedMoving.
		/// </summary>
		protected bool MoveCameraToNextPosition()
		{
			layoutCamera.MoveToNextPosition();
			return false;
		}
		
		public IEnumerator LoadNextCharacters(Level level, Action callback = null)
		{
			yield return StartCoroutine(InstantiateCharacters(level));
		}

		protected void HandleOnCameraEndedMoving()
		{
			CallAfterBoardAction();
			AddAfterBoardActions();
		}

		/// <summary>
		/// Unity draws lower depths first. The order is therefore background at -80, foreground at
		/// -70, middleground at -65, then the two planes over the board at 10 and 11.
		/// </summary>
		void OrderCameras()
		{
			if (firstPlaneCamera)
				firstPlaneCamera.depth = 10;
			if (secondPlaneCamera)
				secondPlaneCamera.depth = 11;
			if (middlegroundCamera)
				middlegroundCamera.depth = -65;
			if (foregroundCamera)
				foregroundCamera.depth = -70;
			if (backgroundCamera)
				backgroundCamera.depth = -80;
		}
		#endregion
	}
}
