using System.Collections.Generic;
using System.Linq;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Tiles;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The level characters of the water and of Takodana's bar, each loaded by the layout from its level's data
    /// (Json/Levels, its configuration entry, its character prefab) in scene 3_Game as LevelPlayTests builds it,
    /// and played with the player's moves as touches.
    /// </summary>
    public class WaterAndBarCharacterTests
    {
        const int DianogaLevel = 22;
        const int DianogaAlternativeLevel = 23;
        const int BarLevel = 5;
        const int WaterSplashLevel = 6;
        const int EarthquakeLevel = 7;

        const int Green = 2, Blue = 3, Yellow = 4;

        /// <summary>The player lines up the most tiles of the colour the board offers.</summary>
        static void PlayColour(Scene scene, int colour)
        {
            scene.PlayTowards(t => t.tileColor == colour);
            scene.PlayUntilStable();
        }

        [Fact]
        public void Dianoga_CatchesATileWithItsTentacleEveryTwoMoves_AndSinksForGoodWhenItsGreensAreCollected()
        {
            Scene scene = Scene.Play("Jakku", DianogaLevel);
            scene.PlayUntilStable();
            CharacterBehaviour dianoga = UnityEngine.Object.FindObjectOfType<CharacterBehaviour>();
            Assert.Equal("dianoga-character", dianoga.name);
            List<AbstractTile> before = null, caught = null;
            AbstractBaseBehaviour.OnActionStarted += b => before = scene.Grid.GetAllTilesInBoard();
            AbstractBaseBehaviour.OnActionFinished += b => caught = before.Where(t => t == null).ToList();

            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Null(before);
            scene.PlayAMove();
            scene.RunUntil(() => caught != null, "the Dianoga took no turn");
            scene.PlayUntilStable();

            // The tentacle took one tile into the water; its cell was filled again once the tentacle had sunk.
            Assert.Single(caught);
            Assert.DoesNotContain(scene.Grid.GetAllPieces(), p => p.Tile == null);

            // Greens collected take its life: it dies, splashes and is gone.
            bool dead = false;
            CharacterBehaviour.OnDead += c => dead = c == dianoga;
            while (!dead && scene.Moves.RemainingMoves > 1)
            {
                PlayColour(scene, Green);
            }
            Assert.True(dead);
            Assert.True(LevelPlayTests.Played(dianoga.myAnimator, "Die"));
            scene.RunUntil(() => dianoga == null, "the Dianoga did not go");
        }

        [Fact]
        public void DianogaAlternative_LeavesItsHeadWhereItCaughtATile_AndTakesItAwayWithItsNextCatch()
        {
            Scene scene = Scene.Play("Jakku", DianogaAlternativeLevel);
            scene.PlayUntilStable();
            Assert.Equal("dianogaalternative-character", UnityEngine.Object.FindObjectOfType<CharacterBehaviour>().name);
            List<AbstractTile> before = null, matched = new List<AbstractTile>();
            List<BoardCoord> caughtAt = new List<BoardCoord>(), headAt = new List<BoardCoord>();
            List<DianogaTile> heads = new List<DianogaTile>();
            AbstractBaseBehaviour.OnActionStarted += b => { before = scene.Grid.GetAllTilesInBoard(); matched.Clear(); };
            // The old head's leaving lets its column fall, and a match made there during the turn is no catch.
            Match3TurnDirector.OnAnyTileDestroyed += t => matched.Add(t);
            AbstractBaseBehaviour.OnActionFinished += b =>
            {
                caughtAt.Add(before.Single(t => t == null && !(t is DianogaTile) && !matched.Any(m => ReferenceEquals(m, t))).BoardPiece.BoardPosition);
                heads.Add(scene.Grid.GetAllTilesInBoard().OfType<DianogaTile>().Single());
                headAt.Add(heads.Last().BoardPiece.BoardPosition);
            };

            for (int move = 0; move < 4; move++)
            {
                scene.PlayAMove();
                scene.PlayUntilStable();
            }

            // Each catch left the Dianoga's head in the cell of the tile it took; the next catch took the first
            // head away.
            Assert.Equal(2, heads.Count);
            Assert.Equal(caughtAt, headAt);
            Assert.True(heads[0] == null);
            Assert.Same(heads[1], scene.Grid.GetAllTilesInBoard().OfType<DianogaTile>().Single());
        }

        [Fact]
        public void TakodanasBar_IthanoAndGrummgarThrowCoinsOntoTheBoardOnTheirTurns_AndIthanoApprovesWhenTheyAreCollected()
        {
            Scene scene = Scene.Play("Takodana", BarLevel);
            scene.PlayUntilStable();
            Dictionary<string, List<AbstractBoardPiece>> targets = new Dictionary<string, List<AbstractBoardPiece>>();
            AbstractBaseBehaviour.OnActionFinished += b => targets[b.myCharacterBehaviour.name] = ((BaseBehaviour)b).targetPieces.ToList();

            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Empty(targets);
            // With a trail prefab set, each thrown coin carries its trail.
            GameObject trail = new GameObject("Trail");
            List<Transform> trails = new List<Transform>();
            foreach (ThrowFakeTileAtBaseBehaviourActor thrower in UnityEngine.Object.FindObjectsOfType<ThrowFakeTileAtBaseBehaviourActor>())
                thrower.trailFakeTilePrefab = trail;
            AbstractBaseBehaviourActor.OnThrowFakeTile += (actor, piece) => trails.AddRange(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "Trail(Clone)" && !trails.Contains(t)));
            scene.PlayAMove();
            scene.RunUntil(() => trails.Count > 0, "nothing was thrown");
            HeadlessHost.Step();
            Assert.All(trails, t => Assert.True(Vector3.Distance(t.parent.position, t.position) < 0.001f, "a trail was left behind its coin"));
            scene.RunUntil(() => targets.Count == 2, "the bar took no turn");
            scene.PlayUntilStable();

            // Each threw a coin on two tiles of the board: coins stand where they were.
            Assert.Equal(new[] { "captainithano-character", "grummgar-character" }, targets.Keys.OrderBy(k => k));
            Assert.All(targets.Values, pieces => Assert.Equal(2, pieces.Count));
            Assert.All(targets.Values.SelectMany(p => p), piece => Assert.IsType<CoinTile>(piece.Tile));
            CharacterBehaviour ithano = UnityEngine.Object.FindObjectsOfType<CharacterBehaviour>().Single(c => c.name == "captainithano-character");
            Assert.True(LevelPlayTests.Played(ithano.myAnimator, "ThrowCoins"));

            // Three coins together are collected: Ithano approves.
            int collected = 0;
            SWConnectionTile.OnDestroyed += coin => collected++;
            for (int move = 0; move < 10 && collected == 0; move++)
            {
                scene.PlayAMove();
                scene.PlayUntilStable();
            }
            Assert.True(collected >= 3);
            Assert.True(LevelPlayTests.Played(ithano.myAnimator, "Aprobation"));
        }

        [Fact]
        public void WaterSplash_TurnsTheYellowsBlueEveryThreeMoves()
        {
            Scene scene = Scene.Play("Takodana", WaterSplashLevel);
            scene.PlayUntilStable();
            CharacterBehaviour splash = UnityEngine.Object.FindObjectOfType<CharacterBehaviour>();
            Assert.Equal("watersplash-character", splash.name);
            List<AbstractTile> yellows = null;
            bool done = false;
            AbstractBaseBehaviour.OnActionStarted += b => yellows = scene.Grid.GetAllTilesInBoard().Where(t => t.tileColor == Yellow).ToList();
            AbstractBaseBehaviour.OnActionFinished += b => done = true;

            for (int move = 0; move < 3; move++)
            {
                Assert.Null(yellows);
                scene.PlayAMove();
                scene.PlayUntilStable();
            }

            // Every yellow of the board turned blue (those the blue lines took are gone).
            Assert.True(done);
            Assert.True(LevelPlayTests.Played(splash.myAnimator, "DoAction"));
            Assert.Contains(yellows, t => t != null);
            Assert.All(yellows.Where(t => t != null), t => Assert.Equal(Blue, t.tileColor));
        }

        [Fact]
        public void Earthquake_ShakesTheBoardEveryThreeMoves_EachBlockerLosingALayer()
        {
            Scene scene = Scene.Play("Takodana", EarthquakeLevel);
            scene.PlayUntilStable();
            Assert.Equal("earthquake-character", UnityEngine.Object.FindObjectOfType<CharacterBehaviour>().name);
            Dictionary<BlockerTile, int> layers = null;
            List<bool> hit = null;
            AbstractBaseBehaviour.OnActionStarted += b => layers = scene.Grid.GetAllTilesInBoard().OfType<BlockerTile>().ToDictionary(t => t, t => t.NumLayers);
            AbstractBaseBehaviour.OnActionFinished += b => hit = layers.Select(pair => pair.Key == null || pair.Key.NumLayers < pair.Value).ToList();

            for (int move = 0; move < 3; move++)
            {
                Assert.Null(layers);
                scene.PlayAMove();
                scene.PlayUntilStable();
            }

            // Row by row every blocker of the board was hit: it lost a layer, or went with its last.
            Assert.NotEmpty(hit);
            Assert.All(hit, Assert.True);
            Assert.False(scene.Game.renderBoardCamera.GetComponent<CameraShake>().enabled);
        }
    }
}
