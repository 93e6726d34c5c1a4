using System.Collections.Generic;
using System.Linq;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The BaseBehaviour actors and helpers that chain a character's turn (moving the characters around, spawning a
    /// game object, collecting the tiles of a type; destroying a tile, removing a board piece, opening the board's
    /// zones, taking a tile out of the spawners' rules) and the V2 action that shows an effect on the board, each in
    /// the level of the character whose turn uses it, played through the program's own loading, the player's moves as
    /// touches; the player then quits the level.
    /// </summary>
    public class CharacterChainTests
    {
        const int BoardExpanderLevel = 37;
        const int PieceRemoverLevel = 38;
        const int HuridLevel = 9;

        const int Purple = 5;

        /// <summary>The characters whose turns have ended, by name, in order.</summary>
        static List<string> ListenToTurnsEnded()
        {
            var turns = new List<string>();
            AbstractBaseBehaviour.OnActionFinished += b => turns.Add(b.myCharacterBehaviour.name);
            return turns;
        }

        /// <summary>The player moves until the character's turn has ended and the board is at rest.</summary>
        static void PlayUntilTheTurnOf(Scene scene, List<string> turns, string character)
        {
            int taken = turns.Count(t => t == character);
            for (int moves = 0; moves < 4 && turns.Count(t => t == character) == taken; moves++)
            {
                scene.PlayAMove();
                scene.RunUntil(() => turns.Count(t => t == character) > taken || scene.Manager.tileSwitchInput.IsInputEnabled() && scene.Logic.IsBoardStable,
                    "the board did not come to rest");
            }
            scene.RunUntil(() => turns.Count(t => t == character) > taken, character + " took no turn");
            scene.PlayUntilStable();
        }

        static List<ExpandableBoardPiece> Row(Scene scene, int row)
        {
            return Enumerable.Range(0, scene.Grid.numColumns).Select(col => (ExpandableBoardPiece)scene.Grid[row, col]).ToList();
        }

        static bool AnyPurple(Scene scene)
        {
            return scene.Grid.GetAllTilesInBoard().Any(t => t != null && t.tileColor == Purple);
        }

        [Fact]
        public void Jakku37_TheTileDestroyerDestroysItsTargets_TheBoardExpanderMovesItOntoTheBoardThenOff_OpeningARowEachTurn_ThenCollectsThePurples()
        {
            Scene scene = Scene.Play("Jakku", BoardExpanderLevel);
            scene.PlayUntilStable();
            List<string> turns = ListenToTurnsEnded();
            GameObject destroyer = GameObject.Find("tiledestroyer-character");
            Camera world = scene.Game.worldMiddleGroundCamera;
            Dictionary<AbstractBoardPiece, AbstractTile> targets = null;
            SelectTargetsBaseBehaviourActor.OnTargetsSelected += t => targets = t.ToDictionary(p => p, p => p.Tile);
            GameObject dust = null;
            AbstractBaseBehaviour.OnActionFinished += b => dust = dust ?? GameObject.Find("BoardExpanderDust(Clone)");
            Assert.All(Row(scene, 5).Concat(Row(scene, 6)), p => Assert.False(p.isAwaken));

            // Every two moves the tile destroyer throws at two tiles, and the tiles it hits are destroyed.
            PlayUntilTheTurnOf(scene, turns, "tiledestroyer-character");
            Assert.Equal(2, targets.Count);
            Assert.All(targets.Values, t => Assert.True(t == null));

            // Every three moves the board expander raises its dust, moves the tile destroyer onto the board's cell (5,3)
            // and opens row 5; the dust goes two seconds later.
            PlayUntilTheTurnOf(scene, turns, "boardexpander-character");
            Vector3 onScreen = world.WorldToScreenPoint(destroyer.transform.position);
            Vector3 cell = scene.GameCamera.WorldToScreenPoint(scene.Grid[5, 3].transform.position);
            Assert.InRange(Vector2.Distance(onScreen, cell), 0f, 1f);
            Assert.All(Row(scene, 5), p => Assert.True(p.isAwaken && !p.IsEmpty));
            Assert.All(Row(scene, 6), p => Assert.False(p.isAwaken));
            Assert.True(dust != null);
            HeadlessHost.Advance(2.1f);
            Assert.True(dust == null);

            // At its next turn it has no cell left: the tile destroyer is sent off the screen and stops taking turns;
            // row 6 opens, the last row, and the expander collects every purple tile, which no spawner gives any more.
            Assert.True(AnyPurple(scene));
            PlayUntilTheTurnOf(scene, turns, "boardexpander-character");
            onScreen = world.WorldToScreenPoint(destroyer.transform.position);
            Assert.True(onScreen.x < 0 || onScreen.x > Screen.width);
            Assert.All(Row(scene, 6), p => Assert.True(p.isAwaken && !p.IsEmpty));
            Assert.False(AnyPurple(scene));
            Assert.All(TileSpawnerBehavior.allTileSpawners.SelectMany(s => s.tileSpawnRules).SelectMany(r => r.ruleEntries), e => Assert.NotEqual(Purple, e.RuleTileColor));
            int destroyerTurns = turns.Count(t => t == "tiledestroyer-character");
            for (int move = 0; move < 3; move++)
            {
                scene.PlayAMove();
                scene.PlayUntilStable();
            }
            Assert.Equal(destroyerTurns, turns.Count(t => t == "tiledestroyer-character"));
            Assert.False(AnyPurple(scene));
            scene.QuitFromThePauseMenu();
        }

        [Fact]
        public void Jakku38_ThePieceRemoverTakesTheBoardPieceItHitsOffTheBoard_ForTwoMoves()
        {
            Scene scene = Scene.Play("Jakku", PieceRemoverLevel);
            scene.PlayUntilStable();
            List<string> turns = ListenToTurnsEnded();
            Match3BoardPiece target = null;
            SelectTargetsBaseBehaviourActor.OnTargetsSelected += t => target = target ?? (Match3BoardPiece)t.Single();

            // Every three moves it throws at a tile: the piece under it is blocked, takes nothing falling, and its tile is
            // hidden and out of play.
            PlayUntilTheTurnOf(scene, turns, "pieceremover-character");
            AbstractTile hidden = target.Tile;
            Assert.True(target.IsBlocked && !target.AllowTileFalling);
            Assert.False(hidden.tileModelTransform.gameObject.activeSelf);
            Assert.False(hidden.CanBeMatched || hidden.IsUserMoveable);

            // After two more moves the piece is back on the board with its tile.
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.True(target.IsBlocked);
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.True(!target.IsBlocked && target.AllowTileFalling);
            Assert.True(hidden.tileModelTransform.gameObject.activeSelf && hidden.CanBeMatched && hidden.IsUserMoveable);
            scene.QuitFromThePauseMenu();
        }

        [Fact]
        public void Takodana9_HuridLandingOnItsFirstCell_ShowsACrackOnThatCellForAMoment()
        {
            Scene scene = Scene.Play("Takodana", HuridLevel);
            BoardEffect crack = null;
            scene.RunUntil(() => (crack = Object.FindObjectsOfType<BoardEffect>().FirstOrDefault(e => e.name == "Hurid_Start_Crack_Effect(Clone)")) != null,
                "no crack was shown");

            // On the cell (1,1) it stands on, a quarter of a cell right and down from the piece's centre.
            Assert.Equal(new Vector2(1, 1), crack.BoardPos);
            Assert.Equal(scene.Grid[1, 1].transform.position + new Vector3(0.25f, -0.25f, 0f), crack.transform.position);
            HeadlessHost.Advance(1.6f);
            Assert.True(crack == null);
            scene.PlayUntilStable();
            scene.PlayAMove();
            scene.QuitFromThePauseMenu();
        }
    }
}
