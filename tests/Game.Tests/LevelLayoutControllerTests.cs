using System;
using System.Linq;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Particles;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using ObnoNex.Game.WorldRepresentation.Layout;
using ObnoNex.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Scene = Game.Tests.LevelPlayTests.Scene;

namespace Game.Tests
{
    /// <summary>
    /// The layout controllers that follow a level's events, played in the level whose layout holds them (scene 3_Game
    /// as LevelPlayTests builds it, the layout loaded from the level's layoutPrefab), then the level left as a player
    /// leaves it (from the pause panel, or the win popup).
    /// </summary>
    public class LevelLayoutControllerTests
    {
        const int TrashCompactorLevel = 17;
        const int CrossingDesertLevel = 7;
        const int RunnerLevel = 1;
        const int NightWormLevel = 21;

        static T Find<T>(string path) where T : Component
        {
            return GameObject.Find(path).GetComponent<T>();
        }

        /// <summary>The win popup's Continue: the level is left with no exception.</summary>
        static void Continue(Scene scene)
        {
            LevelPlayTests.Click("Continue");
            scene.RunUntil(() => SceneManager.GetActiveScene().name != "3_Game", "the level was not left");
            HeadlessHost.Step(5);
            Assert.Empty(HeadlessHost.Exceptions);
        }

        [Fact]
        public void TrashCompactor_R2D2EntersBeforeTheGoals_TheWallsCloseInWithSteamAndSparksOnTheBoardsTurn()
        {
            Scene scene = Scene.Play("Jakku", TrashCompactorLevel);
            scene.PlayUntilStable();
            Assert.True(LevelPlayTests.Played(UnityEngine.Object.FindObjectOfType<TrashCompactorR2D2Behaviour>().GetComponent<Animator>(), "Enter"));
            Animator left = Find<Animator>("Walls/LeftWall"), right = Find<Animator>("Walls/RightWall");
            Assert.Equal(new[] { 0f, 0f }, new[] { left.GetFloat("Move"), right.GetFloat("Move") });

            scene.PlayAMove();
            scene.PlayUntilStable();
            Assert.Equal(new[] { 0.3f, 0.3f }, new[] { left.GetFloat("Move"), right.GetFloat("Move") });
            Assert.True(LevelPlayTests.Played(Find<Animator>("Heroes/Luke"), "Move"));
            Assert.True(Find<ParticleSystem>("Steam/Trash").isPlaying);
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Count(p => p.name.StartsWith("TrashCompactorSparks")));
            scene.QuitFromThePauseMenu();
        }

        [Fact]
        public void CrossingDesert_AStormHitsReyWhenTheBlockerGrowsBack_SheWalksOnWhenItBreaks_AndCheersAtTheWin()
        {
            Scene scene = Scene.Play("Jakku", CrossingDesertLevel);
            scene.PlayUntilStable();
            MetalBlockerTile blocker = Assert.IsType<MetalBlockerTile>(scene.Tile(4, 0));
            ParticleSystem storm = Find<ParticleSystem>("CrossingDesert/SandStorm");
            Animator rey = GameObject.Find("CrossingDesert/Rey").GetComponentInChildren<Animator>();
            Vector3 start = rey.transform.position;

            // Hit, then left alone for two moves: the blocker grows its layer back, and the storm hits Rey.
            scene.Drag(scene.Tile(3, 3), TileMoveDirection.Bottom);
            scene.PlayUntilStable();
            Assert.False(storm.isPlaying);
            for (int i = 0; i < 2; i++)
            {
                PossibleMatch move = scene.FindMoveAwayFrom(new BoardCoord(4, 0));
                scene.Play(move);
                scene.PlayUntilStable();
            }
            Assert.Equal(2, blocker.NumLayers);
            Assert.True(storm.isPlaying);
            Assert.True(LevelPlayTests.Played(rey, "Hit"));
            Assert.Equal(start, rey.transform.position);

            // The laser cannon and the buzzsaw on its row break it: Rey walks on toward the end, and the level is won.
            scene.UI.GetPowerUpGameObject(0).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            scene.Tap(scene.Tile(4, 3));
            scene.PlayUntilStable();
            scene.UI.GetPowerUpGameObject(2).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            scene.Tap(scene.Tile(4, 3));
            scene.RunUntil(() => rey.GetBool("Walk"), "Rey did not walk");
            scene.RunUntil(() => !rey.GetBool("Walk") && scene.Windows.Contains("WinPopup"), "Rey did not stop or the level was not won");
            Assert.True(rey.transform.position.x > start.x + 0.5f);
            Assert.True(LevelPlayTests.Played(rey, "Win"));
            Continue(scene);
        }

        [Fact]
        public void Runner_BB8FallsAsleepAndTheTerrainStops_AMatchWakesItAndTheTerrainRunsAgain()
        {
            Scene scene = Scene.Play("Jakku", RunnerLevel);
            scene.PlayUntilStable();
            TerrainMoverController terrain = Find<TerrainMoverController>("Actors/Terrain");
            Animator bb8 = GameObject.Find("Actors/Terrain/Runner").GetComponentInChildren<ActorRunnerController>().myAnimator;
            Material ground = Find<MeshRenderer>("Actors/Terrain/Ground").material;
            Func<float> offset = () => ground.GetTextureOffset("_MainTex").x;

            // Left alone, BB-8 falls asleep and the terrain eases to a stop.
            scene.RunUntil(() => LevelPlayTests.Played(bb8, "Sleep") && terrain.environmentSpeed == 0f, "BB-8 did not fall asleep");
            float still = offset();
            HeadlessHost.Step(10);
            Assert.Equal(still, offset());

            // A match wakes it: the terrain runs again.
            scene.PlayAMove();
            scene.RunUntil(() => LevelPlayTests.Played(bb8, "WakeUp") && terrain.environmentSpeed == 1f, "BB-8 did not wake up");
            HeadlessHost.Step(10);
            Assert.NotEqual(still, offset());
            scene.QuitFromThePauseMenu();
        }

        [Fact]
        public void NightWorm_ALineTileGoingOffBringsTheWormUpInASpurtOfSand_AndScaresBB8()
        {
            Scene scene = Scene.Play("Jakku", NightWormLevel);
            scene.PlayUntilStable();
            Func<string, AbstractIdleActorController> actor = loader => GameObject.Find("Actors/" + loader).GetComponentInChildren<AbstractIdleActorController>();
            AbstractIdleActorController worm1 = actor("Worm1"), worm2 = actor("Worm2"), bb8 = actor("BB8");
            Assert.False(LevelPlayTests.Played(bb8.myAnimator, "ScareRight"));

            // Ten seconds into the night, the red line tile on the bottom row is matched and goes off.
            HeadlessHost.Advance(Math.Max(0f, 10.5f - Time.timeSinceLevelLoad));
            AbstractTile line = scene.Tile(5, 0);
            Assert.Equal(TileType.TILE_DIRECTIONAL, line.tileType);
            scene.Drag(scene.Tile(4, 2), TileMoveDirection.Bottom);
            scene.RunUntil(() => line == null, "the line tile did not go off");

            // The first worm comes up and scares BB-8, its sand spurting where it comes out.
            Assert.True(LevelPlayTests.Played(worm1.myAnimator, "Up") && LevelPlayTests.Played(worm1.myAnimator, "ScareRight"));
            Assert.True(LevelPlayTests.Played(bb8.myAnimator, "ScareRight"));
            Assert.False(LevelPlayTests.Played(worm2.myAnimator, "ScareLeft"));
            HeadlessHost.Advance(0.3f);
            ParticleSystem sand = Singleton<ParticleSystemManager>.Instance.GetComponentsInChildren<ParticleSystem>().Single(p => p.name == "WormDust");
            Assert.True(sand.isPlaying);
            Assert.Contains(sand.transform.position, new[] { worm1.transform.position, worm2.transform.position }.Select(p => p + new Vector3(0f, -0.5f, 0f)));
            scene.PlayUntilStable();
            scene.QuitFromThePauseMenu();
        }
    }
}
