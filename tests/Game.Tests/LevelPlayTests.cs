using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A level played through the program's own code: the test builds only what scene 3_Game holds (the input
    /// hub, the game camera, Match3Manager with its parts and the level loader), the level comes from
    /// src/Resources, and the player's input goes in as touches on the screen.
    /// </summary>
    public class LevelPlayTests
    {
        /// <summary>What scene 3_Game holds, and a player's finger on it.</summary>
        sealed class Scene
        {
            public Match3Manager Manager;
            public Camera GameCamera;
            public readonly List<string> Events = new List<string>();

            public Match3Logic Logic { get { return Manager.logic; } }
            public BoardData Grid { get { return Manager.boardData; } }
            public LoseMoves Moves { get { return (LoseMoves)Manager.LoseCondition; } }

            /// <summary>The scene, with the board layout of the level at levelPath (Resources) put in it.</summary>
            public static Scene Build(string levelPath = null)
            {
                TestHost.Fresh();
                UnityEngine.Random.InitState(11);
                ClearStaticEvents();
                Scene scene = new Scene();

                GameObject cameraGO = new GameObject("GameCamera");
                cameraGO.tag = "MainCamera";
                cameraGO.transform.position = new Vector3(0f, 0f, -10f);
                scene.GameCamera = cameraGO.AddComponent<Camera>();
                scene.GameCamera.orthographic = true;

                GameObject input = new GameObject("BradeVan");
                input.AddComponent<ScreenRaycaster>();
                input.AddComponent<BradeVan>();

                if (levelPath != null)
                {
                    UnityEngine.Object.Instantiate(Resources.Load<GameObject>(levelPath));
                }

                GameObject managerGO = new GameObject("Match3Manager");
                managerGO.SetActive(false);
                managerGO.AddComponent<Match3TurnDirector>();
                managerGO.AddComponent<BoardAnimations>();
                managerGO.AddComponent<SWTileSwitchInput>();
                managerGO.AddComponent<MatchesController>();
                managerGO.AddComponent<HintsController>().timeToShowHint = 3f;
                managerGO.AddComponent<BoardShuffleController>();
                managerGO.AddComponent<TriggerTilesSpawner>();
                managerGO.AddComponent<ScoreSystem>();
                managerGO.AddComponent<ResizeCamera>();
                managerGO.AddComponent<BasicLevelLoader>();
                managerGO.AddComponent<Match3Logic>();
                scene.Manager = managerGO.AddComponent<Match3Manager>();
                scene.Manager.gameCamera = scene.GameCamera;
                managerGO.SetActive(true);

                BoardAnimations.OnUserTilesSwitchReturned += (a, b) => scene.Events.Add("SwitchReturned");
                BoardAnimations.OnUserPerformedNewMove += (a, b) => scene.Events.Add("NewMove");
                BoardShuffleController.OnBoardShuffleRequired += () => scene.Events.Add("ShuffleRequired");
                Match3TurnDirector.OnTileCreated += t => scene.Events.Add("Created " + t.tileType);
                TileSpawnerBehavior.OnSpawnedTile += t => scene.Events.Add("Spawned");
                Match3TurnDirector.OnAnyTileDestroyed += t => scene.Events.Add("Destroyed");
                return scene;
            }

            /// <summary>Runs frames until the player may move on a board at rest.</summary>
            public void PlayUntilStable(int maxFrames = 3000)
            {
                bool done = HeadlessHost.RunUntil(() => Logic.CanPlayerMove && Logic.IsBoardStable && !Logic.IsBoardActive(), maxFrames);
                Assert.True(done, "the board did not come to rest");
                Assert.Empty(HeadlessHost.Exceptions);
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

            public int[,] Colors()
            {
                int[,] colors = new int[Grid.numRows, Grid.numColumns];
                for (int row = 0; row < Grid.numRows; row++)
                    for (int col = 0; col < Grid.numColumns; col++)
                        colors[row, col] = Tile(row, col) == null ? 0 : Tile(row, col).tileColor;
                return colors;
            }
        }

        static TileMoveDirection ToDrag(DirectionToMoveTile direction)
        {
            return direction == DirectionToMoveTile.Up ? TileMoveDirection.Top
                : direction == DirectionToMoveTile.Down ? TileMoveDirection.Bottom
                : direction == DirectionToMoveTile.Left ? TileMoveDirection.Left : TileMoveDirection.Right;
        }

        /// <summary>The engine's events are static: a test starts with none of the last test's listeners.</summary>
        static void ClearStaticEvents()
        {
            foreach (Type type in typeof(Match3Manager).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition)
                {
                    continue;
                }
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsLiteral && !field.IsInitOnly)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }

        [Fact]
        public void DragToAMatch_DestroysTheLine_TilesFallAndSpawn_ScoreRises_AndAMoveIsSpent()
        {
            Scene scene = Scene.Build();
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
            Assert.DoesNotContain(0, scene.Colors().Cast<int>());
        }
    
        [Fact]
        public void DragWithoutAMatch_SwitchesTheTilesBack_AndSpendsNoMove()
        {
            Scene scene = Scene.Build();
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
            Scene scene = Scene.Build("Game/Puzzles/Levels/Jakku/Jakku 3");
            scene.PlayUntilStable();

            Assert.Contains("ShuffleRequired", scene.Events);
            Assert.True(scene.Manager.matchesController.HasPossibleMatches());
            Assert.False(scene.Logic.matchesFinder.FindMatches(true));
            Assert.Null(scene.Manager.hintsController.CurrentHint);

            HeadlessHost.Advance(3.5f);
            PossibleMatch hint = scene.Manager.hintsController.CurrentHint;
            Assert.NotNull(hint);
            scene.Events.Clear();
            scene.Drag(hint.toMoveTile, ToDrag(hint.directionToMove));
            scene.PlayUntilStable();

            Assert.Contains("NewMove", scene.Events);
            Assert.Null(scene.Manager.hintsController.CurrentHint);
        }
    }
}
