using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Tiles;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The board mechanics, each played in its level through scene 3_Game as LevelPlayTests builds it. Those the
    /// layout editor's controller tokens name come in a level file of the editor's format in the persistent folder
    /// (for Takodana 1); the others in the shipped levels Takodana 2 to 4.
    /// </summary>
    public class BoardMechanicsTests
    {
        readonly ITestOutputHelper output;

        public BoardMechanicsTests(ITestOutputHelper output)
        {
            this.output = output;
        }

        /// <summary>
        /// A level file of the layout editor's format: rows x cols normal pieces (the top row spawning), normal tiles
        /// of random colour unless the cell says otherwise, the controllers given.
        /// </summary>
        static string LevelFile(int rows, int cols, string[] spawnable, string controllers, Func<int, int, string> cell = null)
        {
            List<string> cells = new List<string>();
            for (int row = 0; row < rows; row++)
                for (int col = 0; col < cols; col++)
                {
                    string content = (cell == null ? null : cell(row, col)) ?? "\"Tile\": {\"Id\": \"SWTile_Random\"}";
                    cells.Add(string.Format("{{\"Row\": {0}, \"Col\": {1}, {2}{3}}}", row, col, content.StartsWith("\"Id\"") ? content : "\"Id\": \"SWBoardPiece_Normal\", " + content,
                        row == 0 ? ", \"Spawner\": {\"FirstTimeSpawnRules\": [], \"TileSpawnRules\": []}" : ""));
                }
            return "{\"boards\": [{\"NumRows\": " + rows + ", \"NumCols\": " + cols + ", \"MaxColors\": 5, \"SpawnableTiles\": [\"SWTile_Normal\", \"SWTile_Horizontal\", \"SWTile_Vertical\""
                + string.Concat(spawnable.Select(s => ", \"" + s + "\"")) + "], \"Cells\": [" + string.Join(", ", cells) + "], \"Controllers\": [" + controllers + "]}]}";
        }

        /// <summary>A tile of the level file with its layers (and the group of its replicator).</summary>
        static string Blocker(string id, int layers)
        {
            return "\"Tile\": {\"Id\": \"" + id + "\", \"Properties\": {\"Properties\": [{\"Name\": \"NumLayers\", \"ValueType\": 2, \"RawValue\": " + layers
                + "}, {\"Name\": \"groupIndex\", \"ValueType\": 2, \"RawValue\": 0}]}}";
        }

        static string Cells(params int[] rowCols)
        {
            return "[" + string.Join(", ", Enumerable.Range(0, rowCols.Length / 2).Select(i => "{\"Row\": " + rowCols[2 * i] + ", \"Col\": " + rowCols[2 * i + 1] + "}")) + "]";
        }

        /// <summary>Takodana 1 played with the level file in the persistent folder in place of its board.</summary>
        static Scene PlayLevelFile(string file)
        {
            return Scene.Play("Takodana", 1, booted: () =>
            {
                Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Takodana");
                File.WriteAllText(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Takodana/Takodana 1.json", file);
            });
        }

        /// <summary>The cells a move lines up: its tiles where they stand, the moved one where it goes.</summary>
        static List<BoardCoord> LineCells(PossibleMatch move)
        {
            BoardCoord from = move.toMoveTile.BoardPiece.BoardPosition;
            DirectionToMoveTile d = move.directionToMove;
            List<BoardCoord> cells = new List<BoardCoord> { new BoardCoord(from.row + (d == DirectionToMoveTile.Up ? -1 : d == DirectionToMoveTile.Down ? 1 : 0),
                from.col + (d == DirectionToMoveTile.Left ? -1 : d == DirectionToMoveTile.Right ? 1 : 0)) };
            cells.AddRange(move.matcheableTiles.Where(t => t != move.toMoveTile).Select(t => t.BoardPiece.BoardPosition));
            return cells;
        }

        static int Distance(BoardCoord a, BoardCoord b)
        {
            return Math.Abs(a.row - b.row) + Math.Abs(a.col - b.col);
        }

        /// <summary>The first move of plain tiles whose line passes where the condition says.</summary>
        static PossibleMatch FindMove(Scene scene, Func<PossibleMatch, List<BoardCoord>, bool> line)
        {
            List<PossibleMatch> moves = new List<PossibleMatch>();
            scene.Manager.matchesController.FindPossibleMatches(ref moves, true);
            return moves.FirstOrDefault(m => !m.matcheableTiles.Any(t => t is TriggerTile) && line(m, LineCells(m)));
        }

        /// <summary>A move whose line passes beside the cell, away from the others.</summary>
        static PossibleMatch MoveBeside(Scene scene, BoardCoord cell, params BoardCoord[] away)
        {
            PossibleMatch move = FindMove(scene, (m, line) => line.Any(c => Distance(c, cell) == 1) && line.All(c => away.All(a => Distance(c, a) > 1)));
            Assert.NotNull(move);
            return move;
        }

        static PossibleMatch MoveAway(Scene scene, params BoardCoord[] away)
        {
            PossibleMatch move = FindMove(scene, (m, line) => line.All(c => away.All(a => Distance(c, a) > 1)));
            Assert.NotNull(move);
            return move;
        }

        /// <summary>The player drags the move's tile and the board comes to rest.</summary>
        static void Play(Scene scene, PossibleMatch move)
        {
            DirectionToMoveTile d = move.directionToMove;
            scene.Drag(move.toMoveTile, d == DirectionToMoveTile.Up ? TileMoveDirection.Top : d == DirectionToMoveTile.Down ? TileMoveDirection.Bottom
                : d == DirectionToMoveTile.Left ? TileMoveDirection.Left : TileMoveDirection.Right);
            scene.PlayUntilStable();
        }

        void Dump(Scene scene, string what)
        {
            output.WriteLine(what + ": score " + scene.Manager.scoreSystem.Score + " " + string.Join(" ", scene.Events.Where(e => e.StartsWith("Created") || e == "NewMove")));
            for (int row = 0; row < scene.Grid.numRows; row++)
                output.WriteLine(string.Join(" ", Enumerable.Range(0, scene.Grid.numColumns).Select(col => scene.Grid[row, col] == null ? "--" : scene.Tile(row, col) == null ? ".." : scene.Tile(row, col).tileType + ":" + (scene.Tile(row, col) is BlockerTile ? ((BlockerTile)scene.Tile(row, col)).NumLayers : scene.Tile(row, col).tileColor))));
            scene.Events.Clear();
        }

        [Fact]
        public void SpawnersAndDroppers_GiveTheirTiles_TheDropFallsAndLeavesAtTheBottom_ConnectedCoinsAreCollected()
        {
            // The spawner of the file: red bombs from the spawner on (0,2) alone, never more than two on the board.
            Scene scene = PlayLevelFile(LevelFile(6, 5, new[] { "SWTile_Bomb", "SWTile_TimeBomb" }, "{\"Id\": \"SWSpawnerController\", \"IsInfiniteSpawner\": true, "
                + "\"MaxTilesToSpawnPerTurn\": 1, \"MaxTilesOnBoard\": 2, \"Spawners\": " + Cells(0, 2) + ", \"DeSpawners\": [], \"SpawnRule\": {\"ruleEntries\": [{\"tileToSpawn\": \"SWTile_Bomb;1\"}]}}"));
            List<AbstractTile> spawned = new List<AbstractTile>();
            List<int> columns = new List<int>();
            TileSpawnerBehavior.OnSpawnedTile += t => { if (t.tileType != TileType.Normal) { spawned.Add(t); columns.Add(t.BoardPiece.BoardPosition.col); } };
            scene.PlayUntilStable();
            Assert.Empty(spawned);
            for (int move = 0; move < 4; move++)
            {
                Play(scene, MoveAway(scene));
                Assert.InRange(scene.Grid.GetAllTilesInBoard().Count(t => t is BombTile), 1, 2);
            }
            Assert.True(spawned.Count >= 2);
            Assert.All(spawned, t => Assert.IsType<BombTile>(t));
            Assert.All(spawned, t => Assert.Equal(1, t.tileColor));
            Assert.All(columns, c => Assert.Equal(2, c));

            // Takodana 2's probability spawner: a colour bomb from (0,2) on half of its tries, two at most on the board.
            scene = Scene.Play("Takodana", 2);
            spawned.Clear();
            columns.Clear();
            TileSpawnerBehavior.OnSpawnedTile += t => { if (t.tileType != TileType.Normal) { spawned.Add(t); columns.Add(t.BoardPiece.BoardPosition.col); } };
            scene.PlayUntilStable();
            List<int> given = new List<int>();
            for (int move = 0; move < 10; move++)
            {
                bool room = scene.Grid.GetAllTilesInBoard().Count(t => t is ColorBombTile) < 2;
                int before = spawned.Count;
                Play(scene, MoveAway(scene));
                Assert.InRange(scene.Grid.GetAllTilesInBoard().Count(t => t is ColorBombTile), 0, 2);
                if (room)
                {
                    given.Add(spawned.Count - before);
                }
            }
            output.WriteLine(string.Join(",", given));
            Assert.Contains(0, given);
            Assert.Contains(1, given);
            Assert.All(spawned, t => Assert.IsType<ColorBombTile>(t));
            Assert.All(columns, c => Assert.Equal(2, c));

            // The dropper of the file: a drop from (0,2) falls as the tiles under it go, and leaves on the bottom row.
            int[,] colours = { { 2, 5, 3, 1, 2 }, { 5, 1, 4, 2, 3 }, { 4, 3, 1, 3, 5 }, { 2, 4, 1, 4, 1 }, { 3, 1, 2, 5, 4 } };
            scene = PlayLevelFile(LevelFile(5, 5, new[] { "SWTile_Drop" }, "{\"Id\": \"SWDropperSpawnerController\", \"IsInfiniteSpawner\": true, \"MaxTilesToSpawnPerTurn\": 1, "
                + "\"MaxTilesOnBoard\": 1, \"Spawners\": " + Cells(0, 2) + ", \"DeSpawners\": " + Cells(4, 0, 4, 1, 4, 2, 4, 3, 4, 4) + ", \"SpawnRule\": {\"ruleEntries\": [{\"tileToSpawn\": \"SWTile_Drop;1\"}]}}",
                (row, col) => "\"Tile\": {\"Id\": \"SWTile_Normal\", \"Properties\": {\"Properties\": [{\"Name\": \"tileColor\", \"ValueType\": 2, \"RawValue\": " + colours[row, col] + "}]}}"));
            List<BoardCoord> left = new List<BoardCoord>();
            Match3TurnDirector.OnAnyTileDestroyed += t => { if (t is DropTile) left.Add(t.BoardPiece.BoardPosition); };
            scene.PlayUntilStable();
            // The red on (4,1) lines up three reds in column 2: the drop comes in their place.
            scene.Drag(scene.Tile(4, 1), TileMoveDirection.Right);
            scene.PlayUntilStable();
            DropTile drop = Assert.IsType<DropTile>(scene.Tile(2, 2));
            // Two moves bring it down: the tiles under it go up into lines of three.
            scene.Drag(scene.Tile(3, 2), TileMoveDirection.Top);
            scene.PlayUntilStable();
            Assert.Same(drop, scene.Tile(3, 2));
            scene.Drag(scene.Tile(4, 2), TileMoveDirection.Top);
            scene.PlayUntilStable();
            Assert.True(drop == null, "the drop did not leave");
            Assert.Equal(new BoardCoord(4, 2), Assert.Single(left));

            // The connection spawner of the file: coins from the middle spawners, two a turn; two together stay, three
            // or more connected leave the board together.
            scene = PlayLevelFile(LevelFile(6, 5, new[] { "SWTile_Coin" }, "{\"Id\": \"SWConnectionSpawnerController\", \"minTilesToDestroy\": 3, \"IsInfiniteSpawner\": true, "
                + "\"MaxTilesToSpawnPerTurn\": 2, \"MaxTilesOnBoard\": 4, \"Spawners\": " + Cells(0, 1, 0, 2, 0, 3) + ", \"DeSpawners\": [], \"SpawnRule\": {\"ruleEntries\": [{\"tileToSpawn\": \"SWTile_Coin;1\"}]}}"));
            scene.PlayUntilStable();
            SWConnectionSpawner connection = UnityEngine.Object.FindObjectOfType<SWConnectionSpawner>();
            List<List<SWConnectionTile>> connected = new List<List<SWConnectionTile>>();
            int collected = 0;
            connection.OnTilesConnected += connected.Add;
            connection.OnTilesCollected += () => collected++;
            Play(scene, MoveAway(scene));
            List<CoinTile> pair = scene.Grid.GetAllTilesInBoard().OfType<CoinTile>().ToList();
            Assert.Equal(2, pair.Count);
            Assert.All(connected, group => Assert.Equal(2, group.Count));
            Assert.Equal(0, collected);

            Play(scene, MoveAway(scene));
            Assert.Equal(1, collected);
            List<SWConnectionTile> four = connected.Last(group => group.Count >= 3);
            Assert.Equal(4, four.Count);
            Assert.True(pair.All(coin => four.Any(t => ReferenceEquals(t, coin))));
            Assert.True(four.All(coin => coin == null));
        }
    }
}
