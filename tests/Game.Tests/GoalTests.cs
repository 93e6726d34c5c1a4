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
    /// The goals and the score, played as scene 3_Game holds the objects: a Match3Manager with its parts, a level whose
    /// board carries its goals under a MultipleWinConditions and its LoseMoves. The board has no spawners, so what is
    /// destroyed is known: a line is made by giving three tiles in a row a colour no other tile has (6, 7, 8), and the
    /// board's rules destroy it on the next frame.
    /// </summary>
    public class GoalTests
    {
        const int R = 1, G = 2, B = 3, Y = 4, P = 5;
        const int Six = 6, Seven = 7, Eight = 8;

        static readonly int[,] Quiet =
        {
            { R, G, B, Y, P },
            { G, B, Y, P, R },
            { R, G, B, Y, P },
            { G, B, Y, P, R },
            { Y, R, R, G, B },
        };

        sealed class Level
        {
            public Match3Manager Manager;
            public Match3BoardPiece[,] Pieces;
            public readonly List<string> Events = new List<string>();

            public Match3Logic Logic { get { return Manager.logic; } }
            public AbstractTile Tile(int row, int col) { return Pieces[row, col].Tile; }

            /// <summary>The level with the goals addGoals puts under the board's MultipleWinConditions.</summary>
            public static Level Build(Action<MultipleWinConditions> addGoals, int moves = 3, bool scoreBar = false)
            {
                TestHost.Fresh();
                UnityEngine.Random.InitState(7);
                foreach (Type type in new[] { typeof(Match3Logic), typeof(Match3TurnDirector), typeof(ScoreSystem), typeof(AbstractWinCondition), typeof(SequenceWinCondition), typeof(DestroyEffect) })
                    foreach (var field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                        if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                            field.SetValue(null, null);

                Level level = new Level();
                GameObject prefabs = new GameObject("Prefabs");
                prefabs.SetActive(false);
                GameObject normal = new GameObject("SWTile_Normal");
                normal.transform.SetParent(prefabs.transform);
                normal.AddComponent<SWNormalTile>().tileType = TileType.Normal;

                GameObject levelGO = new GameObject("Level_goals");
                levelGO.AddComponent<MultiBoardLevel>();
                GameObject boardGO = new GameObject("Board");
                boardGO.transform.SetParent(levelGO.transform);
                GameObject rendererGO = new GameObject("BoardRenderer");
                rendererGO.transform.SetParent(boardGO.transform);
                Match3BoardRenderer boardRenderer = rendererGO.AddComponent<Match3BoardRenderer>();
                boardRenderer.tilesPrefabs = new[] { normal };
                boardRenderer.maximumNumBoardColors = 5;

                GameObject goals = new GameObject("WinConditions");
                goals.transform.SetParent(boardGO.transform);
                MultipleWinConditions multiple = scoreBar ? goals.AddComponent<SWMultipleWinCondition>() : goals.AddComponent<MultipleWinConditions>();
                addGoals(multiple);
                GameObject lose = new GameObject("LoseMoves");
                lose.transform.SetParent(boardGO.transform);
                LoseMoves loseMoves = lose.AddComponent<LoseMoves>();
                loseMoves.StartMoves = moves;
                loseMoves.RemainingMoves = moves;

                level.Pieces = new Match3BoardPiece[5, 5];
                for (int row = 0; row < 5; row++)
                {
                    for (int col = 0; col < 5; col++)
                    {
                        GameObject pieceGO = new GameObject(string.Format("[{0},{1}] Piece", row, col));
                        pieceGO.transform.SetParent(rendererGO.transform);
                        pieceGO.transform.localPosition = new Vector3(col, -row, 0);
                        level.Pieces[row, col] = pieceGO.AddComponent<NormalBoardPiece>();
                        GameObject tileGO = (GameObject)UnityEngine.Object.Instantiate(normal);
                        tileGO.GetComponent<AbstractTile>().tileColor = Quiet[row, col];
                        tileGO.transform.SetParent(pieceGO.transform);
                        tileGO.transform.localPosition = Vector3.zero;
                    }
                }
                boardGO.AddComponent<Board>();

                GameObject managerGO = new GameObject("Match3Manager");
                managerGO.SetActive(false);
                managerGO.AddComponent<Match3TurnDirector>();
                managerGO.AddComponent<BoardAnimations>();
                managerGO.AddComponent<SWTileSwitchInput>();
                managerGO.AddComponent<MatchesController>();
                managerGO.AddComponent<HintsController>();
                managerGO.AddComponent<BoardShuffleController>();
                managerGO.AddComponent<TriggerTilesSpawner>();
                managerGO.AddComponent<ScoreSystem>();
                managerGO.AddComponent<BasicLevelLoader>();
                managerGO.AddComponent<Match3Logic>();
                level.Manager = managerGO.AddComponent<Match3Manager>();
                managerGO.SetActive(true);

                Match3Logic.OnWinGame += () => level.Events.Add("WinGame");
                AbstractWinCondition.OnNewStarReached += stars => level.Events.Add("Stars " + stars);
                AbstractWinCondition.OnUpdateGoalInfo += (goal, left, change, tile) => level.Events.Add(goal.GetType().Name + " left " + left);
                level.PlayUntilStable();
                return level;
            }

            public void PlayUntilStable()
            {
                bool done = HeadlessHost.RunUntil(() => Logic.CanPlayerMove && Logic.IsBoardStable && !Logic.IsBoardActive(), 3000);
                Assert.True(done, "the board did not become stable");
                Assert.Empty(HeadlessHost.Exceptions);
            }

            /// <summary>Gives three tiles of a row the colour, then plays until the board is stable again.</summary>
            public void MakeLine(int row, int color)
            {
                for (int col = 0; col < 3; col++)
                    Tile(row, col).tileColor = color;
                Events.Add("line " + color);
                HeadlessHost.RunUntil(() => Logic.IsBoardActive(), 10);
                HeadlessHost.RunUntil(() => Events.Contains("WinGame") || (Logic.IsBoardStable && !Logic.IsBoardActive()), 3000);
                Assert.Empty(HeadlessHost.Exceptions);
            }
        }

        static T AddGoal<T>(MultipleWinConditions multiple) where T : AbstractWinCondition
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.transform.SetParent(multiple.transform);
            T goal = go.AddComponent<T>();
            multiple.winConditionsList.Add(goal);
            return goal;
        }

        static DestroyTilesPair ByColor(int color, int number)
        {
            return new DestroyTilesPair(TileType.Normal, true, color, number, 0, null);
        }

        [Fact]
        public void CollectGoals_CountOnlyTheirTiles_AndTheBoardIsWonWhenAllAreReached()
        {
            WinCollectTiles six = null, seven = null;
            Level level = Level.Build(multiple =>
            {
                six = AddGoal<WinCollectTiles>(multiple);
                six.destroyTiles = new[] { ByColor(Six, 3) };
                seven = AddGoal<WinCollectTiles>(multiple);
                seven.destroyTiles = new[] { ByColor(Seven, 3) };
            });

            // A line of another colour counts for neither goal.
            level.MakeLine(4, Eight);
            Assert.Equal(0, six.destroyTiles[0].current);
            Assert.Equal(0, seven.destroyTiles[0].current);

            level.MakeLine(1, Six);
            Assert.Equal(3, six.destroyTiles[0].current);
            Assert.True(six.Check());
            Assert.Equal(0, seven.destroyTiles[0].current);
            Assert.False(seven.Check());
            Assert.Equal(3, seven.GetObjectivesLeft());
            Assert.Contains("WinCollectTiles left 0", level.Events);
            Assert.DoesNotContain("WinGame", level.Events);

            level.MakeLine(2, Seven);
            Assert.Equal(3, seven.destroyTiles[0].current);
            Assert.Contains("WinGame", level.Events);
            Assert.Equal(1f, level.Manager.WinConditions.CalculateObjectiveProgress());
        }

        [Fact]
        public void CollectGoal_ByTileType_IgnoresTheColour()
        {
            WinCollectTiles normals = null;
            Level level = Level.Build(multiple =>
            {
                normals = AddGoal<WinCollectTiles>(multiple);
                normals.destroyTiles = new[] { new DestroyTilesPair(TileType.Normal, false, 0, 5, 0, null) };
            });

            level.MakeLine(4, Six);
            Assert.Equal(3, normals.destroyTiles[0].current);
            Assert.Equal(2, normals.GetObjectivesLeft());
            Assert.Equal(0.6f, normals.CalculateObjectiveProgress(), 3);

            level.MakeLine(2, Seven);
            Assert.Contains("WinGame", level.Events);
        }

        [Fact]
        public void ScoreGoal_IsReachedAtItsScore_AndTheTiersGiveTheStars()
        {
            SWWinScore score = null;
            Level level = Level.Build(multiple =>
            {
                multiple.tier1 = 100;
                multiple.tier2 = 120;
                multiple.tier3 = 500;
                score = AddGoal<SWWinScore>(multiple);
                score.targetScore1Stars = 100;
            }, moves: 1, scoreBar: true);
            Assert.Equal(500, ((SWMultipleWinCondition)level.Manager.WinConditions).targetScore);

            // Three tiles of 20 points.
            level.MakeLine(4, Six);
            Assert.Equal(60, level.Manager.scoreSystem.Score);
            Assert.Equal(60, score.bestScore);
            Assert.False(score.Check());
            Assert.Equal(40, score.GetObjectivesLeft());
            Assert.DoesNotContain(level.Events, e => e.StartsWith("Stars"));
            Assert.DoesNotContain("WinGame", level.Events);

            // 120 points reach the goal and the first two tiers, one tile after the other.
            level.MakeLine(2, Seven);
            Assert.Equal(120, score.bestScore);
            Assert.True(score.Check());
            Assert.Contains("SWWinScore left 0", level.Events);
            Assert.Equal(new[] { "Stars 1", "Stars 2" }, level.Events.Where(e => e.StartsWith("Stars")));
            Assert.Contains("WinGame", level.Events);
        }

        [Fact]
        public void SequenceGoal_TakesItsMatchesInOrder()
        {
            SequenceWinCondition sequence = null;
            Level level = Level.Build(multiple =>
            {
                sequence = AddGoal<SequenceWinCondition>(multiple);
                sequence.targetMatches = new List<TargetMatch> { new TargetMatch(3, Seven), new TargetMatch(3, Six) };
            });
            List<string> steps = new List<string>();
            SequenceWinCondition.OnTargetMatchFinished += target => steps.Add("finished " + target.color);
            SequenceWinCondition.OnNewTargetMatch += target => steps.Add("new " + target.color);
            SequenceWinCondition.OnAllTargetsFinished += () => steps.Add("all");

            // The second match of the sequence made first does not count.
            level.MakeLine(4, Six);
            Assert.Empty(steps);
            Assert.Equal(Seven, sequence.GetCurrentTargetMatch().color);

            level.MakeLine(1, Seven);
            Assert.Equal(new[] { "finished 7", "new 6" }, steps);
            Assert.Equal(Six, sequence.GetCurrentTargetMatch().color);
            Assert.DoesNotContain("WinGame", level.Events);

            level.MakeLine(2, Six);
            Assert.Equal(new[] { "finished 7", "new 6", "finished 6", "all" }, steps);
            Assert.Contains("WinGame", level.Events);
        }
    }
}
