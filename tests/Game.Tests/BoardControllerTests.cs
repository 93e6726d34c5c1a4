using System;
using System.Collections.Generic;
using System.Linq;
using ObnoNex.AppManager;
using UnityEngine;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The board controllers, the mega-board level and the board tutorial, each played in its level in scene 3_Game
    /// as LevelPlayTests builds it: from a level editor's file in the persistent folder where the editor's tokens
    /// name the controller, else from a shipped level.
    /// </summary>
    public class BoardControllerTests
    {
        /// <summary>A level editor's board of normal pieces and random tiles, its top row spawning, with the controllers given.</summary>
        static string LevelFile(int rows, int cols, string controllers)
        {
            List<string> cells = new List<string>();
            for (int row = 0; row < rows; row++)
                for (int col = 0; col < cols; col++)
                    cells.Add(string.Format("{{\"Row\": {0}, \"Col\": {1}, \"Id\": \"SWBoardPiece_Normal\", \"Tile\": {{\"Id\": \"SWTile_Random\"}}{2}}}",
                        row, col, row == 0 ? ", \"Spawner\": {\"FirstTimeSpawnRules\": [], \"TileSpawnRules\": []}" : ""));
            return "{\"boards\": [{\"NumRows\": " + rows + ", \"NumCols\": " + cols + ", \"MaxColors\": 5, \"SpawnableTiles\": [\"SWTile_Normal\"], "
                + "\"Cells\": [" + string.Join(", ", cells) + "], \"Controllers\": [" + controllers + "]}]}";
        }

        /// <summary>Plays the level with the board of the level file put in the persistent folder.</summary>
        static Scene PlayFile(string chapter, int levelNumber, string level)
        {
            return Scene.Play(chapter, levelNumber, booted: () =>
            {
                System.IO.Directory.CreateDirectory(DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter);
                System.IO.File.WriteAllText(DordaTo.LEVELS_PERSISTENT_FULL_PATH + chapter + "/" + chapter + " " + levelNumber + ".json", level);
            });
        }

        [Fact]
        public void PanelsAndBoardControllers_CoverAndUncover_ExtendReduceAndTunnelTheBoard()
        {
            // Panels of the level editor's three panel controllers over the two bottom rows: a square one, the
            // alternative one, and an irregular one of three cells.
            string panels = "{\"Id\": \"SWPanelCreatorController\", \"Panels\": [{\"OriginRow\": 4, \"OriginCol\": 0, \"HorizontalSize\": 1, \"VerticalSize\": 1, \"Lives\": 1}]}, "
                + "{\"Id\": \"SWPanelCreator_AltController\", \"Panels\": [{\"OriginRow\": 4, \"OriginCol\": 2, \"HorizontalSize\": 1, \"VerticalSize\": 1, \"Lives\": 1}]}, "
                + "{\"Id\": \"SWPanelCreator_IrregularController\", \"IrregularPanels\": [{\"Cells\": [{\"Row\": 4, \"Col\": 4}, {\"Row\": 4, \"Col\": 5}, {\"Row\": 5, \"Col\": 5}], "
                + "\"MinRow\": 4, \"MaxRow\": 5, \"MinCol\": 4, \"MaxCol\": 5, \"Lives\": 1}]}";
            Scene scene = PlayFile("Jakku", 14, LevelFile(6, 6, panels));
            scene.PlayUntilStable();
            CagePanel[] cages = UnityEngine.Object.FindObjectsOfType<CagePanel>();
            IrregularCagePanel irregular = Assert.Single(UnityEngine.Object.FindObjectsOfType<IrregularCagePanel>());
            Assert.Equal(2, cages.Length);
            AbstractTile covered = scene.Tile(5, 1);
            Assert.False(covered.IsUserMoveable);
            Assert.False(covered.CanBeMatched);
            Assert.True(((Match3BoardPiece)scene.Grid[5, 5]).IsBlocked);

            // A panel decorator waits for its panel, then puts its corner decoration on the panel's graphic.
            PanelDecorator decorator = new GameObject("PanelDecorator").AddComponent<PanelDecorator>();
            GameObject corner = new GameObject("Corner");
            corner.AddComponent<MeshRenderer>();
            corner.transform.SetParent(decorator.transform);
            decorator.ulDecorators = decorator.urDecorators = decorator.dlDecorators = decorator.drDecorators = new[] { corner };
            HeadlessHost.Step();
            decorator.panel = cages[0];
            HeadlessHost.Step();
            Assert.Same(cages[0].cagePanelRenderer.graphicTransform.transform, corner.transform.parent);
            Assert.True(corner.activeSelf);
            UnityEngine.Object.Destroy(decorator.gameObject);

            // Lines made on the row above them hit them: each has one life, and goes, uncovering its cells.
            for (int moves = 0; moves < 6 && (cages.Any(c => c != null) || irregular != null); moves++)
            {
                scene.PlayTowards(t => t.BoardPiece.BoardPosition.row == 3);
                scene.PlayUntilStable();
            }
            Assert.True(cages.All(c => c == null) && irregular == null, "a panel was not uncovered");
            Assert.True(covered.IsUserMoveable);
            Assert.True(covered.CanBeMatched);
            Assert.False(((Match3BoardPiece)scene.Grid[5, 5]).IsBlocked);
            Assert.True(((Match3BoardPiece)scene.Grid[5, 1]).AllowTileFalling);

            // Jakku 15: a symbol buried under four layered cells is found once lines have cleared them all, and wins.
            scene = Scene.Play("Jakku", 15);
            scene.PlayUntilStable();
            BurriedSymbol symbol = Assert.Single(UnityEngine.Object.FindObjectsOfType<BurriedSymbol>());
            List<BurriedSymbol> released = new List<BurriedSymbol>();
            BurriedSymbol.OnBurriedDroidReleased += released.Add;
            LayeredBoardPiece[] layered = scene.Manager.ActiveBoard.GetComponentsInChildren<LayeredBoardPiece>();
            Assert.Equal(4, layered.Length);
            for (int moves = 0; moves < 8 && layered.Any(p => p.NumLayers > 0); moves++)
            {
                Assert.Empty(released);
                scene.PlayTowards(t => t.BoardPiece is LayeredBoardPiece && ((LayeredBoardPiece)t.BoardPiece).NumLayers > 0);
                scene.PlayUntilStable();
            }
            Assert.All(layered, p => Assert.Equal(0, p.NumLayers));
            scene.RunUntil(() => released.Count > 0, "the symbol was not found");
            Assert.Equal(new[] { symbol }, released);
            scene.RunUntil(() => scene.Windows.Contains("WinPopup"), "the symbol found did not win the level");

            // Jakku 16: the board's two bottom rows wait hidden until six greens have flown to the extender's counter.
            scene = Scene.Play("Jakku", 16);
            scene.PlayUntilStable();
            ExpandableBoardPiece[] hidden = scene.Manager.ActiveBoard.GetComponentsInChildren<ExpandableBoardPiece>();
            Assert.Equal(12, hidden.Length);
            AbstractTile under = hidden[0].Tile;
            Assert.False(under.IsUserMoveable);
            Assert.False(under.tileModelTransform.gameObject.activeSelf);
            for (int moves = 0; moves < 6 && !hidden.All(p => p.isAwaken); moves++)
            {
                Assert.True(hidden.All(p => !p.isAwaken && p.IsBlocked));
                scene.PlayTowards(t => t.tileColor == 2);
                scene.PlayUntilStable();
            }
            Assert.True(hidden.All(p => p.isAwaken && !p.IsBlocked && !p.IsEmpty && p.AllowTileFalling), "the board did not extend");
            Assert.True(under.IsUserMoveable && under.CanBeMatched);
            Assert.True(under.tileModelTransform.gameObject.activeSelf);
            Assert.Equal(42, scene.Grid.GetAllTilesInBoard().Count(t => t.IsUserMoveable));

            // Jakku 17: the trash compactor closes in from both sides on the turns it is set to (nine and seven
            // moves left), the walls told to move each time.
            scene = Scene.Play("Jakku", 17);
            scene.PlayUntilStable();
            List<int> walls = new List<int>();
            ObnoNex.Game.Match3Engine.LevelControllers.TrashCompactorBoardController.OnWallShouldMove += walls.Add;
            List<Match3BoardPiece> sides = Enumerable.Range(0, 7).SelectMany(row => new[] { scene.Grid[row, 0], scene.Grid[row, 6] }).Cast<Match3BoardPiece>().ToList();
            Func<int, string> row = r => string.Concat(Enumerable.Range(0, 7).Select(c => scene.Grid[r, c] == null ? "-" : "o"));
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Equal(new[] { 9 }, walls);
            Assert.Equal("-ooooo-", row(3));
            Assert.True(sides.All(p => !p.gameObject.activeSelf));
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Equal("-ooooo-", row(3));
            // The move that closes it in again spawns no tile (its spawners held): it closes in all the same.
            TileSpawnerBehavior[] spawners = UnityEngine.Object.FindObjectsOfType<TileSpawnerBehavior>();
            Array.ForEach(spawners, s => s.enabled = false);
            scene.PlayAMove();
            scene.RunUntil(() => walls.Count == 2 && scene.Manager.tileSwitchInput.IsInputEnabled(), "the compactor did not close in");
            Array.ForEach(spawners, s => s.enabled = true);
            scene.PlayUntilStable();
            Assert.Equal(new[] { 9, 7 }, walls);
            Assert.Equal("--ooo--", row(3));
            Assert.Equal(21, scene.Grid.GetAllTilesInBoard().Count);

            // Jakku 18: the asteroid worm bites the bottom row off on nine and on eight moves left, its jaw
            // (in the level's layout) rising to it.
            scene = Scene.Play("Jakku", 18);
            scene.PlayUntilStable();
            Transform pivot = GameObject.Find("Worm/Pivot").transform;
            float jaw = pivot.localPosition.y;
            Func<string> column = () => string.Concat(Enumerable.Range(0, 7).Select(r => scene.Grid[r, 3] == null ? "-" : "o"));
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Equal("oooooo-", column());
            Assert.True(pivot.localPosition.y > jaw);
            jaw = pivot.localPosition.y;
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Equal("ooooo--", column());
            Assert.True(pivot.localPosition.y > jaw);
            Assert.Equal(35, scene.Grid.GetAllTilesInBoard().Count);

            // Jakku 21, its board from a level editor's file with the tunnel-through controller: the level's worm
            // digs in, then every two moves tunnels through a column of the board, the tiles it passes gone and
            // the column filled again from above.
            scene = PlayFile("Jakku", 21, LevelFile(6, 6, "{\"Id\": \"SWTunnelThroughController\", \"Entries\": [{\"Row\": 0, \"Col\": 3}], "
                + "\"Exits\": [{\"Row\": 5, \"Col\": 3}], \"Direction\": 3}"));
            scene.RunUntil(() => scene.Logic.IsBoardStable && scene.Manager.tileSwitchInput.IsInputEnabled(), "the worm did not dig in");
            TunnelThroughConfiguratorController tunnel = scene.Manager.ActiveBoard.GetComponentInChildren<TunnelThroughConfiguratorController>();
            Assert.Equal(new[] { new Vector2(0, 3) }, tunnel.entryBoardPieces);
            Assert.Equal(DirectionToMoveTile.Down, tunnel.direction);
            List<AbstractTile[]> columns = null;
            List<string> turns = new List<string>();
            ObnoNex.Game.WorldRepresentation.Characters.Behaviours.AbstractBaseBehaviour.OnActionStarted += b =>
            {
                turns.Add("Started");
                columns = Enumerable.Range(0, 6).Select(c => Enumerable.Range(0, 6).Select(r => scene.Tile(r, c)).ToArray()).ToList();
            };
            ObnoNex.Game.WorldRepresentation.Characters.Behaviours.AbstractBaseBehaviour.OnActionFinished += b => turns.Add("Finished");
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Empty(turns);
            scene.PlayAMove();
            scene.RunUntil(() => turns.Contains("Finished"), "the worm took no turn");
            scene.PlayUntilStable();
            Assert.Equal(new[] { "Started", "Finished" }, turns);
            Assert.Single(columns, column => column.All(t => t == null));
            Assert.Single(columns, column => column.Any(t => t == null));
            Assert.Equal(36, scene.Grid.GetAllTilesInBoard().Count);
            Assert.True(scene.Manager.tileSwitchInput.IsInputEnabled());
        }

        [Fact]
        public void FindSymbolsLevelWithACollectGoalFirst_TheSymbolsFinishIsWhereTheFindSymbolsGoalShows()
        {
            // Jakku 15 with Jakku 14's collect goal listed before its find-symbols goal: the collect frame is ready first.
            Scene scene = Scene.Play("Jakku", 15);
            var goals = Scene.Board.Level.puzzle[0].objectives;
            var find = goals.Single();
            var collect = Core.Json.Levels.LevelDataController.GetCoreMemory(Scene.Dorda.gameLevels, "Jakku", 13).puzzle[0].objectives.Single();
            goals.Clear();
            goals.Add(collect.Key, collect.Value);
            goals.Add(find.Key, find.Value);
            scene.PlayUntilStable();

            BurriedSymbol symbol = Assert.Single(UnityEngine.Object.FindObjectsOfType<BurriedSymbol>());
            GoalFrame frame = scene.UI.goalFrames.Select(g => g.GetComponent<GoalFrame>()).Single(f => f.winCondition is WinFindSymbols);
            Vector3 goal = scene.UI.uiCamera.WorldToScreenPoint(frame.transform.position);
            Vector3 finish = scene.GameCamera.WorldToScreenPoint(symbol.droidFinishPosition.position);
            Assert.Equal(goal.x, finish.x, 1);
            Assert.Equal(goal.y, finish.y, 1);
        }

        [Fact]
        public void MegaBoardLevel_ShowsItsFirstStep_ThenMovesToTheNextWhenTheScoreReachesIt()
        {
            // Jakku 19: a board of ten rows, five seen at a time: the bottom ones first, the top ones from 150 points.
            Scene scene = Scene.Play("Jakku", 19);
            scene.PlayUntilStable();
            StepsMegaBoardLevel mega = UnityEngine.Object.FindObjectOfType<StepsMegaBoardLevel>();
            Func<string> seen = () => string.Concat(Enumerable.Range(0, 10).Select(r => scene.Tile(r, 2).outOfCamera ? "-" : "o"));
            Assert.Equal(0, mega.currentStepIndex);
            Assert.Same(mega.idleState, mega.fsm.GetCurrentState());
            Assert.Equal(new Vector3(0f, 5f, 0f), scene.Manager.ActiveBoard.transform.position);
            Assert.Equal("-----ooooo", seen());
            Assert.True(scene.Tile(0, 2).cantBeTarget);

            scene.PlayTowards(t => !t.outOfCamera);
            scene.RunUntil(() => mega.currentStepIndex == 1, "the board did not move on");
            Assert.True(scene.Manager.scoreSystem.Score >= 150);
            Assert.Same(mega.movingToNextStepState, mega.fsm.GetCurrentState());
            Assert.False(scene.Manager.tileSwitchInput.IsInputEnabled());

            // It glides to its next step, where the top rows are played and the bottom ones wait out of sight.
            scene.RunUntil(() => mega.fsm.GetCurrentState() == mega.idleState, "the board did not stop at its step");
            scene.PlayUntilStable();
            Assert.Equal(Vector3.zero, scene.Manager.ActiveBoard.transform.position);
            Assert.Equal("ooooo-----", seen());
            Assert.True(scene.Manager.tileSwitchInput.IsInputEnabled());
            Assert.False(mega.MoveToNextStep());
            scene.Events.Clear();
            scene.PlayTowards(t => !t.outOfCamera);
            scene.PlayUntilStable();
            Assert.Contains("NewMove", scene.Events);
            Assert.Equal(1, mega.currentStepIndex);
        }

        [Fact]
        public void MegaBoardLevel_OnASlowDevice_StillStopsAtItsNextStep()
        {
            // Jakku 19 at 15 frames a second: a frame of the board's glide reaches past the step's stopping distance,
            // and the board still stops there and gives the board back to the player.
            Scene scene = Scene.Play("Jakku", 19);
            scene.PlayUntilStable();
            StepsMegaBoardLevel mega = UnityEngine.Object.FindObjectOfType<StepsMegaBoardLevel>();
            float frameTime = HeadlessHost.FrameTime;
            HeadlessHost.FrameTime = 1f / 15f;
            try
            {
                scene.PlayTowards(t => !t.outOfCamera);
                scene.RunUntil(() => mega.currentStepIndex == 1, "the board did not move on");
                scene.RunUntil(() => mega.fsm.GetCurrentState() == mega.idleState, "the board did not stop at its step");
            }
            finally
            {
                HeadlessHost.FrameTime = frameTime;
            }
            scene.PlayUntilStable();
            Assert.Equal(Vector3.zero, scene.Manager.ActiveBoard.transform.position);
        }

        [Fact]
        public void BoardTutorial_ScriptsItsMatchAtTheStart_ThenItsTriggerLaunchesTheNextTutorialOnTheFirstMatch()
        {
            // Jakku 20: the board's tutorial controller scripts a match at the start of the game; its trigger
            // controller launches an informative tutorial on the first match.
            Scene scene = Scene.Play("Jakku", 20);
            scene.RunUntil(() => scene.Windows.Contains("TutorialPopup"), "the board's tutorial did not start");
            HeadlessHost.Step(30);
            TutorialMatch match = UnityEngine.Object.FindObjectOfType<TutorialMatch>();
            OnFirtMatchTutorialTrigger trigger = UnityEngine.Object.FindObjectOfType<OnFirtMatchTutorialTrigger>();
            Assert.Contains(scene.Manager.ActiveBoard.abstractBoardControllers, c => c is BoardFTUEAnalyticsController);
            Assert.Equal(new[] { 2, 2, 2 }, new[] { scene.Tile(4, 0).tileColor, scene.Tile(4, 1).tileColor, scene.Tile(3, 2).tileColor });
            Assert.NotEqual(2, scene.Tile(4, 2).tileColor);
            Assert.True(scene.Manager.tileSwitchInput.IsInputEnabled());
            Assert.False(match.IsFinished());
            Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialInfo>());

            // Only the tutorial's tile moves.
            AbstractTile other = scene.Tile(0, 0);
            scene.Drag(other, TileMoveDirection.Right);
            HeadlessHost.Step(30);
            Assert.DoesNotContain("NewMove", scene.Events);
            Assert.Same(other, scene.Tile(0, 0));

            // The tutorial's move makes its match: the tutorial ends, and the first match launches the next one,
            // whose popup closes by itself.
            scene.Drag(scene.Tile(3, 2), TileMoveDirection.Bottom);
            scene.RunUntil(() => match.IsFinished() && UnityEngine.Object.FindObjectOfType<TutorialInfo>() != null, "the first match launched no tutorial");
            Assert.Contains("NewMove", scene.Events);
            scene.RunUntil(() => trigger.IsFinished(), "the launched tutorial did not end");
            Assert.Equal(2, scene.Windows.Count(w => w == "TutorialPopup"));
            scene.PlayUntilStable();
            Assert.Null(WindowManager.Instance.CurrentPopup);

            // The board is the player's again.
            Assert.True(scene.Tile(0, 0).IsUserMoveable);
            scene.Events.Clear();
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Contains("NewMove", scene.Events);
            Assert.Equal(2, scene.Windows.Count(w => w == "TutorialPopup"));
        }
    }
}
