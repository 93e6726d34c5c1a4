/*
 * Builds match-3 levels in code and plays them frame by frame through HeadlessHost, checking
 * matching, swaps, falls, spawning, special tiles, shuffles, hints, turn order, and winning or
 * losing. Level.Build creates the prefabs, board hierarchy, pieces and tiles, adds Board only
 * after its children exist, and then activates the manager once all of its components have been
 * added. The test constructor clears the static events of four engine classes so that handlers
 * from earlier tests do not pile up. Listen then records event names into Level.Events, and the
 * tests assert on those names. PlayUntilStable is the wait used between one action and the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObnoNex.Game.Match3Engine.BoardPieces;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The board's rules, played the way scene 3_Game holds the objects: a Match3Manager with its parts and the
    /// BasicLevelLoader, a MultiBoardLevel whose Board carries a Match3BoardRenderer over NormalBoardPieces (the top
    /// row spawns), SWNormalTiles of chosen colours on the pieces, and the tile prefabs under an inactive object.
    /// </summary>
    public class Match3RulesTests
    {
        /// <summary>
        /// Tile colour codes used in the grids; a cell of 0 places no tile on that piece.
        /// </summary>
        const int R = 1, G = 2, B = 3, Y = 4, P = 5;

        /// <summary>The objects of one level: built, then played frame by frame.</summary>
        sealed class Level
        {
            public Match3Manager Manager;
            public Board Board;
            public Match3BoardPiece[,] Pieces;
            public GameObject NormalPrefab;
            /// <summary>
            /// Names added by the static handlers in Listen, in the order they fire; tests clear
            /// the list just before the action they check.
            /// </summary>
            public readonly List<string> Events = new List<string>();

            public Match3Logic Logic { get { return Manager.logic; } }
            /// <summary>
            /// Reads the tile the piece holds now, so after falls it gives whichever tile landed
            /// there, or null if the piece is empty.
            /// </summary>
            public AbstractTile Tile(int row, int col) { return Pieces[row, col].Tile; }

            /// <summary>
            /// colors[row, col]: the colour of the tile placed on the piece (0 leaves it to the board). Pieces of the
            /// top row spawn when spawners is set.
            /// </summary>
            public static Level Build(int[,] colors, bool spawners = true, int moves = 20, int boardColors = 5, DestroyTilesPair goal = null)
            {
                TestHost.Fresh();
                // The fixed seed makes the colours the board picks, and its shuffles, the same on
                // every run.
                UnityEngine.Random.InitState(7);
                Level level = new Level();

                GameObject prefabs = new GameObject("Prefabs");
                // The prefab parent is inactive so the template tiles never run as live tiles;
                // Instantiate keeps the template's own active flag, so clones made at the root are
                // active.
                prefabs.SetActive(false);
                level.NormalPrefab = Prefab<SWNormalTile>(prefabs, "SWTile_Normal", TileType.Normal);
                GameObject horizontal = Prefab<NormalTile>(prefabs, "SWTile_Horizontal", (int)SpecialTileType.Horizontal);
                GameObject vertical = Prefab<NormalTile>(prefabs, "SWTile_Vertical", (int)SpecialTileType.Vertical);
                GameObject bomb = Prefab<NormalTile>(prefabs, "SWTile_Bomb", TileType.TILE_BOMB);

                GameObject levelGO = new GameObject("Level_test");
                levelGO.AddComponent<MultiBoardLevel>();
                GameObject boardGO = new GameObject("Board");
                boardGO.transform.SetParent(levelGO.transform);

                GameObject rendererGO = new GameObject("BoardRenderer");
                rendererGO.transform.SetParent(boardGO.transform);
                Match3BoardRenderer boardRenderer = rendererGO.AddComponent<Match3BoardRenderer>();
                boardRenderer.tilesPrefabs = new[] { level.NormalPrefab, horizontal, vertical, bomb };
                boardRenderer.maximumNumBoardColors = boardColors;

                GameObject goals = new GameObject("WinConditions");
                goals.transform.SetParent(boardGO.transform);
                MultipleWinConditions multipleWinConditions = goals.AddComponent<MultipleWinConditions>();
                // With no goal, MultipleWinConditions keeps an empty list.
                if (goal != null)
                {
                    GameObject goalGO = new GameObject("WinCollectTilesSequential");
                    goalGO.transform.SetParent(goals.transform);
                    WinCollectTilesSequential collect = goalGO.AddComponent<WinCollectTilesSequential>();
                    collect.destroyTiles = new[] { goal };
                    multipleWinConditions.winConditionsList.Add(collect);
                }
                GameObject lose = new GameObject("LoseMoves");
                lose.transform.SetParent(boardGO.transform);
                LoseMoves loseMoves = lose.AddComponent<LoseMoves>();
                // Both counters are set so the level starts with all moves unspent; the tests read
                // RemainingMoves dropping from this value.
                loseMoves.StartMoves = moves;
                loseMoves.RemainingMoves = moves;

                int rows = colors.GetLength(0), cols = colors.GetLength(1);
                level.Pieces = new Match3BoardPiece[rows, cols];
                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < cols; col++)
                    {
                        GameObject pieceGO = new GameObject(string.Format("[{0},{1}] Piece", row, col));
                        pieceGO.transform.SetParent(rendererGO.transform);
                        // Row 0 is at the top and rows go down in y, so piece [2,3] sits at
                        // (3,-2); tests compare tile positions against these piece positions.
                        pieceGO.transform.localPosition = new Vector3(col, -row, 0);
                        level.Pieces[row, col] = pieceGO.AddComponent<NormalBoardPiece>();
                        // Only pieces of the top row get a spawner, so refills enter at row 0.
                        if (spawners && row == 0)
                        {
                            pieceGO.AddComponent<TileSpawnerBehavior>();
                        }
                        if (colors[row, col] > 0)
                        {
                            GameObject tileGO = (GameObject)UnityEngine.Object.Instantiate(level.NormalPrefab);
                            // The colour goes onto the clone before it is parented under its
                            // piece, so the piece starts out holding a tile of the chosen colour.
                            tileGO.GetComponent<AbstractTile>().tileColor = colors[row, col];
                            tileGO.transform.SetParent(pieceGO.transform);
                            tileGO.transform.localPosition = Vector3.zero;
                        }
                    }
                }

                // As in a prefab, the board's objects are all there when the Board wakes.
                level.Board = boardGO.AddComponent<Board>();

                GameObject managerGO = new GameObject("Match3Manager");
                // While the object is inactive, components added to it do not wake;
                // SetActive(true) then wakes them together, when every sibling already exists.
                managerGO.SetActive(false);
                managerGO.AddComponent<Match3TurnDirector>();
                managerGO.AddComponent<BoardAnimations>();
                managerGO.AddComponent<SWTileSwitchInput>();
                managerGO.AddComponent<MatchesController>();
                managerGO.AddComponent<HintsController>().timeToShowHint = 2f;
                managerGO.AddComponent<BoardShuffleController>();
                managerGO.AddComponent<TriggerTilesSpawner>();
                managerGO.AddComponent<ScoreSystem>();
                managerGO.AddComponent<BasicLevelLoader>();
                managerGO.AddComponent<Match3Logic>();
                level.Manager = managerGO.AddComponent<Match3Manager>();
                managerGO.SetActive(true);

                // Subscribes after ClearStaticEvents has run in the test constructor, so only this
                // level's handlers record events.
                level.Listen();
                return level;
            }

            static GameObject Prefab<T>(GameObject parent, string name, int tileType) where T : AbstractTile
            {
                GameObject go = new GameObject(name);
                go.transform.SetParent(parent.transform);
                go.AddComponent<T>().tileType = tileType;
                return go;
            }

            void Listen()
            {
                Action stable = () => Events.Add("StableBoard");
                Action start = () => Events.Add("StartGame");
                Match3Logic.OnStableBoard += stable;
                BoardAnimations.OnUserTilesSwitchReturned += (a, b) => Events.Add("SwitchReturned");
                BoardAnimations.OnUserPerformedNewMove += (a, b) => Events.Add("NewMove");
                BoardShuffleController.OnBoardShuffleRequired += () => Events.Add("ShuffleRequired");
                // The tile type is appended as a number, so tests look for "Created " followed by
                // the special type cast to int.
                Match3TurnDirector.OnTileCreated += t => Events.Add("Created " + t.tileType);
                Match3Logic.OnWinGame += () => Events.Add("WinGame");
                Match3Logic.OnFreeFallFinished += () => Events.Add("FreeFallFinished");
                Match3Logic.OnLoseConditionReached += () => Events.Add("LoseConditionReached");
                Match3Logic.OnLoseGame += () => Events.Add("LoseGame");
            }

            /// <summary>Runs frames until the game has started and the board is stable.</summary>
            public void PlayUntilStable(int maxFrames = 3000)
            {
                // Waits for all three conditions to hold together: the player may move, the board
                // is stable, and nothing is active. If the frame limit is reached, the Describe
                // dump goes into the failure message, and exceptions caught during the frames also
                // fail the test.
                bool done = HeadlessHost.RunUntil(() => Logic.CanPlayerMove && Logic.IsBoardStable && !Logic.IsBoardActive(), maxFrames);
                Assert.True(done, "the board did not become stable: " + Describe());
                Assert.Empty(HeadlessHost.Exceptions);
            }

            /// <summary>
            /// Dumps the state machine's state, the flags, the caught exceptions, and the grid. A
            /// cell shows " ." when empty, or the colour followed by m, d and x for moving,
            /// destroying and matched, so " 3mx" is a tile of colour 3 that is moving and matched.
            /// </summary>
            public string Describe()
            {
                var sb = new System.Text.StringBuilder();
                sb.Append("state=" + (Logic.fsm.GetCurrentState() == null ? "null" : Logic.fsm.GetCurrentState().GetType().Name));
                sb.Append(" stable=" + Logic.IsBoardStable + " active=" + (Manager.boardData != null && Logic.IsBoardActive()) + " exc=" + string.Join(" | ", HeadlessHost.Exceptions.Select(e => e.GetType().Name + ":" + e.Message + e.StackTrace)));
                sb.Append(" board=" + (Manager.boardData == null ? "null" : Manager.boardData.numRows + "x" + Manager.boardData.numColumns));
                if (Manager.boardData != null)
                {
                    for (int r = 0; r < Manager.boardData.numRows; r++)
                    {
                        sb.Append("\n");
                        for (int c = 0; c < Manager.boardData.numColumns; c++)
                        {
                            var p = Manager.boardData[r, c];
                            var t = p == null ? null : p.Tile;
                            sb.Append(t == null ? " ." : " " + t.tileColor + (t.IsMoving ? "m" : "") + (t.isDestroying ? "d" : "") + (t.IsMatched ? "x" : ""));
                        }
                    }
                }
                return sb.ToString();
            }

            /// <summary>
            /// Snapshots the colours held by the test's own Pieces array, with 0 for each empty
            /// piece.
            /// </summary>
            public int[,] Colors()
            {
                int rows = Pieces.GetLength(0), cols = Pieces.GetLength(1);
                int[,] colors = new int[rows, cols];
                for (int row = 0; row < rows; row++)
                    for (int col = 0; col < cols; col++)
                        colors[row, col] = Tile(row, col) == null ? 0 : Tile(row, col).tileColor;
                return colors;
            }
        }

        /// <summary>
        /// Sets every static delegate field of these four classes to null, public or not, which
        /// takes in the fields behind their static events. TileSpawnerBehavior is not in the list,
        /// so a test that subscribes to it has to unsubscribe itself.
        /// </summary>
        static void ClearStaticEvents()
        {
            foreach (Type type in new[] { typeof(Match3Logic), typeof(BoardAnimations), typeof(BoardShuffleController), typeof(Match3TurnDirector) })
            {
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                {
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so this runs before every test.
        /// </summary>
        public Match3RulesTests()
        {
            ClearStaticEvents();
        }

        // A board with no line of three and several moves.
        static readonly int[,] Quiet =
        {
            { R, G, B, Y, P },
            { G, B, Y, P, R },
            { R, G, B, Y, P },
            { G, B, Y, P, R },
            { Y, R, R, G, B },
        };

        [Fact]
        public void MatchesFinder_FindsLinesOfThreeInRowsAndColumns_AndMissesShorterOnes()
        {
            Level level = Level.Build(new int[,]
            {
                { R, G, B, Y, P },
                { G, B, Y, P, R },
                { R, G, B, Y, P },
                { G, B, Y, P, R },
                { Y, R, R, G, B },
            });
            level.PlayUntilStable();
            MatchesFinder finder = level.Logic.matchesFinder;
            // The quiet board must report no match before any colour is changed.
            Assert.False(finder.FindMatches(true));

            // A row of three red and, crossing it, a column of three red make one match of five.
            level.Tile(4, 3).tileColor = R;
            level.Tile(3, 2).tileColor = R;
            level.Tile(2, 2).tileColor = R;
            Assert.True(finder.FindMatches(true));
            // Row 4 now reads Y R R R B and column 2 reads R R R from row 2 to row 4; sharing
            // (4,2), they merge into one collection of five.
            Assert.Single(finder.lastFoundAllMatchesCollection);
            List<AbstractTile> match = finder.lastFoundAllMatchesCollection[0];
            Assert.Equal(5, match.Count);
            Assert.Contains(level.Tile(4, 1), match);
            Assert.Contains(level.Tile(2, 2), match);

            // Two of a colour side by side are no match.
            level.Tile(4, 3).tileColor = G;
            level.Tile(2, 2).tileColor = B;
            Assert.False(finder.FindMatches(true));
        }

        [Fact]
        public void SwapThatMatches_DestroysTheLine_TilesFall_SpawnersRefill_AndOneMoveIsSpent()
        {
            Level level = Level.Build(Quiet);
            level.PlayUntilStable();
            // The cast holds because Build always adds LoseMoves as the lose condition.
            LoseMoves moves = (LoseMoves)level.Manager.LoseCondition;
            // Column 2 holds a Y at (3,2), right above the middle of the line the swap will make.
            AbstractTile above = level.Tile(3, 2);
            level.Events.Clear();

            // A red on (3,3) swapped down makes row 4 read Y R R R B.
            level.Tile(3, 3).tileColor = R;
            // Taken after the setup so that the score check covers only this move.
            int score = level.Manager.scoreSystem.Score;
            // Returns true when the swap is accepted and started; whether it matches is settled by
            // the frames that follow.
            Assert.True(level.Manager.boardAnimations.TryToMoveTile(level.Tile(3, 3), TileMoveDirection.Bottom));
            level.PlayUntilStable();

            Assert.Contains("NewMove", level.Events);
            Assert.DoesNotContain("SwitchReturned", level.Events);
            Assert.Contains("StableBoard", level.Events);
            Assert.Equal(19, moves.RemainingMoves);
            // Three tiles of 20 points, the first match of the move counting once.
            Assert.Equal(score + 3 * 20, level.Manager.scoreSystem.Score);
            // The tile that stood above the middle of the line fell one row, onto row 4.
            Assert.Same(above, level.Tile(4, 2));
            // The board is full again and without lines.
            foreach (AbstractTile tile in level.Manager.boardData.GetAllTilesInBoard())
                Assert.False(tile.IsMoving);
            // A 5 by 5 board, so 25 tiles means every piece is filled again.
            Assert.Equal(25, level.Manager.boardData.GetAllTilesInBoard().Count);
            Assert.False(level.Logic.matchesFinder.FindMatches(true));
        }

        [Fact]
        public void SwapWithoutMatch_SwitchesBack_AndSpendsNoMove()
        {
            Level level = Level.Build(Quiet);
            level.PlayUntilStable();
            // Swapping these two gives row 0 as G R B Y P and column 0 as G G R G Y, which makes
            // no line of three.
            AbstractTile red = level.Tile(0, 0);
            AbstractTile green = level.Tile(0, 1);
            level.Events.Clear();

            Assert.True(level.Manager.boardAnimations.TryToMoveTile(red, TileMoveDirection.Right));
            level.PlayUntilStable();

            Assert.Contains("SwitchReturned", level.Events);
            Assert.DoesNotContain("NewMove", level.Events);
            Assert.Same(red, level.Tile(0, 0));
            Assert.Same(green, level.Tile(0, 1));
            // Piece [0,0] sits at the renderer's origin, so a tile that came back rests at zero.
            Assert.Equal(new Vector3(0, 0, 0), red.transform.localPosition);
            Assert.Equal(20, ((LoseMoves)level.Manager.LoseCondition).RemainingMoves);
            // Tiles that are not side by side are not swapped at all.
            Assert.False(level.Manager.boardAnimations.TryToMoveTile(red, level.Tile(1, 1)));
        }

        [Fact]
        public void TilesFallAlongTheGravityOfTheirPieces()
        {
            Level level = Level.Build(new int[,]
            {
                { R, G, B, Y },
                { Y, B, G, G },
                { G, R, Y, B },
            }, spawners: false);
            foreach (Match3BoardPiece piece in level.Pieces)
            {
                // Gravity is set before the first stable wait, so the level starts with every
                // piece pulling left.
                piece.gravityDirection = Match3BoardPiece.TileGravityDirection.Left;
            }
            level.PlayUntilStable();
            AbstractTile blue = level.Tile(1, 1);
            AbstractTile last = level.Tile(1, 3);

            // Row 1 is Y B G G; after the Y goes, it becomes B G G with an empty end, and two
            // greens are no match.
            level.Tile(1, 0).Destroy(true, true, true, true);
            level.PlayUntilStable();

            // The row slides to the left; its right end is left empty, nothing coming from there.
            Assert.Same(blue, level.Tile(1, 0));
            Assert.Same(last, level.Tile(1, 2));
            Assert.Null(level.Tile(1, 3));
            Assert.Equal(level.Pieces[1, 0].LocalPosition, blue.transform.localPosition);
            // The other rows did not move.
            Assert.Equal(R, level.Tile(0, 0).tileColor);
            Assert.Equal(G, level.Tile(2, 0).tileColor);
        }

        [Fact]
        public void SpawnersFillByTheirRules_ThenWithBoardColours()
        {
            Level level = Level.Build(new int[,]
            {
                { G, G, Y, P },
                { R, R, P, Y },
                { G, G, P, P },
            });
            // The spawner on [0,0] gets a rule for one normal tile by colour, allowed to run once.
            TileSpawnerBehavior spawner = level.Pieces[0, 0].GetComponent<TileSpawnerBehavior>();
            TileSpawnRule rule = new TileSpawnRule();
            rule.ruleEntries.Add(new RuleEntry(TileType.Normal, ColorSelectionMethod.ColorBased, GenericColorType.GenericColor3));
            rule.numberOfExecutions = 1;
            spawner.tileSpawnRules.Add(rule);
            level.PlayUntilStable();
            List<AbstractTile> spawned = new List<AbstractTile>();
            // Subscribed only after the board settles, so only the refill after the destroy below
            // is counted; the handler is removed at the end because ClearStaticEvents does not
            // reset this class.
            TileSpawnerBehavior.OnSpawnedTile += spawned.Add;

            level.Tile(0, 0).Destroy(true, true, true, true);
            level.PlayUntilStable();

            // One spawn, from the rule, with colour B, and the rule's run count falls from 1 to 0.
            Assert.Single(spawned);
            Assert.Same(spawned[0], level.Tile(0, 0));
            Assert.Equal(B, level.Tile(0, 0).tileColor);
            Assert.Equal(0, rule.numberOfExecutions);
            Assert.Equal(level.Pieces[0, 0].LocalPosition, spawned[0].transform.localPosition);
            TileSpawnerBehavior.OnSpawnedTile -= spawned.Add;
        }

        [Fact]
        public void FourInARow_CreatesADirectionalTileWhereThePlayerMovedTheTile()
        {
            // Cloned because Quiet is a static array shared by every test.
            int[,] colors = (int[,])Quiet.Clone();
            colors[4, 4] = R;
            // Row 4 becomes Y R R G R and (3,3) is red, so swapping (3,3) down makes Y R R R R,
            // four in a row from column 1.
            colors[3, 3] = R;
            Level level = Level.Build(colors);
            level.PlayUntilStable();
            AbstractTile moved = level.Tile(3, 3);
            level.Events.Clear();

            Assert.True(level.Manager.boardAnimations.TryToMoveTile(moved, TileMoveDirection.Bottom));
            level.PlayUntilStable();

            // Four in a row gives a Horizontal tile at (4,3), where the player's tile landed; it
            // keeps the red colour and is marked as created by the player.
            Assert.Contains("Created " + (int)SpecialTileType.Horizontal, level.Events);
            AbstractTile trigger = level.Tile(4, 3);
            Assert.Equal((int)SpecialTileType.Horizontal, trigger.tileType);
            Assert.Equal(R, trigger.tileColor);
            Assert.True(trigger.isCreatedByPlayer);
        }

        [Fact]
        public void BoardWithoutMoves_IsShuffledIntoOneWithAMoveAndNoLine()
        {
            // Each cell is (row + col) % 5 + 1, so row 0 is 1 2 3 4 5 and row 1 is 2 3 4 5 1; the
            // checks below expect a shuffle for this board.
            int[,] colors = new int[5, 5];
            for (int row = 0; row < 5; row++)
                for (int col = 0; col < 5; col++)
                    colors[row, col] = (row + col) % 5 + 1;
            Level level = Level.Build(colors, spawners: false);
            HashSet<AbstractTile> before = null;
            // Waits only until the board data is loaded, so the tiles are captured before any
            // shuffle.
            HeadlessHost.RunUntil(() => level.Manager.boardData != null && level.Manager.boardData.numRows > 0, 100);
            before = new HashSet<AbstractTile>(level.Manager.boardData.GetAllTilesInBoard());

            level.PlayUntilStable();

            Assert.Contains("ShuffleRequired", level.Events);
            Assert.True(level.Manager.matchesController.HasPossibleMatches());
            Assert.False(level.Logic.matchesFinder.FindMatches(true));
            // The shuffle keeps the same tile objects and only rearranges them, so the colour grid
            // changes.
            Assert.True(before.SetEquals(level.Manager.boardData.GetAllTilesInBoard()));
            Assert.NotEqual(colors, level.Colors());
        }

        [Fact]
        public void HintShowsAPossibleMatchAfterTheWait()
        {
            Level level = Level.Build(Quiet);
            level.PlayUntilStable();
            Assert.Null(level.Manager.hintsController.CurrentHint);

            // Build sets the hint wait to 2 s, so 2.5 s is past it.
            HeadlessHost.Advance(2.5f);

            PossibleMatch hint = level.Manager.hintsController.CurrentHint;
            Assert.NotNull(hint);
            Assert.Contains(hint.toMoveTile, hint.matcheableTiles);
            Assert.True(hint.matcheableTiles.Count >= 3);
            level.Events.Clear();
            // Maps the hint's direction to a swap direction: Up to Top, Down to Bottom, Left to
            // Left, and anything else to Right.
            TileMoveDirection direction = hint.directionToMove == DirectionToMoveTile.Up ? TileMoveDirection.Top
                : hint.directionToMove == DirectionToMoveTile.Down ? TileMoveDirection.Bottom
                : hint.directionToMove == DirectionToMoveTile.Left ? TileMoveDirection.Left : TileMoveDirection.Right;
            Assert.True(level.Manager.boardAnimations.TryToMoveTile(hint.toMoveTile, direction));
            level.PlayUntilStable();
            Assert.Contains("NewMove", level.Events);
            // A move that is made clears the hint.
            Assert.Null(level.Manager.hintsController.CurrentHint);
        }

        [Fact]
        public void MoveTurnsRunOneAtATime_InTheirOrder_AndHoldTheBoard()
        {
            Level level = Level.Build(Quiet);
            level.PlayUntilStable();
            Match3TurnDirector director = level.Manager.match3TurnDirector;
            LoseMoves moves = (LoseMoves)level.Manager.LoseCondition;
            List<string> turns = new List<string>();
            // Two key objects, one for each turn lock.
            object slow = new object(), fast = new object();
            // Both handlers lock a turn with their own key on each new move. The slow turn never
            // unlocks itself, while the fast turn unlocks in its own callback.
            Match3TurnDirector.OnNewMove += (a, b) => director.LockMoveTurn(slow, Match3TurnDirector.TurnStates.Basic, 0, () => turns.Add("slow"));
            Match3TurnDirector.OnNewMove += (a, b) => director.LockMoveTurn(fast, Match3TurnDirector.TurnStates.PreBasic, 0, () =>
            {
                turns.Add("fast");
                director.UnlockMoveTurn(fast, Match3TurnDirector.TurnStates.PreBasic);
            });

            level.Tile(3, 3).tileColor = R;
            Assert.True(level.Manager.boardAnimations.TryToMoveTile(level.Tile(3, 3), TileMoveDirection.Bottom));
            HeadlessHost.Advance(3f);

            // PreBasic ran before Basic; the move limit (PosBasic) waits for the slow turn, and so does the board.
            Assert.Equal(new[] { "fast", "slow" }, turns);
            Assert.Equal(20, moves.RemainingMoves);
            Assert.False(level.Logic.IsBoardStable);

            // Releasing the slow turn lets the rest of the move run, and the move counter drops
            // from 20 to 19.
            director.UnlockMoveTurn(slow, Match3TurnDirector.TurnStates.Basic);
            level.PlayUntilStable();
            Assert.Equal(19, moves.RemainingMoves);
        }

        [Fact]
        public void ReachingTheGoal_WinsTheBoard_AndTheMovesLeftPlayOutInTheFreeFall()
        {
            // Five moves, and a goal on red normal tiles that the single three-red swap below is
            // expected to reach.
            Level level = Level.Build(Quiet, moves: 5, goal: new DestroyTilesPair(TileType.Normal, true, R, 3, 0, null));
            level.PlayUntilStable();
            level.Events.Clear();

            level.Tile(3, 3).tileColor = R;
            Assert.True(level.Manager.boardAnimations.TryToMoveTile(level.Tile(3, 3), TileMoveDirection.Bottom));
            Assert.True(HeadlessHost.RunUntil(() => level.Events.Contains("FreeFallFinished"), 3000));

            // Only one player move happens before the win.
            Assert.Equal(new[] { "NewMove", "WinGame" }, level.Events.Where(e => e == "NewMove" || e == "WinGame"));
            // All moves are used up, with the four left after the swap played out in the free
            // fall.
            Assert.Equal(0, ((LoseMoves)level.Manager.LoseCondition).RemainingMoves);
            Assert.False(level.Logic.CanPlayerMove);
            Assert.DoesNotContain("LoseGame", level.Events);
        }

        [Fact]
        public void SpendingTheLastMoveWithoutTheGoal_LosesTheBoard()
        {
            // One move, and a goal on yellow tiles that one three-red swap cannot reach.
            Level level = Level.Build(Quiet, moves: 1, goal: new DestroyTilesPair(TileType.Normal, true, Y, 30, 0, null));
            level.PlayUntilStable();
            level.Events.Clear();

            level.Tile(3, 3).tileColor = R;
            Assert.True(level.Manager.boardAnimations.TryToMoveTile(level.Tile(3, 3), TileMoveDirection.Bottom));
            Assert.True(HeadlessHost.RunUntil(() => level.Events.Contains("LoseGame"), 3000));

            // The last move comes first, then the lose condition is reached, and only then is the
            // game lost.
            Assert.Equal(new[] { "NewMove", "LoseConditionReached", "LoseGame" }, level.Events.Where(e => e == "NewMove" || e.StartsWith("Lose")));
            Assert.DoesNotContain("WinGame", level.Events);
            Assert.False(level.Logic.CanPlayerMove);
        }
    }
}
