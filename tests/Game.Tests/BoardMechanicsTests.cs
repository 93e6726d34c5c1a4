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
        /// <summary>
        /// A level file of the layout editor's format: rows x cols normal pieces (the top row spawning), normal tiles
        /// of random colour unless the cell says otherwise ("" for no piece), the controllers given.
        /// </summary>
        static string LevelFile(int rows, int cols, string[] spawnable, string controllers, Func<int, int, string> cell = null)
        {
            List<string> cells = new List<string>();
            for (int row = 0; row < rows; row++)
                for (int col = 0; col < cols; col++)
                {
                    string content = (cell == null ? null : cell(row, col)) ?? "\"Tile\": {\"Id\": \"SWTile_Random\"}";
                    if (content.Length == 0)
                    {
                        continue;
                    }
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

        /// <summary>A normal tile of the level file in its colour.</summary>
        static string Normal(int colour)
        {
            return "\"Tile\": {\"Id\": \"SWTile_Normal\", \"Properties\": {\"Properties\": [{\"Name\": \"tileColor\", \"ValueType\": 2, \"RawValue\": " + colour + "}]}}";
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

        /// <summary>A move whose line passes more than a cell away from those given.</summary>
        static PossibleMatch MoveAway(Scene scene, params BoardCoord[] away)
        {
            PossibleMatch move = FindMove(scene, (m, line) => line.All(c => away.All(a => Distance(c, a) > 1)));
            Assert.NotNull(move);
            return move;
        }

        /// <summary>The player drags the move's tile and the board comes to rest.</summary>
        static void Play(Scene scene, PossibleMatch move)
        {
            scene.Play(move);
            scene.PlayUntilStable();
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
            for (int move = 0; move < 3; move++)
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
            // The player swaps each colour bomb away (it clears the colour it meets) until a try has given none, then plays on,
            // through the spawner's column where there is a move (what a try gives comes in at once).
            List<int> given = new List<int>();
            for (int move = 0; move < 15; move++)
            {
                ColorBombTile[] bombs = scene.Grid.GetAllTilesInBoard().OfType<ColorBombTile>().ToArray();
                bool room = bombs.Length < 2;
                int before = spawned.Count;
                if (bombs.Length > 0 && !given.Contains(0))
                {
                    scene.Drag(bombs[0], bombs[0].BoardPiece.BoardPosition.col > 0 ? TileMoveDirection.Left : TileMoveDirection.Right);
                    scene.PlayUntilStable();
                }
                else
                {
                    Play(scene, FindMove(scene, (m, line) => line.Any(c => c.col == 2)) ?? scene.FindMove());
                }
                Assert.InRange(scene.Grid.GetAllTilesInBoard().Count(t => t is ColorBombTile), 0, 2);
                if (room)
                {
                    given.Add(spawned.Count - before);
                }
            }
            Assert.Contains(0, given);
            Assert.Contains(1, given);
            Assert.All(spawned, t => Assert.IsType<ColorBombTile>(t));
            Assert.All(columns, c => Assert.Equal(2, c));

            // The dropper of the file: a drop from (0,2) falls as the tiles under it go, and leaves on the bottom row.
            int[,] colours = { { 2, 5, 3, 1, 2 }, { 5, 1, 4, 2, 3 }, { 4, 3, 1, 3, 5 }, { 2, 4, 1, 4, 1 }, { 3, 1, 2, 5, 4 } };
            scene = PlayLevelFile(LevelFile(5, 5, new[] { "SWTile_Drop" }, "{\"Id\": \"SWDropperSpawnerController\", \"IsInfiniteSpawner\": true, \"MaxTilesToSpawnPerTurn\": 1, "
                + "\"MaxTilesOnBoard\": 1, \"Spawners\": " + Cells(0, 2) + ", \"DeSpawners\": " + Cells(4, 0, 4, 1, 4, 2, 4, 3, 4, 4) + ", \"SpawnRule\": {\"ruleEntries\": [{\"tileToSpawn\": \"SWTile_Drop;1\"}]}}",
                (row, col) => Normal(colours[row, col])));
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

        [Fact]
        public void ReplicatorsAndRegenerators_SpreadWhenNotHit_GrowLayers_AndBringTheBlockerBack()
        {
            // The replicator of the file: the blocker grower on (5,0), with no piece on its right, spreads a one-layer copy
            // above it after a move elsewhere.
            int[,] colours = { { 1, 2, 3, 4, 5 }, { 3, 4, 1, 2, 5 }, { 2, 1, 4, 5, 3 }, { 4, 1, 2, 3, 4 }, { 5, 3, 1, 4, 2 }, { 0, 0, 5, 1, 3 } };
            Scene scene = PlayLevelFile(LevelFile(6, 5, new string[0], "{\"Id\": \"SWReplicatorController\", \"ReplicationGroups\": [{\"TypeToReplicate\": 16, \"LayersToReplicateWith\": 1, \"TurnsBeforeReplicating\": 1}]}",
                (row, col) => row == 5 && col == 0 ? Blocker("SWTile_BlockerGrower", 2) : row == 5 && col == 1 ? "" : Normal(colours[row, col])));
            scene.PlayUntilStable();
            Func<List<BlockerTile>> group = () => scene.Grid.GetAllTilesInBoard().OfType<BlockerTile>().ToList();
            BlockerTile grower = Assert.Single(group());
            // Three purples lined up in the last column.
            scene.Drag(scene.Tile(2, 3), TileMoveDirection.Right);
            scene.PlayUntilStable();
            BlockerTile copy = Assert.IsType<BlockerTile>(scene.Tile(4, 0));
            Assert.Equal(1, copy.NumLayers);
            // The copy is the group's last, which its next spread grows from.
            Assert.Same(copy, Assert.Single(UnityEngine.Object.FindObjectOfType<ReplicatorController>().replicationGroups).GetLastReplicatedTile());
            Assert.Equal(2, grower.NumLayers);
            Assert.Equal(2, group().Count);
            // Three reds lined up in column 1 beside the copy break it: the group was hit and does not spread.
            scene.Drag(scene.Tile(4, 2), TileMoveDirection.Left);
            scene.PlayUntilStable();
            Assert.True(copy == null);
            Assert.Same(grower, Assert.Single(group()));
            // A move away from it: it spreads again.
            Play(scene, MoveAway(scene, new BoardCoord(5, 0), new BoardCoord(4, 0)));
            Assert.Equal(2, group().Count);
            Assert.IsType<BlockerTile>(scene.Tile(4, 0));

            // The layered replicator of the file: a row of one-layer growers with no free cell beside them; each move one
            // of them grows a layer, up to the group's two.
            scene = PlayLevelFile(LevelFile(6, 5, new string[0], "{\"Id\": \"SWReplicatorLayeredController\", \"ReplicationLayeredGroups\": [{\"TypeToReplicate\": 16, \"LayersToReplicateWith\": 2, \"TurnsBeforeReplicating\": 1}]}",
                (row, col) => row == 4 ? "" : row == 5 ? Blocker("SWTile_BlockerGrower", 1) : null));
            scene.PlayUntilStable();
            Assert.Equal(5, group().Sum(b => b.NumLayers));
            for (int move = 1; move <= 2; move++)
            {
                Play(scene, MoveAway(scene));
                Assert.Equal(5, group().Count);
                Assert.Equal(5 + move, group().Sum(b => b.NumLayers));
                Assert.All(group(), b => Assert.InRange(b.NumLayers, 1, 2));
            }

            // The regenerator of the file: the grower broken on (4,0) comes back with two layers two moves later.
            scene = PlayLevelFile(LevelFile(6, 5, new string[0], "{\"Id\": \"SWRegeneratorController\", \"RegenerationGroups\": [{\"TypeToRegenerate\": 16, \"LayersToRegenerate\": 2, \"TurnsBeforeRegenerating\": 2}]}",
                (row, col) => row == 4 && col == 0 ? Blocker("SWTile_BlockerGrower", 1) : row == 5 && col < 2 ? "" : Normal(colours[row, col])));
            scene.PlayUntilStable();
            BoardCoord cell = new BoardCoord(4, 0);
            scene.Drag(scene.Tile(4, 2), TileMoveDirection.Left);
            scene.PlayUntilStable();
            Assert.Empty(group());
            Play(scene, MoveAway(scene, cell));
            Assert.Empty(group());
            Play(scene, MoveAway(scene, cell));
            BlockerTile back = Assert.Single(group());
            Assert.Equal(cell, back.BoardPiece.BoardPosition);
            Assert.Equal(2, back.NumLayers);
        }

        [Fact]
        public void Blockers_LoseTheirLayersAndGo_TheCageLeavesItsGem_TheSurpriseItsTile_HoloLayersLight_QuicksandGrowsBack()
        {
            // Takodana 3: a blocker grower of two layers on (6,0), a metal cage of a blue gem on (6,3), a surprise blocker
            // holding a green bomb on (6,6), three holo-layered pieces of two layers on row 3.
            Scene scene = Scene.Play("Takodana", 3);
            scene.PlayUntilStable();
            BlockerTile grower = Assert.IsType<BlockerTile>(scene.Tile(6, 0));
            Match3BoardPiece growerPiece = (Match3BoardPiece)grower.BoardPiece;
            Assert.True(growerPiece.IsBlocked);
            GameObject goal = Assert.Single(scene.UI.goalFrames);
            Assert.Equal("3", goal.GetComponent<GoalFrame>().label.text);

            // Three reds lined up in column 0 above it: one layer less. Three greens in column 1 beside it: it goes.
            scene.Drag(scene.Tile(5, 1), TileMoveDirection.Left);
            scene.PlayUntilStable();
            Assert.Equal(1, grower.NumLayers);
            Assert.Same(grower, scene.Tile(6, 0));
            scene.Drag(scene.Tile(6, 2), TileMoveDirection.Left);
            scene.PlayUntilStable();
            Assert.True(grower == null);
            Assert.False(growerPiece.IsBlocked);
            Assert.IsType<SWNormalTile>(scene.Tile(6, 0));

            // On the level played again: three yellows on the holo-layered pieces, each loses a layer.
            scene = Scene.Play("Takodana", 3);
            scene.PlayUntilStable();
            goal = Assert.Single(scene.UI.goalFrames);
            LayeredBoardPiece[] holo = Enumerable.Range(2, 3).Select(col => Assert.IsType<LayeredBoardPiece>(scene.Grid[3, col])).ToArray();
            scene.Drag(scene.Tile(2, 4), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            Assert.All(holo, piece => Assert.Equal(1, piece.NumLayers));
            // Lines on them until one has no layer left: it is lit and the goal counts it.
            for (int move = 0; move < 8 && holo.All(piece => piece.NumLayers > 0); move++)
            {
                Play(scene, FindMove(scene, (m, line) => line.Any(c => holo.Any(piece => piece.NumLayers > 0 && piece.BoardPosition.Equals(c)))) ?? MoveAway(scene));
            }
            int lit = holo.Count(piece => piece.NumLayers == 0);
            Assert.True(lit > 0);
            Assert.Equal((3 - lit).ToString(), goal.GetComponent<GoalFrame>().label.text);

            // Again: three blues lined up with the cage on (6,3), the cage goes and its blue gem takes the piece.
            scene = Scene.Play("Takodana", 3);
            scene.PlayUntilStable();
            List<MetalGemBlockerTile> cages = new List<MetalGemBlockerTile>();
            MetalGemBlockerTile.OnMetalGemBlockerTileDestroyed += cages.Add;
            scene.Drag(scene.Tile(5, 2), TileMoveDirection.Right);
            scene.PlayUntilStable();
            Assert.Single(cages);
            Assert.IsType<SWNormalTile>(scene.Tile(6, 3));
            Assert.Equal(3, scene.Tile(6, 3).tileColor);

            // Again: three purples in column 6 above the surprise blocker, it goes and leaves its green bomb.
            scene = Scene.Play("Takodana", 3);
            scene.PlayUntilStable();
            scene.Drag(scene.Tile(5, 5), TileMoveDirection.Right);
            scene.PlayUntilStable();
            BombTile bomb = Assert.IsType<BombTile>(scene.Tile(6, 6));
            Assert.Equal(2, bomb.tileColor);
            Assert.False(((Match3BoardPiece)bomb.BoardPiece).IsBlocked);

            // Takodana 4: an island of quicksand of two layers on (5,0) and (5,1). Three reds beside it take a layer of
            // sand; two moves without a hit, and the sand grows back.
            scene = Scene.Play("Takodana", 4);
            scene.PlayUntilStable();
            QuickSandBlockerTile sand = Assert.IsType<QuickSandBlockerTile>(scene.Tile(5, 1));
            List<BlockerTile> regrown = new List<BlockerTile>();
            BlockerTile.OnHasBlockerRegenerated += regrown.Add;
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            Assert.Equal(1, sand.NumLayers);
            Assert.Equal(2, ((BlockerTile)scene.Tile(5, 0)).NumLayers);
            BoardCoord[] island = { new BoardCoord(5, 0), new BoardCoord(5, 1) };
            Play(scene, MoveAway(scene, island));
            Assert.Equal(1, sand.NumLayers);
            Play(scene, MoveAway(scene, island));
            Assert.Equal(2, sand.NumLayers);
            Assert.Equal(new BlockerTile[] { sand }, regrown);
        }
    }
}
