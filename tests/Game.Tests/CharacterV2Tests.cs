using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The characters of a level's charactersV2: the layout puts the Character resource at the template's position,
    /// its model (a CharacterAnimator) comes from Resources, and its CharacterActions, built from the template's
    /// actions, play once the level is loaded. The level is played through the program's own loading, the player's
    /// moves as touches.
    /// </summary>
    public class CharacterV2Tests
    {
        const int ScavengerLevel = 36;

        /// <summary>The tiles put on board pieces while the test listens: the piece, the new tile and the one it took the place of.</summary>
        static List<KeyValuePair<AbstractTile, AbstractTile>> ListenToTilesPut()
        {
            var put = new List<KeyValuePair<AbstractTile, AbstractTile>>();
            AbstractBoardPiece.OnTileChanged += (piece, tile, old) => put.Add(new KeyValuePair<AbstractTile, AbstractTile>(tile, old));
            return put;
        }

        [Fact]
        public void Jakku36_TheScavengerDropsScrapOnANormalTileEveryTwoMoves_AndLeavesAfterThreeDrops()
        {
            Scene scene = Scene.Play("Jakku", ScavengerLevel);
            scene.PlayUntilStable();
            Character scavenger = Object.FindObjectOfType<Character>();
            Assert.Equal("Scavenger", scavenger.characterName);
            Assert.IsType<CharacterAnimator>(scavenger.Animator);
            var put = ListenToTilesPut();
            System.Func<List<KeyValuePair<AbstractTile, AbstractTile>>> drops = () => put.Where(p => p.Key is BlockerTile).ToList();

            // Its counter over it counts two of the player's moves; then it finds a normal tile and puts scrap in its place.
            scene.PlayAMove();
            scene.PlayUntilStable();
            HeadlessHost.Advance(2f);
            Assert.Empty(drops());
            scene.PlayAMove();
            scene.RunUntil(() => drops().Count == 1, "no scrap was dropped");
            KeyValuePair<AbstractTile, AbstractTile> drop = drops()[0];
            Assert.Equal(TileType.Normal, drop.Value.tileType);
            Assert.True(drop.Value == null);
            Assert.Same(drop.Key, drop.Key.BoardPiece.Tile);

            // Two more turns, and after its third drop it leaves the level.
            for (int move = 0; move < 4; move++)
            {
                scene.PlayUntilStable();
                HeadlessHost.Advance(2f);
                Assert.True(scavenger != null);
                scene.PlayAMove();
            }
            scene.RunUntil(() => scavenger == null, "the scavenger did not leave");
            Assert.Equal(3, drops().Count);
        }
    }
}
