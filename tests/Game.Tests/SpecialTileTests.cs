using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The crystal bomb and the pipes, each played in its shipped level through scene 3_Game as LevelPlayTests builds it.
    /// </summary>
    public class SpecialTileTests
    {
        const int CrystalBombLevel = 24;
        const int PipesLevel = 25;

        [Fact]
        public void ASquareMakesACrystalBomb_ItSeeksTheTileUnderTheDrop_WithAColourBombItsColourTurnsToCrystalBombs()
        {
            Scene scene = Scene.Play("Jakku", CrystalBombLevel);
            scene.PlayUntilStable();

            // Four reds in a square, the last one dragged down into it: a crystal bomb of their colour where it went.
            scene.Drag(scene.Tile(3, 1), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            CrystalBombTile bomb = Assert.IsType<CrystalBombTile>(scene.Tile(5, 1));
            Assert.Equal(1, bomb.tileColor);

            // Lined up with two reds it goes off: the drop goal's action aims its trail at the tile under the drop, which comes down a cell.
            AbstractTile underTheDrop = scene.Tile(2, 5);
            AbstractTile drop = scene.Tile(1, 5);
            scene.Drag(bomb, TileMoveDirection.Right);
            scene.PlayUntilStable();
            Assert.True(underTheDrop == null);
            Assert.Same(drop, scene.Tile(2, 5));

            // The colour bomb swapped with a green crystal bomb: the greens become crystal bombs that go off one after another.
            int created = scene.Events.Count(e => e == "Created 5");
            List<AbstractTile> greens = scene.Grid.GetAllTilesInBoard().Where(t => t.tileColor == 2 && !(t is CrystalBombTile)).ToList();
            scene.Drag(scene.Tile(4, 5), TileMoveDirection.Bottom);
            scene.RunUntil(() => Object.FindObjectOfType<DestroyEffect>() == null && scene.Logic.IsBoardStable, "the bombs did not go off");
            Assert.True(scene.Events.Count(e => e == "Created 5") - created >= greens.Count);
            Assert.All(greens, t => Assert.True(t == null));
        }

        [Fact]
        public void PipesMatched_JoinAndFlyToTheMoves_TheCounterShowsTheWallsTheyHoldBack()
        {
            Scene scene = Scene.Play("Jakku", PipesLevel);
            scene.PlayUntilStable();
            List<int> walls = new List<int>();
            ObnoNex.Game.Match3Engine.LevelControllers.TrashCompactorBoardController.OnWallShouldMove += walls.Add;
            PipeCounterController counter = scene.UI.GetComponentInChildren<PipeCounterController>(true);
            Assert.False(counter.gameObject.activeSelf);

            // Three pipes lined up: they join and fly to the moves, which get three more; the wall due on this move waits.
            scene.Drag(scene.Tile(2, 4), TileMoveDirection.Bottom);
            scene.RunUntil(() => Object.FindObjectOfType<PipeEffect>() != null, "the pipes did not join");
            scene.RunUntil(() => Object.FindObjectOfType<PipeEffect>() == null, "the pipes did not fly");
            scene.PlayUntilStable();
            Assert.True(counter.gameObject.activeSelf);
            Assert.Equal("x3", counter.GetComponent<GenericCounter>().uiText.text);
            Assert.Equal(12, scene.Moves.RemainingMoves);
            Assert.Equal("12", scene.UI.remainingMoves.text);
            Assert.Empty(walls);

            // Each move after it uses one held wall.
            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Equal("x2", counter.GetComponent<GenericCounter>().uiText.text);
        }
    }
}
