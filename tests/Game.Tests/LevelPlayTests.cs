using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Json.Levels;
using ObnoNex.RewardsSystem;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelLoader;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A level played through the program's own code. The game boots as the start does (MainFSM and DordaTo),
    /// the level is chosen on the BlackBoard as the map's level button chooses it, scene 3_Game is loaded, and
    /// the test puts in it only what that scene holds: the game camera, BradeVan, SWGame with the level's flow
    /// and the game UI (Resources Game/UI/GameUI), and Match3Manager with its parts and the SWLevelLoader. The
    /// level comes from Resources Json/Levels and its board from Game/Puzzles/Levels; the player's input goes
    /// in as touches on the screen.
    /// </summary>
    public class LevelPlayTests
    {
        /// <summary>What scene 3_Game holds, and a player's finger on it.</summary>
        internal sealed class Scene
        {
            public Match3Manager Manager;
            public SWGame Game;
            public Camera GameCamera;
            public readonly List<string> Events = new List<string>();
            public readonly List<string> Windows = new List<string>();

            public Match3Logic Logic { get { return Manager.logic; } }
            public BoardData Grid { get { return Manager.boardData; } }
            public LoseMoves Moves { get { return (LoseMoves)Manager.LoseCondition; } }
            public GameUiController UI { get { return Game.UI; } }
            public static DordaTo Dorda { get { return Singleton<DordaTo>.Instance; } }
            public static BlackBoard Board { get { return Singleton<BlackBoard>.Instance; } }

            /// <summary>Boots the game, chooses the level on the BlackBoard and opens scene 3_Game with it.</summary>
            public static Scene Play(string chapter, int levelNumber, BlackBoard.DifficultEnum difficulty = BlackBoard.DifficultEnum.Normal, Action booted = null)
            {
                Boot();
                if (booted != null)
                {
                    booted();
                }
                return Open(chapter, levelNumber, difficulty);
            }

            /// <summary>Chooses the level on the BlackBoard of the game running and opens scene 3_Game with it.</summary>
            public static Scene Open(string chapter, int levelNumber, BlackBoard.DifficultEnum difficulty = BlackBoard.DifficultEnum.Normal)
            {
                Scene scene = new Scene();
                // The levels before it are won, as they are when the map lets the player choose it.
                for (int level = 0; level < levelNumber - 1; level++)
                {
                    Dorda.memoryCard.progression.AddOrUpdateProgression(chapter, "coreMemories", level, 1, 100);
                }

                // As the map's level button chooses a level.
                Board.chapterName = chapter;
                Board.LevelNumber = levelNumber;
                Board.LevelNumberToStart = 0;
                Board.Difficulty = difficulty;
                Board.wasAlreadyCompleted = false;
                Board.isFarthestLevel = levelNumber - 2 == Dorda.memoryCard.progression.FarthestLevelFinished(chapter, "coreMemories");
                Board.Level = LevelDataController.GetCoreMemory(Dorda.gameLevels, chapter, levelNumber - 1);
                SceneManager.LoadScene("3_Game");
                HeadlessHost.Step();

                GameObject cameraGO = new GameObject("GameCamera");
                cameraGO.tag = "MainCamera";
                cameraGO.transform.position = new Vector3(0f, 0f, -10f);
                scene.GameCamera = cameraGO.AddComponent<Camera>();
                scene.GameCamera.orthographic = true;

                GameObject input = new GameObject("BradeVan");
                input.AddComponent<ScreenRaycaster>();
                input.AddComponent<TapRecognizer>();
                input.AddComponent<BradeVan>();

                GameObject game = new GameObject("SWGame");
                game.SetActive(false);
                game.AddComponent<GameFlowLogic>();
                GameObject worldCamera = new GameObject("WorldMiddleGroundCamera");
                worldCamera.transform.SetParent(game.transform, false);
                worldCamera.transform.position = new Vector3(0f, 0f, -10f);
                // The perspective camera, with the point before it that the crystal bombs' magnets fly through.
                GameObject perspectiveCamera = new GameObject("PerspectiveCamera");
                perspectiveCamera.transform.SetParent(game.transform, false);
                perspectiveCamera.transform.position = new Vector3(0f, 0f, -10f);
                new GameObject("MagnetsMiddle").transform.SetParent(perspectiveCamera.transform, false);
                GameObject ui = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/UI/GameUI"));
                ui.transform.SetParent(game.transform, false);
                scene.Game = game.AddComponent<SWGame>();
                scene.Game.worldMiddleGroundCamera = worldCamera.AddComponent<Camera>();
                scene.Game.perspectiveCamera = perspectiveCamera.AddComponent<Camera>();
                scene.Game.ortographicCamera = scene.GameCamera;
                // The camera that renders the board, which the earthquake shakes.
                GameObject boardCamera = new GameObject("RenderBoardCamera");
                boardCamera.AddComponent<CameraShake>().enabled = false;
                scene.Game.renderBoardCamera = boardCamera.AddComponent<Camera>();

                UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/Tutorials/TutorialBoard"));

                GameObject managerGO = new GameObject("Match3Manager");
                managerGO.SetActive(false);
                managerGO.AddComponent<Match3TurnDirector>();
                managerGO.AddComponent<BoardAnimations>();
                managerGO.AddComponent<SWTileSwitchInput>();
                managerGO.AddComponent<MatchesController>();
                managerGO.AddComponent<HintsController>();
                managerGO.AddComponent<BoardShuffleController>();
                managerGO.AddComponent<SWTriggerTilesSpawner>();
                managerGO.AddComponent<ProbabilisticSpawnController>();
                managerGO.AddComponent<Extensions.Match3Engine.Match3Code.Spawn.TileSpawnerController>();
                managerGO.AddComponent<SWScoreSystem>();
                managerGO.AddComponent<ResizeCamera>();
                managerGO.AddComponent<SWLevelLoader>();
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/Effects/TriggersCombined")).transform.SetParent(managerGO.transform, false);
                managerGO.AddComponent<Match3Logic>();
                scene.Manager = managerGO.AddComponent<Match3Manager>();
                scene.Manager.gameCamera = scene.GameCamera;

                scene.Listen();
                game.SetActive(true);
                managerGO.SetActive(true);
                return scene;
            }

            /// <summary>What the start does: MainFSM boots DordaTo until it is ready (static state of a previous run cleared).</summary>
            static void Boot()
            {
                ClearStaticEvents();
                TestHost.Fresh();
                typeof(DordaTo).GetProperty("isReady").GetSetMethod(true).Invoke(null, new object[] { false });
                BlackBoard.isLoadingLevel = false;
                HeadlessHost.OpenScene("1_Main");
                new GameObject("MainFSM").AddComponent<MainFSM>();
                Assert.True(HeadlessHost.RunUntil(() => DordaTo.isReady, 3000), "the game did not boot");
                HeadlessHost.Step(5);
                HeadlessHost.Exceptions.Clear();
                UnityEngine.Random.InitState(11);
            }

            void Listen()
            {
                BoardAnimations.OnUserTilesSwitchReturned += (a, b) => Events.Add("SwitchReturned");
                BoardAnimations.OnUserPerformedNewMove += (a, b) => Events.Add("NewMove");
                BoardShuffleController.OnBoardShuffleRequired += () => Events.Add("ShuffleRequired");
                Match3TurnDirector.OnTileCreated += t => Events.Add("Created " + t.tileType);
                TileSpawnerBehavior.OnSpawnedTile += t => Events.Add("Spawned");
                Match3TurnDirector.OnAnyTileDestroyed += t => Events.Add("Destroyed");
                Match3Logic.OnShowObjectivePanel += () => Events.Add("ShowObjectivePanel");
                Match3Logic.OnWinGame += () => Events.Add("WinGame");
                Match3Logic.OnFreeFall += () => Events.Add("FreeFall");
                Match3Logic.OnFreeFallFinished += () => Events.Add("FreeFallFinished");
                Match3Logic.OnLoseConditionReached += () => Events.Add("LoseConditionReached");
                Match3Logic.OnLoseConditionReachedSolved += () => Events.Add("LoseConditionReachedSolved");
                Match3Logic.OnLoseGame += () => Events.Add("LoseGame");
                WindowManager.Instance.OnWindowShown += w => Windows.Add(w.WindowId.ToString());
            }

            /// <summary>Runs frames until the player may move on a board at rest, no popup over it.</summary>
            public void PlayUntilStable(int maxFrames = 3000)
            {
                bool done = HeadlessHost.RunUntil(() => Logic.CanPlayerMove && Logic.IsBoardStable && !Logic.IsBoardActive() && WindowManager.Instance.CurrentPopup == null
                    && Manager.tileSwitchInput.IsInputEnabled(), maxFrames);
                Assert.Empty(HeadlessHost.Exceptions);
                Assert.True(done, "the board did not come to rest: " + Describe());
            }

            public void RunUntil(Func<bool> condition, string what, int maxFrames = 3000)
            {
                bool done = HeadlessHost.RunUntil(condition, maxFrames);
                Assert.Empty(HeadlessHost.Exceptions);
                Assert.True(done, what + ": " + Describe());
            }

            string Describe()
            {
                WindowManager windows = WindowManager.Instance;
                return "state " + Logic.fsm.GetCurrentState().GetType().Name + ", flow " + Game.Logic.fsm.GetCurrentState().GetType().Name
                    + ", window " + windows.CurrentWindow.WindowId + ", popup " + (windows.CurrentPopup == null ? "none" : windows.CurrentPopup.WindowId.ToString())
                    + ", events " + string.Join(" ", Events.Where(e => e != "Destroyed" && e != "Spawned")) + ", windows " + string.Join(" ", Windows);
            }

            public AbstractTile Tile(int row, int col)
            {
                return Grid[row, col].Tile;
            }

            /// <summary>A finger put on the tile, drawn one tile towards the direction, and lifted.</summary>
            public void Drag(AbstractTile tile, TileMoveDirection direction)
            {
                Vector3 from = GameCamera.WorldToScreenPoint(tile.transform.position);
                Vector3 offset = direction == TileMoveDirection.Right ? Vector3.right : direction == TileMoveDirection.Left ? Vector3.left
                    : direction == TileMoveDirection.Top ? Vector3.up : Vector3.down;
                Vector3 to = GameCamera.WorldToScreenPoint(tile.transform.position + offset);
                Touch(from, TouchPhase.Began);
                Touch(Vector3.Lerp(from, to, 0.3f), TouchPhase.Moved);
                Touch(to, TouchPhase.Moved);
                Touch(to, TouchPhase.Ended);
                Input.SimulateTouches();
                HeadlessHost.Step();
            }

            /// <summary>A finger put on the tile and lifted.</summary>
            public void Tap(AbstractTile tile)
            {
                Vector3 at = GameCamera.WorldToScreenPoint(tile.transform.position);
                Touch(at, TouchPhase.Began);
                Touch(at, TouchPhase.Ended);
                Input.SimulateTouches();
                HeadlessHost.Step();
            }

            static void Touch(Vector3 position, TouchPhase phase)
            {
                Input.SimulateTouches(new Touch { fingerId = 0, position = position, phase = phase });
                HeadlessHost.Step();
            }

            /// <summary>A move the player can see on the board: a tile and where to drag it to make a line.</summary>
            public PossibleMatch FindMove()
            {
                List<PossibleMatch> moves = new List<PossibleMatch>();
                Manager.matchesController.FindPossibleMatches(ref moves, true);
                Assert.NotEmpty(moves);
                return moves[0];
            }

            /// <summary>A move whose tiles are all more than two cells away from the cell.</summary>
            public PossibleMatch FindMoveAwayFrom(BoardCoord cell)
            {
                List<PossibleMatch> moves = new List<PossibleMatch>();
                Manager.matchesController.FindPossibleMatches(ref moves, true);
                Func<AbstractTile, bool> far = t => Math.Abs(t.BoardPiece.BoardPosition.row - cell.row) + Math.Abs(t.BoardPiece.BoardPosition.col - cell.col) > 2;
                PossibleMatch move = moves.FirstOrDefault(m => far(m.toMoveTile) && m.matcheableTiles.All(far));
                Assert.NotNull(move);
                return move;
            }

            /// <summary>Plays the move the board shows first.</summary>
            public void PlayAMove()
            {
                Play(FindMove());
            }

            /// <summary>Plays the move that lines up the most tiles, as a player after score does.</summary>
            public void PlayTheBiggestMove()
            {
                List<PossibleMatch> moves = new List<PossibleMatch>();
                Manager.matchesController.FindPossibleMatches(ref moves, true);
                Play(moves.OrderByDescending(m => m.matcheableTiles.Count).First());
            }

            /// <summary>Plays the move whose line holds the most tiles the player is after.</summary>
            public void PlayTowards(Func<AbstractTile, bool> wanted)
            {
                List<PossibleMatch> moves = new List<PossibleMatch>();
                Manager.matchesController.FindPossibleMatches(ref moves, true);
                Play(moves.OrderByDescending(m => m.matcheableTiles.Count(wanted)).First());
            }

            /// <summary>The move's tile dragged to where it lines up.</summary>
            public void Play(PossibleMatch move)
            {
                Drag(move.toMoveTile, ToDrag(move.directionToMove));
            }

            /// <summary>The player leaves the level from the pause menu (Exit, the question's Yes, the lose popup's Exit, a life
            /// spent): the game goes back to the droid bay with no exception.</summary>
            public void QuitFromThePauseMenu()
            {
                PlayUntilStable();
                UI.transform.Find("Top/Pause").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Click(WindowId.PausePopup, "ExitButton");
                Click(WindowId.QuitLevelPopup, "YesButton");
                Click(WindowId.LosePopup, "Exit");
                RunUntil(() => SceneManager.GetActiveScene().name == "2_DroidBay", "the level was not left");
                HeadlessHost.Step(30);
                Assert.Empty(HeadlessHost.Exceptions);
            }

            public int[,] Colors()
            {
                int[,] colors = new int[Grid.numRows, Grid.numColumns];
                for (int row = 0; row < Grid.numRows; row++)
                    for (int col = 0; col < Grid.numColumns; col++)
                        colors[row, col] = Tile(row, col) == null ? 0 : Tile(row, col).tileColor;
                return colors;
            }
        }

        /// <summary>A tap on the button of that name in the popup shown, once it has come in.</summary>
        internal static void Click(string button)
        {
            HeadlessHost.RunUntil(() => WindowManager.Instance.IsReady && WindowManager.Instance.CurrentPopup != null, 300);
            HeadlessHost.Step(1);
            Transform found = WindowManager.Instance.CurrentPopup.GameObject.GetComponentsInChildren<Transform>().First(t => t.name == button);
            found.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        /// <summary>A tap on the button of that name in that popup, once it has come in.</summary>
        internal static void Click(WindowId popup, string button)
        {
            Assert.True(HeadlessHost.RunUntil(() => WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == popup
                && WindowManager.Instance.IsReady, 600), popup + " did not open");
            Click(button);
        }

        /// <summary>The animator was given the trigger: it is set, or its state has been entered since.</summary>
        internal static bool Played(Animator animator, string state)
        {
            return animator.IsTriggerSet(state) || animator.PlayedStates.Contains("0:" + state);
        }

        static TileMoveDirection ToDrag(DirectionToMoveTile direction)
        {
            return direction == DirectionToMoveTile.Up ? TileMoveDirection.Top
                : direction == DirectionToMoveTile.Down ? TileMoveDirection.Bottom
                : direction == DirectionToMoveTile.Left ? TileMoveDirection.Left : TileMoveDirection.Right;
        }

        /// <summary>The game's events are static: a test starts with none of the last test's listeners.</summary>
        static void ClearStaticEvents()
        {
            foreach (Type type in typeof(Match3Manager).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsLiteral && !field.IsInitOnly)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }

        [Fact]
        public void LoadingALevel_BuildsItsBoardFromTheLevelData_AndShowsItsGoals()
        {
            Scene scene = Scene.Play("Jakku", 4);
            scene.RunUntil(() => scene.Windows.Contains("ObjectivePopup"), "the goals were not shown");

            // The board of Game/Puzzles/Levels/Jakku/Jakku 4, with the move limit and the goal of Json/Levels.
            Assert.Equal(5, scene.Grid.numRows);
            Assert.Equal(10, scene.Moves.RemainingMoves);
            Assert.Equal("10", scene.UI.remainingMoves.text);
            WinCollectTiles goal = Assert.IsType<WinCollectTiles>(Assert.Single(((MultipleWinConditions)scene.Manager.WinConditions).winConditionsList));
            Assert.Equal(3, goal.destroyTiles[0].number);
            // The objective popup over the game window, then the goal's frame in the game UI.
            Assert.Contains("ShowObjectivePanel", scene.Events);
            Assert.Equal(WindowId.GameMain, WindowManager.Instance.CurrentWindow.WindowId);
            Assert.Equal("ObjectivePopup", scene.Windows.First());
            GoalUIItem item = Assert.Single(UnityEngine.Object.FindObjectsOfType<GoalUIItem>());
            Assert.Equal("3", item.countTextMeshPro.text);
            GameObject frame = Assert.Single(scene.UI.goalFrames);
            Assert.Equal("3", frame.GetComponent<GoalFrame>().label.text);
            // The objective popup closes by itself and the player may move.
            scene.PlayUntilStable();
        }

        [Fact]
        public void DragToAMatch_DestroysTheLine_TilesFallAndSpawn_ScoreRises_AndAMoveIsSpent()
        {
            Scene scene = Scene.Play("Jakku", 1);
            scene.PlayUntilStable();
            int moves = scene.Moves.RemainingMoves;
            int score = scene.Manager.scoreSystem.Score;
            PossibleMatch move = scene.FindMove();
            scene.Events.Clear();

            scene.Drag(move.toMoveTile, ToDrag(move.directionToMove));
            scene.PlayUntilStable();

            Assert.Equal("NewMove", scene.Events.First());
            Assert.DoesNotContain("SwitchReturned", scene.Events);
            Assert.True(scene.Events.Count(e => e == "Destroyed") >= 3);
            Assert.True(scene.Events.Count(e => e == "Spawned") >= 3);
            Assert.True(move.matcheableTiles.All(t => t == null));
            Assert.True(scene.Manager.scoreSystem.Score > score);
            Assert.Equal(moves - 1, scene.Moves.RemainingMoves);
            Assert.Equal((moves - 1).ToString(), scene.UI.remainingMoves.text);
            Assert.DoesNotContain(0, scene.Colors().Cast<int>());
        }

        [Fact]
        public void DragWithoutAMatch_SwitchesTheTilesBack_AndSpendsNoMove()
        {
            Scene scene = Scene.Play("Jakku", 1);
            scene.PlayUntilStable();
            List<PossibleMatch> possible = new List<PossibleMatch>();
            scene.Manager.matchesController.FindPossibleMatches(ref possible, true);
            // A tile whose swap to the right makes no line, from either side.
            AbstractTile tile = null, right = null;
            for (int row = 0; row < scene.Grid.numRows && tile == null; row++)
                for (int col = 0; col + 1 < scene.Grid.numColumns && tile == null; col++)
                {
                    AbstractTile a = scene.Tile(row, col), b = scene.Tile(row, col + 1);
                    if (!possible.Any(m => (m.toMoveTile == a && m.directionToMove == DirectionToMoveTile.Right) || (m.toMoveTile == b && m.directionToMove == DirectionToMoveTile.Left)))
                    {
                        tile = a;
                        right = b;
                    }
                }
            Vector3 place = tile.transform.localPosition;
            int moves = scene.Moves.RemainingMoves;
            scene.Events.Clear();

            scene.Drag(tile, TileMoveDirection.Right);
            scene.PlayUntilStable();

            Assert.Contains("SwitchReturned", scene.Events);
            Assert.DoesNotContain("NewMove", scene.Events);
            Assert.DoesNotContain("Destroyed", scene.Events);
            Assert.Same(tile, tile.BoardPiece.Tile);
            Assert.Equal(place, tile.transform.localPosition);
            Assert.Equal(tile.BoardPiece.BoardPosition.col + 1, right.BoardPiece.BoardPosition.col);
            Assert.Equal(moves, scene.Moves.RemainingMoves);
        }

        [Fact]
        public void BoardWithoutAMove_IsShuffled_ThenTheHintShowsAMoveThatPlays()
        {
            Scene scene = Scene.Play("Jakku", 3);
            scene.PlayUntilStable();

            Assert.Contains("ShuffleRequired", scene.Events);
            Assert.True(scene.Manager.matchesController.HasPossibleMatches());
            Assert.False(scene.Logic.matchesFinder.FindMatches(true));
            Assert.Null(scene.Manager.hintsController.CurrentHint);

            HeadlessHost.Advance(scene.Manager.hintsController.timeToShowHint + 0.5f);
            PossibleMatch hint = scene.Manager.hintsController.CurrentHint;
            Assert.NotNull(hint);
            scene.Events.Clear();
            scene.Drag(hint.toMoveTile, ToDrag(hint.directionToMove));
            scene.PlayUntilStable();

            Assert.Contains("NewMove", scene.Events);
            Assert.Null(scene.Manager.hintsController.CurrentHint);
        }
            [Fact]
        public void ReachingTheGoal_WinsTheLevel_TheMovesLeftFallFree_AndTheWinIsSavedWithItsRewardsAndTheLife()
        {
            Scene scene = Scene.Play("Jakku", 4);
            scene.PlayUntilStable();
            int lives = Scene.Dorda.healthController.GetLivesLeft();
            scene.Events.Clear();

            // A red on (3,3) dragged down makes the bottom row Y R R R B: the three reds of the goal.
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.RunUntil(() => scene.Windows.Contains("WinPopup"), "the win popup did not open");

            Assert.Equal(new[] { "NewMove", "WinGame", "FreeFall", "FreeFallFinished" },
                scene.Events.Where(e => e == "NewMove" || e == "WinGame" || e.StartsWith("FreeFall")));
            // The moves left were turned into directional tiles that went off.
            Assert.Contains(scene.Events, e => e == "Created " + (int)SpecialTileType.Horizontal || e == "Created " + (int)SpecialTileType.Vertical);
            Assert.Equal(0, scene.Moves.RemainingMoves);
            Assert.Equal(new[] { "FreeFallPopup", "WinPopup" }, scene.Windows.Where(w => w != "ObjectivePopup"));
            // Stars and score saved, the tier reward in the inbox, the life spent by the first move given back.
            int score = scene.Manager.scoreSystem.Score;
            SaveGame.Slots.LevelSlot saved = Scene.Dorda.memoryCard.progression.GetLevelInfo("Jakku", "coreMemories", 3);
            Assert.Equal(1, saved.stars);
            Assert.Equal(score, saved.score);
            Assert.True(Scene.Board.isWin);
            Reward reward = Assert.Single(Scene.Dorda.memoryCard.inbox.GetRewardsFromLocation(Scene.Dorda.memoryCard.user.GetCurrentMap()));
            Assert.Equal("MemoryDiscs", reward.name);
            Assert.Equal(10, reward.quantity);
            Assert.Equal(lives, Scene.Dorda.healthController.GetLivesLeft());
            Assert.Equal("10", WindowManager.Instance.CurrentPopup.GameObject.transform.Find("Normal/Reward/Count").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void OutOfMoves_OffersMoreMoves_ThenGivingUpLosesTheLevel()
        {
            Scene scene = Scene.Play("Jakku", 5);
            scene.PlayUntilStable();
            int lives = Scene.Dorda.healthController.GetLivesLeft();

            scene.PlayAMove();
            scene.PlayUntilStable();
            scene.PlayAMove();
            scene.RunUntil(() => WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == WindowId.SoftLosePopup, "no more moves were offered");

            Assert.Equal(0, scene.Moves.RemainingMoves);
            Assert.Contains("LoseConditionReached", scene.Events);
            Assert.DoesNotContain("LoseGame", scene.Events);
            Assert.False(scene.Logic.CanPlayerMove);
            // The offer is the store's soft-lose popup with the extra moves for sale; the first move spent a life.
            Assert.Equal("MoreMoves", ((ObnoNex.UI.PopUps.VirtualPurchaseWindowConfigurator)WindowManager.Instance.CurrentPopup.WindowViewConfigurator).CurrentVirtualStoreInfo.virtualPaymentId);
            Assert.Equal(lives - 1, Scene.Dorda.healthController.GetLivesLeft());

            // The player gives up: the lose popup follows, and leaving it loses the level.
            Click("Quit");
            scene.RunUntil(() => WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == WindowId.LosePopup, "the lose popup did not open");
            Click("Exit");
            scene.RunUntil(() => scene.Events.Contains("LoseGame"), "the level was not lost");

            Assert.DoesNotContain("WinGame", scene.Events);
            Assert.DoesNotContain("LoseConditionReachedSolved", scene.Events);
            // Leaving the level goes back to the droid bay, through the loading screen.
            Assert.True(Scene.Board.cameFromGame);
            scene.RunUntil(() => SceneManager.GetActiveScene().name == "2_DroidBay", "the droid bay was not loaded");
        }

        [Fact]
        public void FourInARow_MakesADirectionalTile_ThatClearsItsRowWhenMatched()
        {
            Scene scene = Scene.Play("Jakku", 6);
            scene.PlayUntilStable();
            scene.Events.Clear();

            // (3,3) dragged down makes four reds on the bottom row: a horizontal tile where the red went.
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.PlayUntilStable();

            Assert.Contains("Created " + (int)SpecialTileType.Horizontal, scene.Events);
            DirectionalDestroyTile directional = Assert.IsType<DirectionalDestroyTile>(scene.Tile(4, 3));
            Assert.Equal(Direction.Horizontal, directional.direction);
            Assert.Equal(1, directional.tileColor);
            AbstractTile red = scene.Tile(3, 2);
            AbstractTile[] row = new[] { scene.Tile(4, 0), scene.Tile(4, 1), red, scene.Tile(4, 4) };
            scene.Events.Clear();

            // The red above (4,2) dragged down lines it up with the horizontal tile and the red on its right: the
            // tile goes off and its effect clears the whole row.
            scene.Drag(red, TileMoveDirection.Bottom);
            scene.PlayUntilStable();

            Assert.True(directional == null);
            Assert.True(row.All(tile => tile == null));
            Assert.True(scene.Events.Count(e => e == "Destroyed") >= 5);
            Assert.Equal(8, scene.Moves.RemainingMoves);
        }

        [Fact]
        public void VerticalTile_ClearsItsWholeColumn_NoneOfItsTilesFallsThroughTheSweep()
        {
            Scene scene = Scene.Play("Jakku", 6);
            scene.PlayUntilStable();

            // The red from (3,3) dragged left lines up four reds in column 2: a vertical tile, which falls to (4,2).
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Left);
            scene.PlayUntilStable();
            DirectionalDestroyTile vertical = Assert.IsAssignableFrom<DirectionalDestroyTile>(scene.Tile(4, 2));
            Assert.Equal(Direction.Vertical, vertical.direction);
            AbstractTile[] above = Enumerable.Range(0, 4).Select(row => scene.Tile(row, 2)).ToArray();
            Assert.DoesNotContain(null, above);

            // The red on (3,0) dragged down lines up with the red on (4,1) and the vertical tile: its sweep goes
            // up the column while the tiles above it would fall into the cells it has passed.
            scene.Drag(scene.Tile(3, 0), TileMoveDirection.Bottom);
            scene.PlayUntilStable();

            Assert.True(vertical == null);
            Assert.True(above.All(tile => tile == null));
            Assert.DoesNotContain(0, scene.Colors().Cast<int>());
        }

        [Fact]
        public void PowerUp_PressedThenATileTapped_ClearsTheTilesRow_AndIsSpent()
        {
            Scene scene = Scene.Play("Jakku", 1);
            scene.PlayUntilStable();
            // The first launch's one laser cannon.
            int uses = Scene.Dorda.itemController.GetPowerUpUsesLeft("LaserCanon");
            Assert.Equal(1, uses);
            GameObject button = scene.UI.GetPowerUpGameObject(0);
            Assert.Equal(uses.ToString(), button.transform.Find("Uses").GetComponent<UnityEngine.UI.Text>().text);
            int moves = scene.Moves.RemainingMoves;

            button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // While it waits for its target the board takes no swap.
            Assert.False(scene.Manager.tileSwitchInput.IsInputEnabled());
            AbstractTile[] row = Enumerable.Range(0, scene.Grid.numColumns).Select(col => scene.Tile(3, col)).ToArray();
            scene.Tap(row[2]);
            scene.PlayUntilStable();

            Assert.True(row.All(tile => tile == null));
            Assert.Equal(uses - 1, Scene.Dorda.itemController.GetPowerUpUsesLeft("LaserCanon"));
            // None left: the button offers to buy more.
            Assert.False(button.transform.Find("Uses").gameObject.activeSelf);
            Assert.True(button.transform.Find("Plus").gameObject.activeSelf);
            Assert.True(scene.Manager.tileSwitchInput.IsInputEnabled());
            Assert.Equal(moves, scene.Moves.RemainingMoves);
        }

        [Fact]
        public void BlasterAndBuzzsaw_PressedThenATileTapped_ClearTheTilesColourAndRow_AndAreSpentOneEach()
        {
            Scene scene = Scene.Play("Jakku", 4);
            scene.PlayUntilStable();
            var items = Scene.Dorda.itemController;
            // The first launch's three blasters and two buzzsaws, on the buttons after the laser cannon.
            Assert.Equal(new[] { 3, 2 }, new[] { items.GetPowerUpUsesLeft("Blaster"), items.GetPowerUpUsesLeft("Buzzsaw") });
            GameObject blaster = scene.UI.GetPowerUpGameObject(1), buzzsaw = scene.UI.GetPowerUpGameObject(2);
            Assert.Equal("3", blaster.transform.Find("Uses").GetComponent<UnityEngine.UI.Text>().text);
            int moves = scene.Moves.RemainingMoves;
            List<AbstractTile> blasted = new List<AbstractTile>();
            bool matched = false;
            Match3Logic.OnDestroyMatch += match => matched = true;
            Match3TurnDirector.OnAnyTileDestroyed += tile => { if (!matched) blasted.Add(tile); };

            // The blaster, then the yellow on (2,2): every yellow goes, and only they, before the board refills.
            blaster.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.False(scene.Manager.tileSwitchInput.IsInputEnabled());
            List<AbstractTile> yellows = scene.Grid.GetAllTilesInBoard().Where(t => t.tileColor == 3).ToList();
            scene.Tap(scene.Tile(2, 2));
            scene.PlayUntilStable();

            Assert.Equal(5, yellows.Count);
            Assert.True(yellows.All(tile => tile == null));
            Assert.Equal(yellows.Count, blasted.Count);
            Assert.Equal(new[] { 2, 2 }, new[] { items.GetPowerUpUsesLeft("Blaster"), items.GetPowerUpUsesLeft("Buzzsaw") });
            Assert.Equal("2", blaster.transform.Find("Uses").GetComponent<UnityEngine.UI.Text>().text);

            // The buzzsaw, then a tile of row 1: the saw clears that row, and only it, before the board refills.
            buzzsaw.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            AbstractTile[] row = Enumerable.Range(0, scene.Grid.numColumns).Select(col => scene.Tile(1, col)).ToArray();
            List<AbstractTile> rest = scene.Grid.GetAllTilesInBoard().Except(row).ToList();
            scene.Tap(row[3]);
            scene.RunUntil(() => row.All(tile => tile == null), "the saw did not clear the row");

            Assert.True(rest.All(tile => tile != null));
            scene.PlayUntilStable();
            Assert.Equal(1, items.GetPowerUpUsesLeft("Buzzsaw"));
            Assert.Equal("1", buzzsaw.transform.Find("Uses").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal(moves, scene.Moves.RemainingMoves);
            Assert.True(scene.Manager.tileSwitchInput.IsInputEnabled());

            // The buzzsaw's saw launched on a tile while inactive still runs its course and goes.
            DestroyEffect saw = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/Effects/DirectionalSawDestroy")).GetComponent<DestroyEffect>();
            saw.gameObject.SetActive(false);
            saw.InitAndLaunchEffect(scene.Tile(2, 2), 0f);
            scene.RunUntil(() => saw == null, "the saw launched inactive was not destroyed", 60);
        }

        [Fact]
        public void HitBlocker_GrowsItsLayerBack_AfterTwoMovesWithoutAHit()
        {
            Scene scene = Scene.Play("Jakku", 7);
            scene.PlayUntilStable();
            MetalBlockerTile blocker = Assert.IsType<MetalBlockerTile>(scene.Tile(4, 0));
            Assert.Equal(2, blocker.NumLayers);
            List<BlockerTile> regenerated = new List<BlockerTile>();
            BlockerTile.OnHasBlockerRegenerated += regenerated.Add;

            // Three reds lined up beside it hit it: one layer less.
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            Assert.Equal(1, blocker.NumLayers);

            // A move elsewhere: it is chosen to grow back. Another one: it grows back.
            PossibleMatch move = scene.FindMoveAwayFrom(new BoardCoord(4, 0));
            scene.Drag(move.toMoveTile, ToDrag(move.directionToMove));
            scene.PlayUntilStable();
            Assert.Equal(1, blocker.NumLayers);
            move = scene.FindMoveAwayFrom(new BoardCoord(4, 0));
            scene.Drag(move.toMoveTile, ToDrag(move.directionToMove));
            scene.PlayUntilStable();

            Assert.Equal(2, blocker.NumLayers);
            Assert.Equal(new BlockerTile[] { blocker }, regenerated);
            Assert.Same(blocker, scene.Tile(4, 0));
            Assert.Equal(7, scene.Moves.RemainingMoves);

            // The level again, its regenerator growing back quicksand (type 10) alone (set on the level's prefab as loaded,
            // which the next boot drops): the metal blocker hit stays at one layer.
            scene = Scene.Play("Jakku", 7, booted: () => ((GameObject)Resources.Load("Game/Puzzles/Levels/Jakku/Jakku 7"))
                .GetComponentInChildren<BlockersRegeneratorController>(true).tileTypeToRegen = 10);
            scene.PlayUntilStable();
            blocker = Assert.IsType<MetalBlockerTile>(scene.Tile(4, 0));
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            for (int turn = 0; turn < 2; turn++)
            {
                scene.Play(scene.FindMoveAwayFrom(new BoardCoord(4, 0)));
                scene.PlayUntilStable();
            }
            Assert.Equal(1, blocker.NumLayers);
        }

        [Fact]
        public void BlockerHitToItsLastLayer_Breaks_AndWinsTheLevel()
        {
            Scene scene = Scene.Play("Jakku", 7);
            scene.PlayUntilStable();
            MetalBlockerTile blocker = Assert.IsType<MetalBlockerTile>(scene.Tile(4, 0));
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            Assert.Equal(1, blocker.NumLayers);

            // The laser cannon on the blocker's row takes its last layer: it breaks, and its goal is reached.
            scene.UI.GetPowerUpGameObject(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            scene.Tap(scene.Tile(4, 3));
            scene.RunUntil(() => scene.Windows.Contains("WinPopup"), "the level was not won");

            Assert.True(blocker == null);
            Assert.Equal(1, scene.Events.Count(e => e == "WinGame"));
            Assert.True(Scene.Board.isWin);
        }

        [Fact]
        public void MultiBoardLevel_MovesToItsNextBoard_WhenTheFirstIsCleared()
        {
            Scene scene = Scene.Play("Jakku", 8);
            scene.PlayUntilStable();
            Board first = scene.Manager.ActiveBoard;
            Assert.Equal(0, first.levelPosition);
            Assert.Equal(2, scene.Logic.multiLevels.Count);

            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.PlayUntilStable();

            // The second board, with its goal shown and the level's moves of its own.
            Board second = scene.Manager.ActiveBoard;
            Assert.Equal(1, second.levelPosition);
            Assert.False(first.gameObject.activeSelf);
            Assert.True(second.gameObject.activeSelf);
            Assert.DoesNotContain("WinGame", scene.Events);
            Assert.Equal(2, scene.Windows.Count(w => w == "ObjectivePopup"));
            Assert.Equal("3", Assert.Single(scene.UI.goalFrames).GetComponent<GoalFrame>().label.text);
            Assert.Equal(10, scene.Moves.RemainingMoves);

            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.RunUntil(() => scene.Windows.Contains("WinPopup"), "the level was not won");
            Assert.Equal(1, scene.Events.Count(e => e == "WinGame"));
        }

        [Fact]
        public void EnemyCharacterOfTheLevel_CountsTheMoves_ThenTakesItsTurnAndStealsATile()
        {
            Scene scene = Scene.Play("Jakku", 9);
            scene.PlayUntilStable();
            // The level's character, loaded by the layout from its prefab, with its counter in the game UI.
            CharacterBehaviour teedo = UnityEngine.Object.FindObjectOfType<CharacterBehaviour>();
            Assert.Equal("teedo-character", teedo.name);
            StealerBehaviour stealer = teedo.GetComponentInChildren<StealerBehaviour>();
            Assert.Equal("0/2", stealer.uiCounterPanel.score.text);
            List<string> turns = new List<string>();
            List<AbstractTile> before = null, stolen = null;
            AbstractBaseBehaviour.OnActionStarted += b => { turns.Add("Started"); before = scene.Grid.GetAllTilesInBoard(); };
            AbstractBaseBehaviour.OnActionFinished += b => { turns.Add("Finished"); stolen = before.Where(t => t == null).ToList(); };

            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Empty(turns);
            Assert.Equal("1/2", stealer.uiCounterPanel.score.text);

            scene.PlayAMove();
            scene.RunUntil(() => turns.Contains("Finished"), "the character took no turn");
            scene.PlayUntilStable();

            Assert.Equal(new[] { "Started", "Finished" }, turns);
            Assert.Single(stolen);
            Assert.DoesNotContain(scene.Grid.GetAllPieces(), p => p.Tile == null);
            Assert.Equal("0/2", stealer.uiCounterPanel.score.text);
            Assert.Equal(13, scene.Moves.RemainingMoves);
        }

        [Fact]
        public void EnemyCounterPanel_RunsToTheLevelsEnd_WhenTheMovesRunOut()
        {
            Scene scene = Scene.Play("Jakku", 9);
            scene.PlayUntilStable();
            while (scene.Moves.RemainingMoves > 1)
            {
                scene.PlayAMove();
                scene.PlayUntilStable();
            }
            scene.PlayAMove();
            scene.RunUntil(() => WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == WindowId.SoftLosePopup, "no more moves were offered");

            // Given up: the level is lost and the counter panel finishes with it.
            Click("Quit");
            scene.RunUntil(() => WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == WindowId.LosePopup, "the lose popup did not open");
            Click("Exit");
            scene.RunUntil(() => scene.Events.Contains("LoseGame"), "the level was not lost");
            HeadlessHost.Step(5);
            Assert.Empty(HeadlessHost.Exceptions);
        }

        [Fact]
        public void BattleMode_ThePlayersMatchTakesPieces_ThenTheAIMovesAndTakesItsOwn()
        {
            Scene scene = Scene.Play("Jakku", 10);
            scene.PlayUntilStable();
            BattleController battle = (BattleController)scene.Manager.ActiveBoard.abstractBoardControllers.Single(c => c is BattleController);
            BattleBoardPiece[] pieces = scene.Manager.ActiveBoard.GetComponentsInChildren<BattleBoardPiece>();
            SWBattleModeWinCondition goal = (SWBattleModeWinCondition)((MultipleWinConditions)scene.Manager.WinConditions).winConditionsList.Single();
            Assert.Equal(BattleController.TurnStates.playerTurn, battle.turn);
            Assert.All(pieces, p => Assert.Equal(BattleBoardPiece.PieceOwnedBy.none, p.ownedBy));
            Assert.Equal("30", scene.UI.VersusUIPanel.playerTilesRemainingCount.text);
            List<AbstractTile> enemyMoves = new List<AbstractTile>();
            BattleMatcherController.OnEnemyMoved += enemyMoves.Add;
            int takenByPlayer = -1;
            BattleController.OnTurnChanged += turn =>
            {
                if (turn == BattleController.TurnStates.enemyTurn)
                {
                    takenByPlayer = pieces.Count(p => p.ownedBy == BattleBoardPiece.PieceOwnedBy.player);
                }
            };

            scene.PlayAMove();
            scene.RunUntil(() => enemyMoves.Count == 1 && battle.turn == BattleController.TurnStates.playerTurn && scene.Logic.IsBoardStable
                && scene.Manager.tileSwitchInput.IsInputEnabled(), "the AI did not play its turn");

            // The player's line took its pieces before the turn passed; the AI answered with a move of its own,
            // which took pieces for the enemy.
            Assert.True(takenByPlayer >= 3);
            Assert.True(pieces.Count(p => p.ownedBy == BattleBoardPiece.PieceOwnedBy.enemy) >= 3);
            int player = pieces.Count(p => p.ownedBy == BattleBoardPiece.PieceOwnedBy.player);
            Assert.Equal(30 - player, goal.GetCurrentTilesToReach());
            Assert.Equal((30 - player).ToString(), scene.UI.VersusUIPanel.playerTilesRemainingCount.text);
            // Only the player's move is taken from the moves.
            Assert.Equal(14, scene.Moves.RemainingMoves);
        }

        [Fact]
        public void TutorialOfTheLevel_ScriptsItsMatchOnTheBoard_LocksTheRest_AndEndsWhenThePlayerMakesIt()
        {
            Scene scene = Scene.Play("Jakku", 11);
            TutorialsManager tutorials = Scene.Dorda.tutorialsManager;
            scene.RunUntil(() => tutorials.IsPlayingTutorial() && scene.Manager.hintsController.CurrentHint != null && scene.Manager.tileSwitchInput.IsInputEnabled(),
                "the level's tutorial did not start");
            HeadlessHost.Step(3);

            // Its match is on the board in its colour, and the hint shows it.
            Assert.Equal(new[] { 2, 2, 2 }, new[] { scene.Tile(4, 0).tileColor, scene.Tile(4, 1).tileColor, scene.Tile(3, 2).tileColor });
            Assert.NotEqual(2, scene.Tile(4, 2).tileColor);
            PossibleMatch hint = scene.Manager.hintsController.CurrentHint;
            Assert.Same(scene.Tile(3, 2), hint.toMoveTile);
            Assert.Equal(DirectionToMoveTile.Down, hint.directionToMove);
            scene.Events.Clear();

            // A tile outside the tutorial does not move.
            AbstractTile other = scene.Tile(0, 0);
            scene.Drag(other, TileMoveDirection.Right);
            HeadlessHost.Step(30);
            Assert.DoesNotContain("NewMove", scene.Events);
            Assert.Same(other, scene.Tile(0, 0));

            // The tutorial's move makes the match and ends it: remembered as done, the board free again.
            scene.Drag(scene.Tile(3, 2), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            Assert.Contains("NewMove", scene.Events);
            Assert.False(tutorials.IsPlayingTutorial());
            Assert.True(tutorials.HasBeenExecutedTutorialItem("JakkuTutorialMatch"));
            PossibleMatch move = scene.FindMove();
            scene.Events.Clear();
            scene.Drag(move.toMoveTile, ToDrag(move.directionToMove));
            scene.PlayUntilStable();
            Assert.Contains("NewMove", scene.Events);
        }

        [Fact]
        public void LevelFileInThePersistentFolder_BuildsTheBoardInPlaceOfTheShippedOne()
        {
            // A board of the level editor's format for Jakku 1: five columns, four rows, its top-left cell missing,
            // the top row spawning.
            List<string> cells = new List<string>();
            for (int row = 0; row < 4; row++)
                for (int col = 0; col < 5; col++)
                    if (row + col > 0)
                        cells.Add(string.Format("{{\"Row\": {0}, \"Col\": {1}, \"Id\": \"SWBoardPiece_Normal\", \"Tile\": {{\"Id\": \"SWTile_Random\"}}{2}}}",
                            row, col, row == 0 || (row == 1 && col == 0) ? ", \"Spawner\": {\"FirstTimeSpawnRules\": [], \"TileSpawnRules\": []}" : ""));
            string level = "{\"boards\": [{\"NumRows\": 4, \"NumCols\": 5, \"MaxColors\": 5, \"SpawnableTiles\": [\"SWTile_Normal\", \"SWTile_Horizontal\", \"SWTile_Vertical\"], "
                + "\"Cells\": [" + string.Join(", ", cells) + "], \"Controllers\": []}]}";

            Scene scene = Scene.Play("Jakku", 1, booted: () =>
            {
                System.IO.Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku");
                System.IO.File.WriteAllText(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Jakku/Jakku 1.json", level);
            });
            scene.PlayUntilStable();

            Assert.Equal(4, scene.Grid.numRows);
            Assert.Equal(5, scene.Grid.numColumns);
            Assert.Null(scene.Grid[0, 0]);
            Assert.Equal(19, scene.Grid.GetAllTilesInBoard().Count);
            Assert.Equal("1000", ((SWMultipleWinCondition)scene.Manager.WinConditions).targetScore.ToString());
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Equal(19, scene.Grid.GetAllTilesInBoard().Count);
        }

        [Fact]
        public void PauseButton_StopsThePlay_AndContinueResumesIt()
        {
            Scene scene = Scene.Play("Jakku", 1);
            scene.PlayUntilStable();

            scene.UI.transform.Find("Top/Pause").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            scene.RunUntil(() => WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == WindowId.PausePopup, "the pause popup did not open");
            Assert.Same(scene.Logic.gamePausedMatch3State, scene.Logic.fsm.GetCurrentState());
            Assert.False(scene.Manager.tileSwitchInput.IsInputEnabled());
            Assert.False(BradeVan.Instance.isEnableTouches);

            // The voice button shows the voice's state, as the options window does: on, then off once tapped.
            Transform voice = WindowManager.Instance.CurrentPopup.GameObject.transform.Find("AndroidPanel/VoiceButton");
            Assert.Equal(new[] { true, false }, new[] { voice.Find("VoiceOn").gameObject.activeSelf, voice.Find("VoiceOff").gameObject.activeSelf });
            Click("VoiceButton");
            Assert.True(Scene.Dorda.c3POAudiosManager.IsVOMuted());
            Assert.Equal(new[] { false, true }, new[] { voice.Find("VoiceOn").gameObject.activeSelf, voice.Find("VoiceOff").gameObject.activeSelf });

            Click("ContinueButton");
            scene.PlayUntilStable();
            Assert.True(BradeVan.Instance.isEnableTouches);
            scene.Events.Clear();
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Contains("NewMove", scene.Events);
        }

        [Fact]
        public void LShapedMatch_MakesABomb_ThatClearsItsNeighbourhoodWhenMatched()
        {
            Scene scene = Scene.Play("Jakku", 12);
            scene.PlayUntilStable();
            scene.Events.Clear();

            // The red on (5,2) dragged up makes an L on (4,2): two reds on its left, two above. The bomb comes where it
            // went, in its colour.
            scene.Drag(scene.Tile(5, 2), TileMoveDirection.Top);
            scene.PlayUntilStable();

            Assert.Contains("Created " + (int)SpecialTileType.Bomb, scene.Events);
            BombTile bomb = Assert.IsType<BombTile>(scene.Tile(4, 2));
            Assert.Equal(1, bomb.tileColor);
            AbstractTile red = scene.Tile(3, 1);
            AbstractTile[] around = new[] { scene.Tile(3, 2), scene.Tile(3, 3), scene.Tile(4, 1), scene.Tile(4, 3), scene.Tile(5, 1), scene.Tile(5, 2), scene.Tile(5, 3) };
            AbstractTile[] further = new[] { scene.Tile(2, 2), scene.Tile(3, 0), scene.Tile(4, 4), scene.Tile(6, 2) };
            scene.Events.Clear();

            // The red above (4,1) dragged down lines it up with the red on (4,0) and the bomb: the bomb goes off.
            scene.Drag(red, TileMoveDirection.Bottom);
            scene.PlayUntilStable();

            Assert.True(bomb == null);
            Assert.True(around.All(tile => tile == null));
            Assert.True(further.All(tile => tile != null));
            // It leaves a time bomb of its colour behind.
            TimeBombTile timeBomb = Assert.Single(scene.Grid.GetAllTilesInBoard().OfType<TimeBombTile>());
            Assert.Equal(1, timeBomb.tileColor);
            Assert.Equal(8, scene.Moves.RemainingMoves);
        }

        [Fact]
        public void FiveInARow_MakesAColourBomb_ThatClearsTheColourItIsSwappedWith()
        {
            Scene scene = Scene.Play("Jakku", 13);
            scene.PlayUntilStable();
            scene.Events.Clear();

            // The blue on (3,2) dragged down makes five blues on the bottom row.
            scene.Drag(scene.Tile(3, 2), TileMoveDirection.Bottom);
            scene.PlayUntilStable();

            Assert.Contains("Created " + (int)SpecialTileType.ColorBomb, scene.Events);
            ColorBombTile colorBomb = Assert.IsType<ColorBombTile>(scene.Tile(4, 2));
            List<AbstractTile> tiles = scene.Grid.GetAllTilesInBoard();
            List<AbstractTile> greens = tiles.Where(t => t.tileColor == 2).ToList();
            Assert.Equal(6, greens.Count);
            Assert.Equal(2, scene.Tile(3, 2).tileColor);
            scene.Events.Clear();

            // Swapped with the green above it: every green goes, and only the greens.
            scene.Drag(colorBomb, TileMoveDirection.Top);
            scene.RunUntil(() => colorBomb == null && greens.All(tile => tile == null), "the greens were not cleared");

            Assert.Equal(tiles.Count - greens.Count - 1, tiles.Count(t => t != null));
            // The spawners fill the board again.
            scene.PlayUntilStable();
            Assert.Equal(tiles.Count, scene.Grid.GetAllTilesInBoard().Count);
            Assert.Equal(8, scene.Moves.RemainingMoves);
        }

        [Fact]
        public void TwoBombsSwapped_ExplodeTogether_TwoCellsAround()
        {
            Scene scene = Scene.Play("Jakku", 14);
            scene.PlayUntilStable();
            BombTile left = Assert.IsType<BombTile>(scene.Tile(2, 2));
            Assert.IsType<BombTile>(scene.Tile(2, 3));
            List<AbstractTile> reached = new List<AbstractTile>(), outside = new List<AbstractTile>();
            for (int row = 0; row < 5; row++)
                for (int col = 0; col < 7; col++)
                    (col == 0 || col == 6 ? outside : reached).Add(scene.Tile(row, col));
            scene.Events.Clear();

            // The left bomb dragged onto the right one: the pair's blast, centred where the dragged bomb went,
            // reaches two cells around it, and no further; both bombs go and leave a time bomb each.
            scene.Drag(left, TileMoveDirection.Right);
            scene.RunUntil(() => reached.All(tile => tile == null), "the blast did not reach two cells around");

            Assert.Contains("NewMove", scene.Events);
            Assert.True(outside.All(tile => tile != null));
            Assert.Equal(2, scene.Grid.GetAllTilesInBoard().OfType<TimeBombTile>().Count());
            scene.PlayUntilStable();
            Assert.Equal(9, scene.Moves.RemainingMoves);
        }

        [Fact]
        public void LShapedMatch_OnALevelThatHadNoBombs_MakesABomb_AndItsSpawnersRefillTheBoard()
        {
            Scene scene = Scene.Play("Jakku", 6);
            scene.PlayUntilStable();
            scene.Events.Clear();

            // (3,2) dragged down: the red coming up lines up with two reds on its right and two above.
            scene.Drag(scene.Tile(3, 2), TileMoveDirection.Bottom);
            scene.PlayUntilStable();

            Assert.Contains("Created " + (int)SpecialTileType.Bomb, scene.Events);
            BombTile bomb = Assert.Single(scene.Grid.GetAllTilesInBoard().OfType<BombTile>());
            Assert.Equal(1, bomb.tileColor);
            Assert.Contains("Spawned", scene.Events);
            Assert.DoesNotContain(0, scene.Colors().Cast<int>());
        }
    }
}
