/*
 * Loads a match-3 level as a coroutine: it picks the level data, builds the multi-board prefab,
 * sets up each board and then brings in the world layout around it. LoadLevel reads the chapter
 * and level from the blackboard, reuses or fetches the level record, and may switch to a
 * horizontal presentation before calling LoadBoard. LoadBoard builds the boards from a JSON file
 * in persistent storage or from Resources, starts the level music, and fills in each board's
 * background, win conditions and move count. LoadLayout then instantiates the layout from
 * Resources or an asset bundle and loads its characters. OnDestroy unloads that bundle unless the
 * level is restarting.
 */
using ElmeNex.Core.Utils;
using LevelLayoutEditor.Data;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Layout;
using ObnoNex.RewardsSystem;
using ObnoNex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.LevelLoader
{
    using LevelInfo = LevelLayoutEditor.Data.LevelInfo;

    public class SWLevelLoader : AbstractMatch3Loader
    {
        private string chapter;
        private int levelNumber;
        private Core.Json.Levels.Level levelLoaded;
        /// <summary>
        /// Asset bundle name used for the layout, kept so OnDestroy unloads the same bundle.
        /// </summary>
        private string bundle;
        /// <summary>
        /// Set only when the layout came from an asset bundle, and checked before the unload in
        /// OnDestroy.
        /// </summary>
        private bool isAssetBundle = false;
        private int levelNumberToStart;

        public SWLevelLoader() { }

        // Override LoadLevel
        public override IEnumerator LoadLevel()
        {
            // Load Data by user's progress
            chapter = Singleton<BlackBoard>.Instance.chapterName;
            levelNumber = Singleton<BlackBoard>.Instance.LevelNumber;
            levelNumberToStart = Singleton<BlackBoard>.Instance.LevelNumberToStart;

            // Most important call after Level load
            if (Singleton<BlackBoard>.Instance.Level == null || Singleton<BlackBoard>.Instance.Level.index == -1)
            {
                levelLoaded = GetLevel();
                Singleton<BlackBoard>.Instance.Level = levelLoaded;
            } else
            {
                levelLoaded = Singleton<BlackBoard>.Instance.Level;
            }
            // Check if controls should move to horizontal
            if (levelLoaded.isHorizontalInOut)
            {
                ChangeBoardBehaviourToHorizontal();
            }

            bool isDevelop = false;
            // Load Board
            try
            {
                // LoadBoard only returns false, so LoadLayout takes the full-layout path unless a
                // layout already exists in the scene.
                isDevelop = LoadBoard();
            }
            catch (Exception)
            {
                // Highlights possible serialisation mistakes in Json. Specially Boards
                throw new NullReferenceException();
            }

            // Loads the Layout world if needed
            yield return StartCoroutine(LoadLayout(isDevelop));
        }

        private void ChangeBoardBehaviourToHorizontal()
        {
            // Clears the inherited centring flag and sets the game quad material's _Alpha shader
            // property to 1.
            centerToPosition = false;
            Singleton<Game.Match3Engine.GameFlow.SWGame>.Instance.quadRenderer.material.SetFloat("_Alpha", 1.0f);
        }

        /// <summary>
        /// levelNumber is treated as one-based: level 1 reads entry 0 of the chapter in the game
        /// level data.
        /// </summary>
        private Core.Json.Levels.Level GetLevel()
        {
            // Using CoreMemory
            return Core.Json.Levels.LevelDataController.GetCoreMemory(
                Singleton<DordaTo>.Instance.gameLevels,
                chapter,
                levelNumber - 1);
        }

        // Loads Board to Instantiate
        private bool LoadBoard()
        {
            MultiBoardLevel boardPrefab = GameObject.FindObjectOfType<MultiBoardLevel>();

            // Step 2: Check if there's an external Level to load in persistent Path
            string externalPath = string.Format("{0}{1}", DordaTo.LEVELS_PERSISTENT_FULL_PATH, chapter);
            // Looks for the persistent levels path plus the chapter, then a slash and the level
            // description with a .json extension. When this returns null or empty, the prefab from
            // Resources is used instead.
            string levelString = ExternalDataController.LoadDataInPath(externalPath + "/", levelLoaded.description + ".json");

            // Step 2: If File to load from is null, then prepare the Path in Resources
            if (string.IsNullOrEmpty(levelString))
            {
                // Example: chapter Forest with description L01 gives
                // Game/Puzzles/Levels/Forest/L01.
                externalPath = string.Format("Game/Puzzles/Levels/{0}/{1}", chapter, levelLoaded.description);
                boardPrefab = Instantiate(Resources.Load(externalPath) as GameObject).GetComponent<MultiBoardLevel>();
            }
            else
            {
                // Step 2b: Id it's Persistent Path, deserialize the file
                LevelInfo levelInfoLoaded = LevelInfo.CreateLevelFromString(levelString);
                // The JSON lists the prefab names it needs. They are created first so that
                // ToGameObject can build the level hierarchy from them.
                Dictionary<string, GameObject> assetsDictionary = LevelLayoutEditor.Data.Utils.CreatePrefabsFromNames(levelInfoLoaded.GetRequiredPrefabs());
                GameObject levelLoaded = levelInfoLoaded.ToGameObject(this.levelLoaded.description, assetsDictionary);
                boardPrefab = levelLoaded.GetComponent<MultiBoardLevel>();
            }

            // The boards are placed under the board container at its local origin before each
            // board is set up.
            boardPrefab.transform.parent = Singleton<Match3Manager>.Instance.boardVisualContainer;
            boardPrefab.transform.localPosition = Vector3.zero;

            // Set Music
            string musicKeySelected = this.levelLoaded.musicKey.Replace("[X]", UnityEngine.Random.Range(1, this.levelLoaded.musicQuantity + 1).ToString());
            Singleton<Game.Match3Engine.GameFlow.SWGame>.Instance.Logic.MusicKey = musicKeySelected;
            Singleton<Game.Match3Engine.GameFlow.SWGame>.Instance.Logic.ReproduceLevelMusicClip();

            // Step 3: Load Windows Conditions && Lose Conditions
            if (boardPrefab != null)
            {
                Board bPrefab;
                GameObject board;
                int levelIndex = 0;
                // Each child that carries a Board gets the next levelPosition in child order, and
                // only Board children are counted. That index selects the puzzle entry used for
                // the board's background and objectives.
                for (int i = 0; i < boardPrefab.transform.childCount; ++i)
                {
                    board = boardPrefab.transform.GetChild(i).gameObject;
                    if (board != null)
                    {
                        bPrefab = board.GetComponent<Board>();
                        if (bPrefab != null)
                        {
                            bPrefab.levelPosition = levelIndex;

                            // Board Background
                            string pathBoardBackground = "Game/Puzzles/Backgrounds/" + this.levelLoaded.puzzle[bPrefab.levelPosition].boardBackground;
                            GameObject asset = Resources.Load(pathBoardBackground) as GameObject;
                            if (asset != null)
                            {
                                GameObject instance = Instantiate(asset);
                                if (instance != null)
                                {
                                    BoardPieceRenderer boardPieceRenderer = instance.GetComponent<BoardPieceRenderer>();
                                    // The colour comes from the progression configuration, keyed
                                    // by the puzzle's boardColor. After the board takes the
                                    // renderer, the instance is reparented under the fx pool.
                                    Color colorSelected = Singleton<DordaTo>.Instance.configuration.progression.GetColorBackground(this.levelLoaded.puzzle[bPrefab.levelPosition].boardColor);
                                    boardPieceRenderer.SetColor(colorSelected);
                                    bPrefab.OverrideBoardPieceBackgrounds(boardPieceRenderer.gameObject);
                                    boardPieceRenderer.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                                }
                                else
                                {
                                    Debug.LogError(string.Format("Unable to instantiate BoardBackground [{0}]", pathBoardBackground));
                                }
                            }
                            else
                            {
                                Debug.LogError(string.Format("Unable to find BoardBackground resource [{0}]", pathBoardBackground));
                            }

                            ++levelIndex;
                            // Boards are appended to the match logic's multiLevels list in the
                            // same order as their levelPosition values.
                            Singleton<Match3Manager>.Instance.logic.multiLevels.Add(board);
                            MultipleWinConditions multipleWinCondition = bPrefab.transform.GetComponentInChildren<MultipleWinConditions>();
                            LoseMoves loseCondition = bPrefab.transform.GetComponentInChildren<LoseMoves>();
                            // The condition list is cleared and the old condition objects are
                            // destroyed before loading. Unity defers Destroy to the end of the
                            // frame, so the loop can keep iterating the children.
                            multipleWinCondition.winConditionsList.Clear();

                            // We need to remove all the win condition gameObjects and reset the fields before load them
                            foreach (Transform child in multipleWinCondition.transform)
                            {
                                Destroy(child.gameObject);
                            }

                            // Objectives are read with levelPosition, the same index the
                            // backgrounds use.
                            LoadWinConditions(multipleWinCondition, this.levelLoaded.puzzle[bPrefab.levelPosition].objectives);
                            // The move count comes from the whole level record, so every board
                            // gets the same starting moves.
                            LoadLoseConditions(loseCondition, this.levelLoaded);
                        }
                    }
                }
            }

            if (Singleton<Match3Manager>.Instance.logic.multiLevels != null && Singleton<Match3Manager>.Instance.logic.multiLevels.Count > 0)
            {
                 // Only the first board is moved to the container origin. The others keep their
                 // prefab positions.
                 GameObject firstBoard = Singleton<Match3Manager>.Instance.logic.multiLevels[0];
                 firstBoard.transform.localPosition = Vector3.zero;
            }

            // Always Return false
            return false;
        }

        void LoadWinConditions(MultipleWinConditions multipleWinCondition, Dictionary<string, Core.Json.Levels.WinConditionsSerializer.AbstractWinConditionSerializer> winConditions)
        {
            // Each serializer applies its own condition to the board's MultipleWinConditions using
            // the shared game sprites. The dictionary keys are not read.
            foreach (KeyValuePair<string, Core.Json.Levels.WinConditionsSerializer.AbstractWinConditionSerializer> winConditionDictionary in
                 winConditions)
            {
                // When the RenneZoUtils singleton is not valid, its Instance is read and logged
                // before the update.
                if (!Singleton<RenneZoUtils>.IsInstanceValid)
                {
                    Debug.Log(Singleton<RenneZoUtils>.Instance);
                }
                winConditionDictionary.Value.UpdateWinCondition(multipleWinCondition,
                    Singleton<DordaTo>.Instance.atlasLoader.gameSprites);
            }
        }

        /// <summary>
        /// Loads the Lose Moves Condition
        /// </summary>
        /// <param name="loseCondition">LoseMove component</param>
        /// <param name="level">Level loaded</param>
        void LoadLoseConditions(LoseMoves loseCondition, Core.Json.Levels.Level level)
        {
            // Example: movesToComplete 20 with movesOffsetEasy 5 gives 25 on Normal. Expert adds
            // movesOffsetMedium instead, and Min uses 20. Any other difficulty leaves StartMoves
            // at whatever the component already had.
            switch (Singleton<BlackBoard>.Instance.Difficulty)
            {
                case BlackBoard.DifficultEnum.Normal:
                    loseCondition.StartMoves = level.movesToComplete + level.movesOffsetEasy;
                    break;
                case BlackBoard.DifficultEnum.Expert:
                    loseCondition.StartMoves = level.movesToComplete + level.movesOffsetMedium;
                    break;
                case BlackBoard.DifficultEnum.Min:
                    loseCondition.StartMoves = level.movesToComplete;
                    break;
            }
            // Remaining moves start again from the start value, so a reused component begins full.
            loseCondition.RemainingMoves = loseCondition.StartMoves;
        }

        // Loads Layout World
        IEnumerator LoadLayout(bool isDevelop)
        {
            // Step 1: Search LayOut in pre loaded FindObject
            BaseLayout layoutPrefab = GameObject.FindObjectOfType<BaseLayout>();

            // Step 2: If is NOT PreLoaded Layout, and NOT develop mode
            if (layoutPrefab == null && !isDevelop)
            {
                // Step 3: Then load from AssetBundles or Resource Layout
                bundle = string.Format("layouts/{0}", Singleton<BlackBoard>.Instance.chapterName.ToLower());

                // Reached only when no layout is in the scene and isDevelop is false. The
                // EmptyWorld branch below runs when either of those does not hold.
                GameObject loadedInResources = null;
                // If the bundle name is excluded from asset bundles, the layout is loaded from
                // Resources using the level's layoutPrefab path. For example, chapter Forest gives
                // the bundle name layouts/forest.
                if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsLayoutExcluded(bundle))
                {
                    loadedInResources = Resources.Load(levelLoaded.layoutPrefab) as GameObject;
                    if (loadedInResources != null)
                    {
                        layoutPrefab = Instantiate(loadedInResources).GetComponent<BaseLayout>();
                    }
                }
                else
                {
                    // Marks the bundle for unloading in OnDestroy. The loop then polls every 0.1
                    // seconds until the manifest is downloaded, and is skipped when bundles are
                    // simulated in the editor.
                    isAssetBundle = true;
                    while (!Singleton<GalsaTec>.Instance.ManifestDownloaded && !GalsaTec.SimulateAssetBundleInEditor)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    // if we're restarting the level, the scene will be already loaded, so we don't need to wait to load it asynchronously, we do want to use different methods for loading if we're testing the levels or in game
                    if (Singleton<BlackBoard>.Instance.isRestart)
                    {
                        // OnDestroy skips the unload on restart, so the bundle is still loaded and
                        // the asset is read synchronously here.
                        loadedInResources = Singleton<GalsaTec>.Instance.LoadAsset<GameObject>(bundle, levelLoaded.layoutPrefab);

                        if (loadedInResources != null)
                        {
                            layoutPrefab = Instantiate(loadedInResources, transform.position, transform.rotation).GetComponent<BaseLayout>();
                        }
                    } else {
                        // Otherwise the asset is fetched asynchronously, and the callback
                        // instantiates it at this loader's position and rotation. layoutPrefab
                        // stays null if nothing came back.
                        yield return Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, levelLoaded.layoutPrefab, (obj) =>
                        {
                            if (obj != null)
                            {
                                layoutPrefab = Instantiate(obj as GameObject, transform.position, transform.rotation).GetComponent<BaseLayout>();
                            }
                        });
                    }
                }

                // Step 4: Load Current Characters
                yield return StartCoroutine(LoadCharacters(layoutPrefab));
                // Characters are loaded before Initialize runs on the layout.
                layoutPrefab.Initialize();
            } else
            {
                // Step 5: In develop mode, you never load Layout or Characters. Instantiate just the Empty World.
                string emptyLevel = "EmptyWorld";
                // EmptyWorld comes from Resources and is initialised without loading characters.
                GameObject goEmptyLayout = Resources.Load(emptyLevel) as GameObject;
                if (goEmptyLayout != null)
                {
                    layoutPrefab = Instantiate(goEmptyLayout).GetComponent<BaseLayout>();
                    layoutPrefab.Initialize();
                }
            }
        }

        // Load Characters
        IEnumerator LoadCharacters(BaseLayout baseLayout)
        {
            // Passes the loaded level record to the layout, which loads the characters from it.
            yield return StartCoroutine(baseLayout.LoadNextCharacters(this.levelLoaded));
        }

        void OnDestroy()
        {
            // Unload Layout from AssetBundle
            if (Singleton<BlackBoard>.IsInstanceValid && !Singleton<BlackBoard>.Instance.isRestart)
            {
                if (isAssetBundle)
                {
                    AssetBundles.AssetBundleDownloadManager.UnloadAssetBundle(bundle);
                }
            }
        }
    }
}
