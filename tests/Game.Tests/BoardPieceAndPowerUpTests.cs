using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Json.Levels;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.BoardPieces;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers;
using UnityEngine;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// Board pieces, spawner controllers, the mega board and power-ups that no level or view held, played in scene
    /// 3_Game as LevelPlayTests builds it: the pieces from a level file of the layout editor's format in the
    /// persistent folder, the mega board in its shipped level, the mission spawner as the missions manager starts
    /// it for a level with a character's mission, the power-ups from their buttons in the game UI.
    /// </summary>
    public class BoardPieceAndPowerUpTests : IDisposable
    {
        /// <summary>The Jakku level of the mega board.</summary>
        const int MegaBoardLevel = 26;

        /// <summary>What the meta-game boot set on the host (the scenes it fills, the bundles from Resources) is undone.</summary>
        public void Dispose()
        {
            new MetaJobTests().Dispose();
        }

        /// <summary>A cell of a level file: its piece, its properties, a normal tile of the colour (none for 0).</summary>
        static string Cell(int row, int col, string piece, int colour, string properties)
        {
            return "{\"Row\": " + row + ", \"Col\": " + col + ", \"Id\": \"" + piece + "\""
                + (properties == null ? "" : ", \"Properties\": {\"Properties\": [" + properties + "]}")
                + (colour == 0 ? "" : ", \"Tile\": {\"Id\": \"SWTile_Normal\", \"Properties\": {\"Properties\": [{\"Name\": \"tileColor\", \"ValueType\": 2, \"RawValue\": " + colour + "}]}}")
                + (row == 0 ? ", \"Spawner\": {\"FirstTimeSpawnRules\": [], \"TileSpawnRules\": []}" : "") + "}";
        }

        /// <summary>A finger on the tile, in that phase of the touch.</summary>
        static void Touch(Scene scene, AbstractTile tile, TouchPhase phase)
        {
            Input.SimulateTouches(new Touch { fingerId = 0, position = scene.GameCamera.WorldToScreenPoint(tile.transform.position), phase = phase });
            HeadlessHost.Step();
        }

        /// <summary>A finger put on the first tile, drawn over the others and lifted.</summary>
        static void Link(Scene scene, params AbstractTile[] tiles)
        {
            Touch(scene, tiles[0], TouchPhase.Began);
            foreach (AbstractTile tile in tiles.Skip(1))
            {
                Touch(scene, tile, TouchPhase.Moved);
            }
            Touch(scene, tiles.Last(), TouchPhase.Ended);
            Input.SimulateTouches();
            HeadlessHost.Step();
        }

        [Fact]
        public void BoardPieces_TheTunnelOpensWhenItsTailFrees_IlluminableDroidsLoseLayersAndLight_EmptyTilePiecesPlayAsNormal()
        {
            // Takodana 3 (light every illuminable piece) with a board of the editor: a tunnel of two pieces on (2,2) and
            // (3,2), pieces of empty tiles on row 1, illuminable droids on row 4 (the middle one of two layers, with its
            // droid), their colours making one move: the blue on (5,2) up lines up three blues on row 4.
            int[,] colours = { { 1, 2, 3, 4, 5 }, { 3, 4, 5, 1, 2 }, { 5, 1, 0, 2, 3 }, { 2, 3, 0, 5, 1 }, { 4, 5, 1, 3, 3 }, { 1, 2, 3, 4, 5 } };
            List<string> cells = new List<string>();
            for (int row = 0; row < 6; row++)
                for (int col = 0; col < 5; col++)
                    cells.Add(Cell(row, col, colours[row, col] == 0 ? "SWBoardPiece_EmptyTunnel" : row == 1 ? "SWBoardPiece_NormalEmptyTile" : row == 4 ? "SWBoardPiece_IlluminableDroid" : "SWBoardPiece_Normal",
                        colours[row, col], row == 4 && col == 2 ? "{\"Name\": \"NumLayers\", \"ValueType\": 2, \"RawValue\": 2}, {\"Name\": \"hasDroid\", \"ValueType\": 0, \"RawValue\": true}" : null));
            string file = "{\"boards\": [{\"NumRows\": 6, \"NumCols\": 5, \"MaxColors\": 5, \"SpawnableTiles\": [\"SWTile_Normal\", \"SWTile_Horizontal\", \"SWTile_Vertical\"], \"Cells\": ["
                + string.Join(", ", cells) + "], \"Controllers\": []}]}";
            Scene scene = Scene.Play("Takodana", 3, booted: () =>
            {
                Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Takodana");
                File.WriteAllText(DordaTo.LEVELS_PERSISTENT_FULL_PATH + "Takodana/Takodana 3.json", file);
            });
            scene.PlayUntilStable();
            Match3BoardPiece[] tunnel = { (Match3BoardPiece)scene.Grid[2, 2], (Match3BoardPiece)scene.Grid[3, 2] };
            IlluminableDroidBoardPiece[] droids = Enumerable.Range(0, 5).Select(col => Assert.IsType<IlluminableDroidBoardPiece>(scene.Grid[4, col])).ToArray();
            Assert.All(tunnel, piece => Assert.IsType<EmptyTunnelBoardPiece>(piece));
            Assert.All(tunnel, piece => Assert.True(piece.Tile == null && piece.IsBlocked));
            Assert.IsType<NormalEmptyTileBoardPiece>(scene.Grid[1, 2]);
            GoalFrame goal = Assert.Single(scene.UI.goalFrames).GetComponent<GoalFrame>();
            Assert.Equal("5", goal.label.text);
            // The tiles that go through the tunnel.
            AbstractTile above = scene.Tile(1, 2);
            List<AbstractTile> passed = new List<AbstractTile>();
            TileGravityController.OnTileStartedLeavingBoardPiece += (piece, tile) => { if (piece == tunnel[1]) passed.Add(tile); };

            scene.Drag(scene.Tile(5, 2), TileMoveDirection.Top);
            scene.PlayUntilStable();

            // The blues gone, the tail on (4,2) was free: the tunnel let the tile above it through, and closed again.
            Assert.NotEmpty(passed);
            Assert.Same(above, passed[0]);
            Assert.All(tunnel, piece => Assert.True(piece.Tile == null && piece.IsBlocked && !piece.AllowTileFalling));
            Assert.True(scene.Tile(1, 2) != null);
            // The droids under the blues lost a layer: the one of two shows its droid, the others are lit and counted.
            Assert.Equal(0, droids[3].NumLayers);
            Assert.Equal(0, droids[4].NumLayers);
            Assert.True(droids[2].NumLayers < 2);
            if (droids[2].NumLayers == 1)
            {
                Assert.True(((ObnoNex.Game.Match3Engine.BoardPieces.Renderers.IlluminableDroidRenderer)droids[2].pieceRenderer).sandDroidLayer.activeSelf);
            }
            Assert.Equal((5 - droids.Count(piece => piece.NumLayers == 0)).ToString(), goal.label.text);
        }

        [Fact]
        public void SpawnerControllers_GiveTheMissionsTileThroughTheCommonList_AndTheMegaBoardLevelPlays()
        {
            // Jakku with its first level won: the map activates Unkar's mission, a mission tile to collect in level 2.
            DordaTo dordaTo = MetaJobTests.Boot();
            dordaTo.memoryCard.progression.AddOrUpdateProgression("Jakku", "coreMemories", 0, 1, 1000);
            dordaTo.SaveGame();
            MetaJobTests.EnterDroidBay();
            MetaJobTests.EnterMap();
            Scene scene = Scene.Open("Jakku", 2);
            scene.PlayUntilStable();
            UnityEngine.Random.InitState(11);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<MissionSpawnerController>());
            List<AbstractTile> spawned = new List<AbstractTile>();
            TileSpawnerBehavior.OnSpawnedTile += tile => { if (tile is MissionTile) spawned.Add(tile); };

            // A move of no red (three reds win the level): the mission's tile comes from a spawner, which took it from
            // the common list the mission spawner gave it to.
            List<PossibleMatch> possible = new List<PossibleMatch>();
            scene.Manager.matchesController.FindPossibleMatches(ref possible, true);
            PossibleMatch noRed = possible.First(m => m.matcheableTiles.All(t => t.tileColor != 1));
            scene.Play(noRed);
            scene.PlayUntilStable();
            Assert.IsType<MissionTile>(Assert.Single(spawned));
            Assert.Null(scene.Manager.tileSpawnerController.GetFirstTileSpawnRule());

            // The mega board: a board of nine rows under the level's MegaBoardLevel, played as any board.
            scene = Scene.Play("Jakku", MegaBoardLevel);
            scene.PlayUntilStable();
            MegaBoardLevel mega = Assert.Single(UnityEngine.Object.FindObjectsOfType<MegaBoardLevel>());
            Assert.Equal(typeof(MegaBoardLevel), mega.GetType());
            Assert.Same(scene.Manager.ActiveBoard.transform, mega.movingObject);
            Assert.Equal(9, scene.Grid.numRows);
            int moves = scene.Moves.RemainingMoves;
            scene.Events.Clear();
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Equal("NewMove", scene.Events.First());
            Assert.Contains("Destroyed", scene.Events);
            Assert.Equal(moves - 1, scene.Moves.RemainingMoves);
            Assert.Equal(9 * 7, scene.Grid.GetAllTilesInBoard().Count);
        }

        [Fact]
        public void DroidPowerUps_TheLinkOfThreeToFiveTilesDestroysThem_TheRandomTriggersTurnTilesIntoSpecials_EachSpentOnce()
        {
            Scene scene = Scene.Play("Jakku", 1);
            scene.PlayUntilStable();
            var items = Scene.Dorda.itemController;
            // The first launch's one of each, on the buttons after the blaster's and the buzzsaw's.
            Assert.Equal(new[] { 1, 1 }, new[] { items.GetPowerUpUsesLeft("BB8"), items.GetPowerUpUsesLeft("R2D2") });
            GameObject bb8 = scene.UI.GetPowerUpGameObject(3), r2d2 = scene.UI.GetPowerUpGameObject(4);
            int moves = scene.Moves.RemainingMoves;

            // BB8, then two tiles linked: too few, nothing goes and the power-up is not spent.
            bb8.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.False(scene.Manager.tileSwitchInput.IsInputEnabled());
            AbstractTile[] two = { scene.Tile(3, 0), scene.Tile(3, 1) };
            Link(scene, two);
            scene.PlayUntilStable();
            Assert.All(two, tile => Assert.True(tile != null));
            Assert.Equal(1, items.GetPowerUpUsesLeft("BB8"));

            // BB8 again, then four neighbouring tiles linked: they go, and only they, before the board refills.
            List<AbstractTile> destroyed = new List<AbstractTile>();
            bool matched = false;
            Match3Logic.OnDestroyMatch += match => matched = true;
            Match3TurnDirector.OnAnyTileDestroyed += tile => { if (!matched) destroyed.Add(tile); };
            bb8.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            AbstractTile[] four = { scene.Tile(2, 0), scene.Tile(2, 1), scene.Tile(3, 2), scene.Tile(4, 2) };
            Link(scene, four);
            scene.PlayUntilStable();
            Assert.All(four, tile => Assert.True(tile == null));
            Assert.Equal(four.Length, destroyed.Count);
            Assert.Equal(0, items.GetPowerUpUsesLeft("BB8"));
            Assert.True(bb8.transform.Find("Plus").gameObject.activeSelf);

            // R2D2, then a tile tapped: it and two plain tiles elsewhere become line specials.
            List<KeyValuePair<BoardCoord, int>> created = new List<KeyValuePair<BoardCoord, int>>();
            Match3TurnDirector.OnTileCreated += tile => created.Add(new KeyValuePair<BoardCoord, int>(tile.BoardPiece.BoardPosition, tile.tileType));
            r2d2.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            AbstractTile tapped = scene.Tile(2, 3);
            BoardCoord cell = tapped.BoardPiece.BoardPosition;
            scene.Tap(tapped);
            Assert.True(tapped == null);
            Assert.Equal(3, created.Count);
            Assert.Equal(cell, created[0].Key);
            Assert.Equal(3, created.Select(c => c.Key).Distinct().Count());
            Assert.All(created, c => Assert.Contains(c.Value, new[] { (int)SpecialTileType.Horizontal, (int)SpecialTileType.Vertical }));
            scene.PlayUntilStable();
            Assert.Equal(0, items.GetPowerUpUsesLeft("R2D2"));
            Assert.Equal(moves, scene.Moves.RemainingMoves);
            Assert.True(scene.Manager.tileSwitchInput.IsInputEnabled());
        }
    }
}
